/*
 * Shows this indicator only while the player ship's target speed equals its speed. When rotate is
 * set, it turns the indicator by the ship's turn state and aims a world-space arrow the same way.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDirIndicator : MonoBehaviour
{

    Image sprite;
    Renderer r;

    public Transform worldIndicator;
    public int speed = 2;
    public bool rotate = true;

    // Use this for initialization
    void Awake()
    {
        sprite = GetComponent<Image>();
        r = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (sprite)
        {
            sprite.enabled = Ship.playerShip.TargetSpeed() == speed;
        }

        if (r)
        {
            r.enabled = Ship.playerShip.TargetSpeed() == speed;
        }

        if (rotate)
        {
            if (Ship.playerShip)
            {
                transform.rotation = Quaternion.Euler(0, 0, -Ship.playerShip.TurnState() * 90);
                if (worldIndicator)
                {
                    // Detached every frame so the arrow takes its world position and heading
                    // directly.
                    worldIndicator.parent = null;
                    worldIndicator.position = Ship.playerShip.transform.position;

                    Vector3 translated = Ship.playerShip.transform.forward;
                    translated.y = 0;
                    // The ship's forward is flattened onto the ground plane, then yawed by
                    // TurnState×90°. For example, a turn state of 1 points the arrow 90° off the
                    // bow, while the UI copy rotates −90° about z.
                    worldIndicator.forward =Quaternion.Euler(0, Ship.playerShip.TurnState() * 90, 0)* translated ;
                }

                
            }
        }
    }
}

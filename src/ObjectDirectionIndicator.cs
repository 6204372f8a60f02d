/*
 * Keeps an indicator at the player ship's position at height 0.5, pointing at a target and fading
 * with distance; it destroys itself once the target is gone.
 */
using UnityEngine;

public class ObjectDirectionIndicator : MonoBehaviour
{

    GameObject aim;
    public Renderer[] renderers;

    public GameObject setupTarget;

    void Start()
    {
        if (setupTarget)
        {
            SetUp(setupTarget);
        }
    }

    public void SetUp(GameObject aimAt)
    {
        aim = aimAt;
        // Detached so that a former parent no longer moves it.
        transform.parent = null;
    }
	
	void Update ()
	{
	    if (aim == null)
	    {
	        Destroy(gameObject);
	        return;
	    }
	    if (Ship.playerShip == null)
	    {
	        return;
	    }

        Vector3 position = Ship.playerShip.transform.position;
	    position.y = 0.5f;
        transform.position = position;
	    Vector3 dir = aim.transform.position - transform.position;

	    float dist = dir.magnitude;

        foreach (Renderer r in renderers)
        {
            // Alpha falls 0.005 per unit: 100 units gives 0.5, and 200 or more gives 0.
            r.material.color = new Color(1, 1, 1, Mathf.Clamp01(1.0f - dist * 0.005f));
        }

        transform.forward = dir;
	}
}

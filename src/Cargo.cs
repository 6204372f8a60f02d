using UnityEngine;

/// <summary>
/// Cargo dropped by a sunk ship: floats up to the surface and is salvaged when it touches the player's ship
/// </summary>
public class Cargo : MonoBehaviour
{
    public int difficulty = 1;
    // a crew box gives a crew member
    public bool isCrew;

    Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        // float up to the surface
        Vector3 velocity = rb.velocity;
        velocity.y = -transform.position.y;
        rb.velocity = velocity;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.root == Ship.playerShip.transform)
        {
            if (isCrew)
            {
                HomePort.AddCrewOfLevel(Ship.playerShip, 1);
            }
            else
            {
                HomePort.AddCargo(this);
            }
            Destroy(gameObject);
        }
    }
}

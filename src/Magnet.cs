/*
 * Pulls its object toward the player ship while the ship is inside its trigger colliders.
 */
using UnityEngine;

public class Magnet : MonoBehaviour
{
    Rigidbody rb;
	void Start ()
    {
        rb = GetComponent<Rigidbody>();
        if (!rb)
        {
            rb = transform.root.GetComponent<Rigidbody>();
        }

        Collider[] cs = GetComponents<Collider>();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].isTrigger = true;
        }
	}
    void OnTriggerStay(Collider other)
    {
        Ship ship = other.transform.root.GetComponent<Ship>();
		if(ship)
        {   
			if(ship == Ship.playerShip)
			{
		        Vector3 dir = ship.transform.position - transform.position;

        		Debug.DrawRay(transform.position, dir*10.0f, Color.red, 10f);

		        if (rb)
        		{
		            // Speed scales with distance: 10 units away gives 0.5 units per second.
		            rb.velocity = dir * 0.05f;
		        }
		        else
		        {
		            // Without a body, the parent moves at 0.5 units per second along its own local
		            // axes, Translate's default.
		            transform.parent.Translate(dir.normalized * 0.5f * Time.deltaTime);
		        }
			}
        }
    }
}

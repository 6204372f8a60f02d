using UnityEngine;

/// <summary>
/// On the colliders of the sailing ship: hands hits on to the deck, damage to the linked object's health
/// and holes to the crew layer
/// </summary>
public class CollisionLinkEvents : MonoBehaviour
{
    // the deck object this collider stands for, none on the hull
    public CollisionLink link;

    public void Injure(float damage)
    {
        Health health = link ? link.GetComponent<Health>() : null;
        if (health)
        {
            health.DamgeFor(damage);
        }
    }

    public void AddHole(Vector3 point, Vector3 dir, GameObject hole_prefab)
    {
        Ship ship = transform.root.GetComponent<Ship>();
        Transform layer = ship.crewLayer.transform;
        Vector3 deckPoint = layer.TransformPoint(ship.transform.InverseTransformPoint(point));

        HolePlaceholder placeholder = ship.GetClosestHolePosition(deckPoint);
        GameObject hole = Instantiate(hole_prefab, placeholder.transform.position, placeholder.transform.rotation);
        hole.transform.parent = layer;
        hole.GetComponent<Hole>().AddToShip(ship);
    }
}

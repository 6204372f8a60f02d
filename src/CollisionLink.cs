using UnityEngine;

/// <summary>
/// Links an object on the crew layer with its physics object on the sailing ship:
/// a point at local position p on the deck is at local position p on the ship
/// </summary>
public class CollisionLink : MonoBehaviour
{
    Ship _ship;
    protected Ship ship
    {
        get
        {
            if (_ship == null)
            {
                CrewLayer[] layers = transform.root.GetComponentsInChildren<CrewLayer>(true);
                _ship = layers[0].ship;
            }
            return _ship;
        }
    }

    // the object on the sailing ship that projectiles hit
    public GameObject physicsObject;
    // objects that need no physics object, like holes, set this
    protected bool dontGenerate;

    public virtual void Start()
    {
        Health health = GetComponent<Health>();
        UITaskBar bar = GetComponentInChildren<UITaskBar>();
        if (health && bar)
        {
            health.OnHealthUpdated += h => bar.SetValue(h.Ratio());
        }

        if (!dontGenerate)
        {
            physicsObject = new GameObject(name + " physics");
            physicsObject.transform.parent = ship.transform;
            physicsObject.AddComponent<SphereCollider>();
            physicsObject.AddComponent<CollisionLinkEvents>().link = this;
            LateUpdate();
        }
    }

    void LateUpdate()
    {
        if (physicsObject)
        {
            physicsObject.transform.localPosition = ship.crewLayer.transform.InverseTransformPoint(transform.position);
        }
        if (HomePort.isHome && ship == Ship.playerShip)
        {
            OnPortFix();
        }
    }

    // called each frame while the player's ship is in port
    public virtual void OnPortFix()
    {
        Health health = GetComponent<Health>();
        if (health)
        {
            health.SetValue(health.maxHealth);
        }
    }

    void OnDestroy()
    {
        if (physicsObject)
        {
            Destroy(physicsObject);
        }
    }
}

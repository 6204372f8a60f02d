using UnityEngine;

/// <summary>
/// A crew member on the crew layer: walks where it is sent, works the object it is given
/// and fetches the loads that object needs
/// </summary>
public class Crew : CollisionLink
{
    public float speed = 2.0f;

    // the object this crew member works, if any
    CrewUsableObject target;
    // where to stand when not working, in the crew layer's space
    Vector3 moveTarget;
    // the cannonball etc. being carried
    Carryable carry;
    Health health;

    public override void Start()
    {
        base.Start();
        health = GetComponent<Health>();
        moveTarget = transform.localPosition;
        ship.AddCrewMember(this);
    }

    /// <summary>
    /// sends this crew member to use the given object, null leaves the current one
    /// </summary>
    public void SetTargetObject(CrewUsableObject obj)
    {
        if (obj && !obj.AddCrewMember(this, true))
        {
            return;
        }
        CrewUsableObject previous = target;
        target = null;
        if (previous)
        {
            previous.RemoveCrewMember(this);
        }
        target = obj;
        DropCarry();
    }

    public void SetMoveTarget(Vector3 point)
    {
        moveTarget = transform.parent.InverseTransformPoint(point);
    }

    void Update()
    {
        if (health && health.health <= 0)
        {
            Kill(false);
            return;
        }

        if (target)
        {
            moveTarget = transform.localPosition;
            Work();
        }
        else
        {
            DropCarry();
            WalkTo(transform.parent.TransformPoint(moveTarget), 0.05f);
            TakeIdleObject();
        }
    }

    void Work()
    {
        if (!carry && target.LoadNeeded() > 0)
        {
            LoadFillPosition source = FindLoadSource();
            if (source && WalkTo(source.transform.position, source.TargetThresshold))
            {
                carry = source.GetItem(target, transform);
            }
            return;
        }

        if (!WalkTo(target.GetUsePivotForCrew(this).position, target.TargetThresshold))
        {
            return;
        }
        if (carry)
        {
            target.TryLoadCarryItem(carry);
            DropCarry();
        }
        else if (target.Loadable())
        {
            target.TryUse();
            // a use empties the object
            if (target.ReleaseAfterCompleted && target.LoadNeeded() > 0)
            {
                target.RemoveCrewMember(this);
            }
        }
    }

    LoadFillPosition FindLoadSource()
    {
        foreach (CrewUsableObject obj in ship.usableObjects)
        {
            LoadFillPosition source = obj as LoadFillPosition;
            if (source && source.ValidForItem(target))
            {
                return source;
            }
        }
        return null;
    }

    // objects the crew take by themselves: ALWAYS ones, and ONLY_AI ones on enemy ships
    void TakeIdleObject()
    {
        foreach (CrewUsableObject obj in ship.usableObjects)
        {
            CrewUsableObject.AutoUseMode mode = obj.UseMode;
            if (mode == CrewUsableObject.AutoUseMode.ALWAYS || (mode == CrewUsableObject.AutoUseMode.ONLY_AI && ship != Ship.playerShip))
            {
                if (obj.AddCrewMember(this, false))
                {
                    target = obj;
                    return;
                }
            }
        }
    }

    // returns true when within thresshold of the point
    bool WalkTo(Vector3 point, float thresshold)
    {
        Vector3 diff = point - transform.position;
        diff.y = 0;
        if (diff.magnitude <= thresshold)
        {
            return true;
        }
        transform.position += diff.normalized * Mathf.Min(speed * Time.deltaTime, diff.magnitude);
        return false;
    }

    void DropCarry()
    {
        if (carry)
        {
            Destroy(carry.gameObject);
            carry = null;
        }
    }

    /// <summary>
    /// killed by a hit the crew member is gone at once, when the ship sinks it goes down with the deck
    /// </summary>
    public void Kill(bool sinking)
    {
        SetTargetObject(null);
        ship.RemoveCrewMember(this);
        enabled = false;
        if (!sinking)
        {
            Destroy(gameObject);
        }
    }
}

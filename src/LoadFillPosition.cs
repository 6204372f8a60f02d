using UnityEngine;

/// <summary>
/// A station that hands out carryables of one load type to crew supplying other items.
/// </summary>
public class LoadFillPosition : CrewUsableObject
{
    // prefab of the cannonball etc. this object gives
    public Carryable carry_prefab;
    // what kind of loadtype this gives
    [SerializeField]
    protected Carryable.CarryLoad loadType;

    public Carryable.CarryLoad GetLoadType()
    {
        return loadType;
    }

    // is this object compatible with the given cannon
    public bool ValidForItem(CrewUsableObject obj)
    {
        // Compatible only when this station's load type equals the type the item requires.
        if( GetLoadType() == obj.requiredLoadType)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// geta cannonball etc. of type
    /// </summary>
    public Carryable GetItem(CrewUsableObject obj, Transform pivot)
    {
        if (ValidForItem(obj))
        {
            if (carry_prefab == null)
            {
                Debug.Log("carry prefab is missing on gameObject:" + gameObject);
            }
            GameObject go = Instantiate(carry_prefab.gameObject);
            // The new carryable is parented to the pivot at its origin with no rotation, so it
            // moves with the carrier.
            go.transform.parent = pivot;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            Carryable c = go.GetComponent<Carryable>();

            return c;
        }
        // Returns null when the item needs a different load type.
        return null;
    }
}

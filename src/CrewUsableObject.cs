using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for ship items that crew can man. It tracks who is using the item, how much load has been
/// carried in, and the supply cost for the player ship.
/// </summary>
public class CrewUsableObject : CollisionLink
{
    public enum AutoUseMode
    {
        ONLY_AI, ALWAYS, NEVER
    }

    // the amount of money player gets when selling an item of this type in homeport
    public int value = 100;
    // max manpower that can be put towards using this object
    public int maxCrew = 1;
    // the amount of gunpowder etc. this object requires to work
    public int requiredLoad = 1;
    // type of load this object requires
    public Carryable.CarryLoad requiredLoadType;
    // this is the name of object player will see in homeport
    [SerializeField]
    private string itemName;
    // should this object register itself in ships object list on start
    public bool registerOnStart = true;
    // should the crew releas this object after succesful use
    protected bool releaseAfterCompleted = true;
    // does this object have player usable pivots
    protected bool hasPivots = true;
    // supplies the player ship must have to use this object
    public int onUseCost;
    // in what kind of situation should AI use this object
    protected AutoUseMode autoUseMode;
    // since gunpower etc. are consumed when crew is working i keep track of how much they are given
    [SerializeField]
    protected int numCarries;
    // near what kind of stuff this object can be used near enough (for cannons etc.)
    protected float targetThresshold = 0.4f;
    // array of pivot points where crew should be when using this object
    public Transform[] usePivots;		
    // list of crew that is currently using the object
    public List<Crew> crew;
    private Health health;

    public int Value
    {
        get { return value; }
    }

    public string ItemName
    {
        get 
        { 
            // A null or empty name falls back to the GameObject name. That name is then cached, so
            // later renames of the GameObject are not picked up.
            if (itemName == null || itemName == string.Empty) 
            { 
                itemName = gameObject.name; 
            } 
            return itemName;
        }
    }

    public bool ReleaseAfterCompleted
    {
        get { return releaseAfterCompleted; }
    }

    public float TargetThresshold
    {
        get { return targetThresshold; }
    }

    public AutoUseMode UseMode
    {
        get { return autoUseMode; }
    }

    Health Health
    {
        get 
        { 
            // The Health component is looked up lazily. It may stay null if there is none, and
            // CanBeUsed treats a missing Health as intact.
            if (!health)
            {
                health = GetComponent<Health>();
            }
            return health;
        }
    }

    public override void Start()
    {
        base.Start();
        if (registerOnStart)
        {
            ship.RegisterUseableObject(this);
        }
    }

    /// <summary>
    /// trys to add a crew member to the crew list of this item
    /// </summary>
    public bool AddCrewMember(Crew c, bool ignoreLoad)
    {
        // Every pivot except the item's own transform is reparented to the item's parent and stood
        // upright. This happens on each call, so pivots do not follow the item's own rotation.
        foreach (Transform pivot in usePivots)
        {
            if (pivot != this.transform)
            {
                pivot.parent = transform.parent;
                pivot.up = Vector3.up;
            }
        }
        // A crew member is accepted only if a slot is free under maxCrew, they are not already in
        // the list, and the item is not idle.
        if (crew.Count < maxCrew && !crew.Contains(c) && !IsIdle())
        {
            // An item that needs load and is already fully loaded rejects crew unless ignoreLoad
            // is set. An item with requiredLoad 0 accepts crew regardless of load.
            if (!(Loadable() && LoadNeeded() == 0 && !ignoreLoad))
            {
                crew.Add(c);
                return true;
            }
        }
        return false;
    }
    // Idle if item does not allow crew to be added to it
    public virtual bool IsIdle()
    {
        return false;
    }

    // does this object require resources to work
    public bool Loadable()
    {
        if (requiredLoad != 0)
            return true;
        else
            return false;
    }

    // try to add gunpowder etc. to this cannon
    public bool TryLoadCarryItem(Carryable item)
    {
        // A carry is refused once the item is full or the type differs, so this path never raises
        // numCarries above requiredLoad.
        if (LoadNeeded() > 0 && item.type == requiredLoadType)
        {
            numCarries++;
            return true;
        }
        return false;
    }

    // how much resources does this object require
    public int LoadNeeded()
    {
        // Clamped at 0. Example: requiredLoad 3 and numCarries 1 gives 2; numCarries 4 gives 0.
        return Mathf.Max(0, requiredLoad - numCarries);
    }

    // remove crew when no longer needed
    public void RemoveCrewMember(Crew c)
    {
        if (crew.Contains(c))
        {
            crew.Remove(c);
            c.SetTargetObject(null);
        }
    }

    /// <summary>
    /// returns the pivot point where the crew member c should be when using this object
    /// </summary>
    public Transform GetUsePivotForCrew(Crew c)
    {
        if (!hasPivots)
        {
            return transform;
        }
        // The pivot index is the crew member's position in the list, so removing someone shifts
        // the pivots of everyone after them.
        if (crew.Contains(c))
        {
            if (usePivots.Length < maxCrew)
            {
                Debug.LogError("You've forgot to add pivot point to cannon" + gameObject);
            }
            // if object has multiple pivots, assign them so that crewmember ID = array index
            int index = crew.IndexOf(c);
            return usePivots[index];
        }
        // return null if this crew member is not using this object
        return null;
    }

    // tries to use this object
    public virtual void TryUse()
    {
        if (CanBeUsed())
        {
            SuccesfulUse();
            if (ship == Ship.playerShip)
            {
                // The player ship pays one supply per carried load. Resetting numCarries means the
                // next use needs a fresh load.
                HomePort.supplies -= numCarries;
            }
            numCarries = 0;
        }
    }

    // when this item gets "disabled" prevent all things happening
    public virtual void Disable()
    {
        if (crew != null && crew.Count > 0)
        {
            // Iterates backwards because RemoveCrewMember shrinks the list while it is being
            // walked.
            for (int i = crew.Count - 1; i >= 0; i--)
            {
                RemoveCrewMember(	crew[i]	);
            }
        }
    }

    // implemented by children
    public virtual void SuccesfulUse()
    {

    }

    // checks if this object is intact, loaded and affordable to use
    public virtual bool CanBeUsed()
    {
        // Drops crew whose objects were destroyed; the Unity null check catches them. This keeps
        // list indices aligned with the pivots.
        for (int i = crew.Count - 1; i >= 0; i--)
        {
            if (crew[i] == null)
            {
                crew.RemoveAt(i);
            }
        }
        // Only the player ship is gated by supplies. onUseCost equal to the supplies held still
        // passes.
        if (ship == Ship.playerShip && onUseCost > HomePort.supplies)
        {
            return false;
        }
        // A missing Health counts as intact; otherwise health must be above 0.
        if (Health == null || Health.health > 0)
        {
            if (LoadNeeded() == 0)
            {
                return true;
            }
        }
        return false;
    }

    private void OnGUI()
    {
        if(IsIdle())
        {
            return;
        }

        if (UserInput.shipCrewCamera && !HomePort.editShip)
        {
            Vector3 worldPos = transform.position + Vector3.up * 0.6f;
            Vector3 scPos = UserInput.shipCrewCamera.WorldToScreenPoint(worldPos);
            // GUI coordinates put y=0 at the top, while screen points put it at the bottom.
            scPos.y = Screen.height - scPos.y;
            // Draws one 10px icon per crew slot, stacked upward 12px apart, filled for occupied
            // slots. Example: maxCrew 3 with 1 crew gives a filled icon at the base and two hollow
            // ones above it.
            for(int i=0; i < maxCrew; i++)
            {
                if (i < crew.Count)
                {
                    GUI.DrawTexture(new Rect(scPos.x, scPos.y - i*12f, 10, 10), IconActive);
                }
                else
                {
                    GUI.DrawTexture(new Rect(scPos.x, scPos.y - i * 12f, 10, 10), IconNonActive);
                }
            }
        }
    }
    private static Texture iconActive;
    private static Texture IconActive
    {
        get
        {
            // Loaded once from Resources and shared by all instances. It reloads only if the Unity
            // null check says the texture is gone.
            if (!iconActive)
            {
                iconActive = Resources.Load("circle") as Texture;
            }
            return iconActive;
        }
    }
    private static Texture iconNonActive;
    private static Texture IconNonActive
    {
        get
        {
            if (!iconNonActive)
            {
                iconNonActive = Resources.Load("circle_nonfill") as Texture;
            }
            return iconNonActive;
        }
    }
}

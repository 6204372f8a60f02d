/*
 * Runs the home port: a static supply counter, the player ship's slots and a pool of stored items,
 * shared through static fields that the static helpers reach through home. Start must run first:
 * it sets home, spawns the player ship, gathers its slots, fills free slots with level-1 items
 * (two for cannons) and adds five crew. In edit mode, EditSlot lists stored items that fit a slot,
 * Update cycles through and shows them, and StopEditSlot attaches or sells the choice. Cargo
 * pickups feed supplies or new items into the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class HomePort : MonoBehaviour
{
    /// <summary>
    /// BuyCrew needs supplies strictly above this, so exactly 150 is not enough.
    /// </summary>
    public const int crewCost = 150;

    public List<Rudder> allRudderPrefabs;
    public List<Sail> allSailPrefabs;
    public List<WaterPump> allWaterpumpPrefabs;
    public List<Cannon> allCannonPrefabs;
    public List<LoadFillPosition> allAmmoPrefabs;
    public List<Crew> allCrewPrefabs;

    /// <summary>
    /// Set by OnTriggerStay while the player ship touches this port's trigger and cleared every
    /// second by RemoveHome, so it stays true only while contact keeps setting it again.
    /// </summary>
    public static bool isHome = false;
    public static HomePort home;
    /// <summary>
    /// Shared counter spent on crew and on item use; Start resets it to 60.
    /// </summary>
    public static int supplies;

    #region play edit
    /// <summary>
    /// Items owned but not attached to a slot; AddItem keeps each one in the list once.
    /// </summary>
    public static List<CrewUsableObject> items = new List<CrewUsableObject>();
    public static List<ShipSlot> shipSlots = new List<ShipSlot>();

    public static bool editShip = false;
    /// <summary>
    /// Index into validToCurrentSlot of the item on show; Update wraps it into range each frame.
    /// </summary>
    public static int editItem = 0;
    /// <summary>
    /// Null outside edit mode; Update and the item menu treat null as not editing.
    /// </summary>
    static List<CrewUsableObject> validToCurrentSlot;

    public GameObject selectionHighlight;
    public Transform noItemTransfrom;
    #endregion

    public Ship playerShip_prefab;
    public GameObject test;

    public List<CrewUsableObject> LVL1_ITEMS;
    public List<CrewUsableObject> LVL2_ITEMS;
    public List<CrewUsableObject> LVL3_ITEMS;

    public static ShipSlot editSlot;

    public List<CrewUsableObject> debugList;
    public List<CrewUsableObject> debugList2;

    float prevSent;

    #region OnSupplyAddedEvent

    public delegate void OnSupplyAddedEvent();

    event OnSupplyAddedEvent OnSupplyAddedEvt;

    public event OnSupplyAddedEvent OnSupplyAdded
    {
        add
        {
            OnSupplyAddedEvt += value;
        }
        remove
        {
            OnSupplyAddedEvt -= value;
        }
    }

    #endregion

    /// <summary>
    /// Order matters: home must be set before the static helpers run, and the ship must exist
    /// before its slots are gathered.
    /// </summary>
    void Start()
    {
        home = this;
        supplies = 60;
        // Clears isHome every second, starting after one second; OnTriggerStay sets it again while
        // the player is in port.
        InvokeRepeating("RemoveHome", 1f, 1f);

        SpawnPlayer();

        UpdateShipSlots();

        // The ship prefab needs a free slot of each of these types, or the lookup returns null.
        ShipSlot rudderSlot = GetFreeSlotOfType(ShipSlot.SlotType.RUDDER, shipSlots);
        rudderSlot.SetAttachment(GetRudderOfLevel(1));

        ShipSlot ammoSlot = GetFreeSlotOfType(ShipSlot.SlotType.AMMOLOAD, shipSlots);
        ammoSlot.SetAttachment(GetAmmoOfLevel(1));

        ShipSlot pumpSlot = GetFreeSlotOfType(ShipSlot.SlotType.WATERPUMP, shipSlots);
        pumpSlot.SetAttachment(GetWaterpumpOfLevel(1));

        ShipSlot sailSlot = GetFreeSlotOfType(ShipSlot.SlotType.SAIL, shipSlots);
        sailSlot.SetAttachment(GetSailOfLevel(1));

        // Relies on SetAttachment filling the first cannon slot's attachment, so the second lookup
        // finds another cannon slot.
        for (int i = 0; i < 2; i++)
        {
            ShipSlot cannonSlot = GetFreeSlotOfType(ShipSlot.SlotType.CANNON, shipSlots);
            cannonSlot.SetAttachment(GetCannonOfLevel(1));
        }

        for (int i = 0; i < 5; i++)
        {
            AddCrewOfLevel(Ship.playerShip, 1);
        }
    }

    /// <summary>
    /// spawns a new crew member
    /// </summary>
    public static void AddCrewOfLevel( Ship ship, int level)
    {
        // Clamps level into 1..Count and shifts it to a zero-based index: with three prefabs,
        // level 5 gives index 2 and level 0 gives index 0.
        int i = Mathf.Clamp(level, 1, home.allCrewPrefabs.Count)-1;
        GameObject prefab = home.allCrewPrefabs[i].gameObject;
        Crew script = prefab.GetComponent<Crew>();
        if (!script)
        {
            Debug.LogError("Invalid crew in a HomePort list, gameObject:"+ prefab);
        }
        ship.AddCrewFromPrefab(script);
    }

    /// <summary>
    /// spawns a new rudder instance of given level
    /// </summary>
    public static Rudder GetRudderOfLevel(int level)
    {
        int i = Mathf.Clamp(level, 1, home.allRudderPrefabs.Count)-1;
        GameObject prefab = home.allRudderPrefabs[i].gameObject;
        // The prefab is copied first; the typed component is then read from the new instance.
        CrewUsableObject s = InstantiateCrewItem(prefab);

        Rudder r = s.GetComponent<Rudder>();
        if(!r)
        {
            Debug.LogError("Invalid type in a HomePort list, gameObject:" + prefab);
        }
        return r;
    }

    /// <summary>
    /// spawns a new sail instance of given level
    /// </summary>
    public static Sail GetSailOfLevel(int level)
    {
        int i = Mathf.Clamp(level, 1, home.allSailPrefabs.Count) - 1;
        GameObject prefab = home.allSailPrefabs[i].gameObject;

        CrewUsableObject s = InstantiateCrewItem(prefab);

        Sail r = s.GetComponent<Sail>();
        if (!r)
        {
            Debug.LogError("Invalid type in a HomePort list, gameObject:" + prefab);
        }
        return r;	
    }

    /// <summary>
    /// Same clamping and spawning as GetRudderOfLevel, for water pumps; the cannon and ammo getters
    /// below follow it too.
    /// </summary>
    public static WaterPump GetWaterpumpOfLevel(int level)
    {
        int i = Mathf.Clamp(level, 1, home.allWaterpumpPrefabs.Count) - 1;
        GameObject prefab = home.allWaterpumpPrefabs[i].gameObject;

        CrewUsableObject s = InstantiateCrewItem(prefab);

        WaterPump r = s.GetComponent<WaterPump>();
        if (!r)
        {
            Debug.LogError("Invalid type in a HomePort list, gameObject:" + prefab);
        }
        return r;
    }
    
    public static Cannon GetCannonOfLevel(int level)
    {
        int i = Mathf.Clamp(level, 1, home.allCannonPrefabs.Count) - 1;
        GameObject prefab = home.allCannonPrefabs[i].gameObject;

        CrewUsableObject s = InstantiateCrewItem(prefab);

        Cannon r = s.GetComponent<Cannon>();
        if (!r)
        {
            Debug.LogError("Invalid type in a HomePort list, gameObject:" + prefab);
        }
        return r;
    }

    public static LoadFillPosition GetAmmoOfLevel(int level)
    {
        int i = Mathf.Clamp(level, 1, home.allAmmoPrefabs.Count) - 1;
        GameObject prefab = home.allAmmoPrefabs[i].gameObject;

        CrewUsableObject s = InstantiateCrewItem(prefab);

        LoadFillPosition r = s.GetComponent<LoadFillPosition>();
        if (!r)
        {
            Debug.LogError("Invalid type in a HomePort list, gameObject:" + prefab);
        }
        return r;
    }

    /// <summary>
    /// spawns a new CrewUsableObject instance
    /// </summary>
    static CrewUsableObject InstantiateCrewItem(GameObject prefab)
    {
        GameObject go = Instantiate(prefab);
        CrewUsableObject s = go.GetComponent<CrewUsableObject>();
        
        if (s == null)
        {
            Debug.LogError("missing CrewUsableObject, prefab" + prefab);
        }

        return s;
    }

    /// <summary>
    /// returns first shipslot with same type as given in the list
    /// </summary>
    public static ShipSlot GetFreeSlotOfType(ShipSlot.SlotType type, List<ShipSlot> slots)
    {
        // Both overloads share the array loop.
        return GetFreeSlotOfType(type, slots.ToArray());
    }

    /// <summary>
    /// returns firs shipslot with same type as given in the list
    /// </summary>
    public static ShipSlot GetFreeSlotOfType(ShipSlot.SlotType type, ShipSlot[] slots)
    {
        // Returns the first slot, in array order, that has no attachment and matches the type;
        // null if none does.
        foreach (ShipSlot slot in slots)
        {
            if (slot.attachment == null && slot.slotType == type)
            {
                return slot;
            }
        }
        return null;
    }

    void SpawnPlayer()
    {
        // Only one player ship may exist, so a leftover one is logged and destroyed before the new
        // one is made.
        if (Ship.playerShip)
        {
            Debug.LogError("old ship exists, remove it from scene");
            Destroy(Ship.playerShip.gameObject);
        }
        GameObject go = Instantiate(playerShip_prefab.gameObject);
        
        Ship script = go.GetComponent<Ship>();

        // Every other method reaches the player ship through this static reference.
        Ship.playerShip = script;
    }

    /// <summary>
    /// returns all slots these objects have
    /// </summary>
    public static ShipSlot[] GetSlotsFromShip(Ship ship)
    {
        // Without includeInactive, slots on inactive objects are not returned.
        ShipSlot[] slots = ship.transform.GetComponentsInChildren<ShipSlot>();
        return slots;
    }

    static void UpdateShipSlots()
    {
        ShipSlot[] newSlots = GetSlotsFromShip(Ship.playerShip); 

        // The list is refilled in place rather than replaced, so other holders of shipSlots see
        // the new contents.
        if (shipSlots != null)
        {
            shipSlots.Clear();
        }
        else
        {
            shipSlots = new List<ShipSlot>();
        }

        shipSlots.AddRange(newSlots);
    }

    #region build_mode
    /// <summary>
    /// Builds the list of stored items this slot accepts and lays them out in a row 100 units below
    /// world origin, 2 units apart: the first at x 2, the third at x 6.
    /// </summary>
    public static void EditSlot(ShipSlot slot)
    {
        editSlot = slot;
        if (slot != null)
        {
            if (validToCurrentSlot == null)
            {
                validToCurrentSlot = new List<CrewUsableObject>();
            }
            validToCurrentSlot.Clear();
            foreach (CrewUsableObject obj in items)
            {
                if (editSlot.IsValid(obj))
                {

                    // Items already used by the player ship are left out.
                    if (!Ship.playerShip.usableObjects.Contains(obj))
                    {
                        validToCurrentSlot.Add(obj);
                        obj.transform.position = -Vector3.up * 100f + Vector3.right * 2 * validToCurrentSlot.Count;
                    }
                }
            }
        }
    }

    public static void StopEditSlot(bool sell)
    {
        // Needs a prior EditSlot call with a non-null slot, since validToCurrentSlot is read here.
        // Every listed item goes to the same point, DefaultPos plus items.Count along x; with four
        // stored items that is four units to its right.
        foreach (CrewUsableObject obj in validToCurrentSlot)
        {
            obj.transform.position = DefaultPos() + Vector3.right * items.Count;
        }

        if (sell)
        {
            if (validToCurrentSlot.Count > 0)
            {
                // Update has kept editItem in range; selling takes the item out of the pool and
                // credits its value.
                SellItem(validToCurrentSlot[editItem]);
            }
        }
        else
        {
            if (validToCurrentSlot.Count > 0)
            {
                editSlot.SetAttachment(validToCurrentSlot[editItem]);
            }
        }
        validToCurrentSlot.Clear();
        editSlot = null;
        // Nulling the list ends edit mode for Update and hides the item menu.
        validToCurrentSlot = null;
        editShip = false;
    }

    static void SellItem(CrewUsableObject item)
    {
        if (item)
        {
            RemoveItem(item);
            // Credits the item's value through AddSupplies so listeners hear of it.
            home.AddSupplies(item.value);
            Destroy(item.gameObject);
        }
    }

    static Vector3 DefaultPos()
    {
        // Storage point 50 units below the port.
        return home.transform.position - Vector3.up * 50f;
    }

    void Update()
    {
        // Fixed view of the player's crew layer; in edit mode the block below overrides it within
        // the same frame.
        if (UserInput.shipCrewCamera)
        {
            UserInput.shipCrewCamera.transform.LookAt(Ship.playerShip.crewLayer.transform.position + new Vector3(0.5f, 0, 3), Vector3.up);
            UserInput.shipCrewCamera.transform.position = new Vector3(-0.58f, 10f, -6.2f);
        }

        debugList = validToCurrentSlot;
        debugList2 = items;
        if (editSlot && validToCurrentSlot != null)
        {
            // Wraps the selection: with three items, -1 becomes 2 and 3 becomes 0. With no items
            // it settles on -1 or 0 and nothing is picked.
            if (editItem < 0)
            {
                editItem = validToCurrentSlot.Count - 1;
            }
            if (editItem > validToCurrentSlot.Count - 1)
            {
                editItem = 0;
            }
            CrewUsableObject itemToEdit = null;
            if (validToCurrentSlot.Count > 0)
            {
                itemToEdit = validToCurrentSlot[editItem];
            }
            if (itemToEdit)
            {
                // Subtracting (-4,-7,-5) puts the camera 4 right, 7 up and 5 forward of the item,
                // looking at it.
                UserInput.shipCrewCamera.transform.position = itemToEdit.transform.position - new Vector3(-4f, -7f, -5f);
                UserInput.shipCrewCamera.transform.LookAt(itemToEdit.transform);
                selectionHighlight.transform.position = itemToEdit.transform.position;

                // Turns the shown item 45 degrees per second.
                itemToEdit.transform.Rotate(Vector3.up * Time.deltaTime * 45f);
            }
            else
            {
                UserInput.shipCrewCamera.transform.position = noItemTransfrom.position - new Vector3(-4f, -7f, -5f);
                UserInput.shipCrewCamera.transform.LookAt(noItemTransfrom);
                selectionHighlight.transform.position = noItemTransfrom.position;

                noItemTransfrom.Rotate(Vector3.up * Time.deltaTime * 45f);
            }
            
            // A and D step the selection; an out-of-range index is wrapped on the next frame.
            if (Input.GetKeyDown(KeyCode.A))
            {
                editItem--;
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                editItem++;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape confirms: the selected item is attached, not sold.
                StopEditSlot(false);
            }
        }

        if (UIBuyCrewButton.itemSelectMenu != null)
        {
            // The menu is shown exactly while an item list exists.
            UIBuyCrewButton.itemSelectMenu.gameObject.SetActive(validToCurrentSlot != null);
            if (editSlot && validToCurrentSlot != null)
            {
                // The bounds check is needed because A or D may have moved editItem out of range
                // after this frame's wrap.
                if (validToCurrentSlot.Count > editItem && editItem >= 0)
                {
                    if (validToCurrentSlot[editItem] != null)
                    {
                        UIBuyCrewButton.itemSelectMenu.SetPriceText("VALUE " + validToCurrentSlot[editItem].Value + " SUPPLIES");
                    }
                }
            }
        }
        else
        {
            Debug.LogError("no buy menu found, set bool to somwhere");
        }

    }
    #endregion

    #region buy_menu

    public static void BuyCrew()
    {
        // Supplies must exceed crewCost; at exactly 150 nothing happens.
        if (supplies > crewCost)
        {
            AddCrewOfLevel(Ship.playerShip, 1);
            home.AddSupplies(-crewCost);
        }
    }

    /// <summary>
    /// removes item from the given slot
    /// and makes it availible in homeport
    /// to re-equip
    /// </summary>
    public static void RemoveItemFromSlot(ShipSlot slot)
    {
        if (shipSlots.Contains(slot))
        {
            // Releases the crew before the item goes to storage, while slot.attachment still
            // refers to it and before the slot is emptied.
            slot.attachment.Disable();
            slot.attachment.transform.position = DefaultPos() + Vector3.right * items.Count;
            AddItem(slot.attachment);
            slot.SetAttachment(null);
        }
        else
        {
            Debug.LogError("WERID SHIT SHOULD NOT BE POSSIBLE");
        }
    }

    static void AddItem(CrewUsableObject item)
    {
        // Removing first keeps one entry per item and moves it to the end of the list. Disabling
        // the component stops its per-frame callbacks.
        RemoveItem(item);
        if (!items.Contains(item))
        {
            items.Add(item);
            item.transform.position = DefaultPos();
            item.enabled = false;
        }

    }

    static void RemoveItem(CrewUsableObject item)
    {
        if (items.Contains(item))
        {
            items.Remove(item);
        }
    }
    #endregion

    void RemoveHome()
    {
        // Only the current home clears the flag, so another port's timer cannot undo it.
        if (home == this)
        {
            isHome = false;
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Uses the collider's root, so a hit on any child collider of a ship counts.
        Ship otherShip = other.transform.root.GetComponent<Ship>();
        if (otherShip)
        {
            if (otherShip == Ship.playerShip)
            {
                home = this;
                isHome = true;
            }
        }
    }

    static void TryAddDefaultSupplies()
    {
        // Raises supplies to a floor of 30: 12 becomes 30, 45 stays 45.
        if (supplies < 30)
        {
            supplies = 30;
        }
    }

    public static void AddCargo(Cargo c)
    {
        int difficulty = c.difficulty;

        float rand = UnityEngine.Random.value;
        float rand2 = UnityEngine.Random.value;

        // rand2 shifts difficulty: below 0.05 by -2, below 0.1 by +2, below 0.2 by -1, below 0.4
        // by +1, else it stays unchanged (60%). The result is then floored at 1.
        if (rand2 < 0.05f)
            difficulty -= 2;

        else if (rand2 < 0.1f)
            difficulty += 2;


        else if (rand2 < 0.2f)
        {
            difficulty -= 1;
        }
        else if (rand2 < 0.4f)
        {
            difficulty += 1;
        }
        if (difficulty <= 0)
        {
            difficulty = 1;
        }

        int amount = 0;
        // 90% of cargo gives supplies. Random.Range with ints excludes the maximum, so difficulty
        // 2 gives 12 to 27 and difficulty 1 gives 8 to 13.
        if (rand < 0.9f)
        {
            amount = UnityEngine.Random.Range(difficulty * 4 + 4, difficulty * 14);
            WorldTextObject.ShowText("SUPPLY +" + amount, c.transform.position + Vector3.up + UnityEngine.Random.insideUnitSphere * 3, 5.0f);
        }
        else
        {
            // Otherwise a random item of that level goes into the pool and amount stays 0, though
            // AddSupplies below still raises the event.
            CrewUsableObject item = GetRandomItemOfLevel(difficulty);

            if (item)
            {
                item.transform.parent = Ship.playerShip.crewLayer.transform;
				// Keeps the item's Start from registering it with the ship, since it goes into
				// storage rather than onto a slot.
				item.registerOnStart = false;
                AddItem(item);
				WorldTextObject.ShowText("NEW ITEM: " + item.ItemName, c.transform.position + Vector3.up + UnityEngine.Random.insideUnitSphere * 3, new Color(0.2f, 0.9f, 0.3f), 6.0f);
            }
        }

        home.AddSupplies(amount);
    }

    /// <summary>
    /// Levels 1 and 2 use their own lists, and any level of 3 or more uses the level-3 list. The
    /// new instance is renamed to its ItemName.
    /// </summary>
    static CrewUsableObject GetRandomItemOfLevel(int level)
    {
        if (level < 1)
        {
            level = 1;
        }
        CrewUsableObject prefab = null;
        CrewUsableObject itemToInit = null;
        if (level == 1)
        {
            int i = UnityEngine.Random.Range(0, home.LVL1_ITEMS.Count);
            prefab = home.LVL1_ITEMS[i];
        }
        else if (level == 2)
        {
            int i = UnityEngine.Random.Range(0, home.LVL2_ITEMS.Count);
            prefab = home.LVL2_ITEMS[i];
        }
        else if (level >= 3)
        {
            int i = UnityEngine.Random.Range(0, home.LVL3_ITEMS.Count);
            prefab = home.LVL3_ITEMS[i];
        }

        if (prefab)
        {
            itemToInit = InstantiateCrewItem(prefab.gameObject);
        }
        if (itemToInit)
        {
            itemToInit.gameObject.name = itemToInit.ItemName;
        }
        return itemToInit;
    }

    /// <summary>
    /// adds supplies/resources to homeport
    /// </summary>
    void AddSupplies(int num)
    {
        // A negative num spends supplies; listeners are told on every call, including zero.
        supplies += num;
        if (OnSupplyAddedEvt != null)
        {
            OnSupplyAddedEvt();
        }
    }

    void SendFixMeMessage()
    {
        // Sends OnFix with the frame delta to every component on this object that defines it.
        gameObject.SendMessage("OnFix", TimeManager.deltaTime);
    }
}

/*
 * A mount point on a ship's crew layer that holds at most one crew object of its slot type.
 * SetAttachment swaps the held object and keeps the ship's usable-object list in step. In
 * ship-edit mode OnGUI draws an add or remove button over the slot, and HomePort handles the
 * result.
 */
using UnityEngine;

public class ShipSlot : MonoBehaviour {

	protected Ship _ship;
	protected Ship ship {
		get {
			// Resolved once and cached. It takes the first CrewLayer under the root, so the slot
			// must sit under a crew layer whose ship is already set.
			if(_ship == null) {
				CrewLayer[] layers = transform.root.GetComponentsInChildren<CrewLayer>();
				if(layers == null ) {
					Debug.Log("gameObject" + gameObject + " should be under crew layer object");
				}
				_ship = layers[0].ship;
			}
			return _ship;
		}
	}

	public enum SlotType {
		CANNON,
		RUDDER,
		SAIL,
		WATERPUMP,
		AMMOLOAD
	}

	public ShipSlot.SlotType slotType;
	public CrewUsableObject attachment;

	/// <summary>
	/// Accepts an object only if it carries the component matching slotType; any other case returns
	/// false.
	/// </summary>
	public bool IsValid(CrewUsableObject obj) {
		if(slotType == SlotType.CANNON) {
			if(obj.GetComponent<Cannon>()) {
				// is valid
				return true;
			}
		} else if(slotType == SlotType.RUDDER) {
			if(obj.GetComponent<Rudder>()) {
				// is valid
				return true;
			}
		} else if(slotType == SlotType.SAIL) {
			if(obj.GetComponent<Sail>()) {
				// is valid
				return true;
			}
		} else if(slotType == SlotType.WATERPUMP) {
			if(obj.GetComponent<WaterPump>()) {
				// is valid
				return true;
			}
		} else if(slotType == SlotType.AMMOLOAD) {
			if(obj.GetComponent<LoadFillPosition>()) {
				// is valid
				return true;
			}
		}

		return false;
	}

	public void SetAttachment(CrewUsableObject item) {
		// The old attachment is disabled, moved to the slot's parent and unregistered from the
		// ship. Passing null therefore just empties the slot.
		if(attachment) {
			// detach and disable attachment
			attachment.transform.parent = null;
			attachment.enabled = false;
			attachment.transform.parent = transform.parent;

			ship.RemoveUsableItem(attachment);
			attachment = null;
		} 

		if(item == null) {
			return;
		}

		// The new item snaps to the slot's origin and orientation.
		item.transform.parent = transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localRotation = Quaternion.identity;
		attachment = item.GetComponent<CrewUsableObject>();

		ship.AddUsableItem(attachment);
		attachment.enabled = true;
	}


	static Texture iconAdd;
	static Texture iconRemove;
	/// <summary>
	/// Both icons load on first use and are cached for all slots.
	/// </summary>
	private static Texture IconAdd {
		get {
			if(!iconAdd) {
				iconAdd = Resources.Load("icon_add") as Texture;
			}
			return iconAdd;
		}
	}
	private static Texture IconRemove {
		get {
			if(!iconRemove) {
				iconRemove = Resources.Load("icon_substract") as Texture;
			}
			return iconRemove;
		}
	}

	void OnGUI() {
		if(HomePort.editShip) {
			Vector3 cp = transform.position;
			Vector3 screenCp = UserInput.shipCrewCamera.WorldToScreenPoint(cp);
			
			float h = 30;
			// Screen coordinates start at the bottom and GUI coordinates at the top, so y is
			// flipped. The 30-pixel button is then raised by half its height.
			screenCp.y = Screen.height - screenCp.y;
			screenCp.y -= h * 0.5f;
			
			if(attachment != null) {
				if(GUI.Button(new Rect(screenCp.x - h * 0.5f, screenCp.y - h * 0.5f, h, h), IconRemove, GUIStyle.none)) {
					HomePort.RemoveItemFromSlot(this);
				}
			} else {
				if(GUI.Button(new Rect(screenCp.x - h * 0.5f, screenCp.y - h * 0.5f, h, h), IconAdd, GUIStyle.none)) {
					HomePort.EditSlot(this);
				}
			}
		}
	}
}

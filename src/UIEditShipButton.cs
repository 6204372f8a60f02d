/*
 * Toggles the static HomePort.editShip flag and relabels the button; while it is set, UserInput
 * skips raycasting for crew commands.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditShipButton : MonoBehaviour
{
    public Text textField;

    public void EditShip()
    {
        HomePort.editShip = !HomePort.editShip;
        if (HomePort.editShip)
        {            
            textField.text = "STOP EDIT";
        }
        else
        {
            textField.text = "EDIT SHIP";
        }
    }

}

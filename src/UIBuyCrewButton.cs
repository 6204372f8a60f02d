/*
 * Button handlers that forward UI clicks to static HomePort calls. The instance flagged
 * isItemSelectMenu also registers itself in the static itemSelectMenu during Start, so other code
 * can reach it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuyCrewButton : MonoBehaviour
{

    public static UIBuyCrewButton itemSelectMenu;

    public bool isItemSelectMenu;
    
    public Text priceText;

    // Use this for initialization
    void Start()
    {
        if (isItemSelectMenu)
        {
            itemSelectMenu = this;
        }
    }

    public void SetPriceText(string text)
    {
        if (priceText)
            priceText.text = text;
    }

    public void BuyCrew()
    {
        HomePort.BuyCrew();        
    }

    public void SellItem()
    {
        HomePort.StopEditSlot(true);
    }

    public void SelectItem()
    {
        HomePort.StopEditSlot(false);
    }

}

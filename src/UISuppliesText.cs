/*
 * Shows HomePort.supplies as text every frame and plays a bob whenever the home port reports added
 * supply.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISuppliesText : UIAnimatedElement
{
    Text text;

    bool homeSet;

    // Use this for initialization
    void Start()
    {
        text = GetComponent<Text>();
        TrySetHome();
    }

    /// <summary>
    /// Retried every frame until HomePort.home exists; homeSet keeps the handler from being added
    /// twice.
    /// </summary>
    void TrySetHome()
    {
        if (homeSet)
            return;

        if (HomePort.home)
        {
            HomePort.home.OnSupplyAdded += Home_OnSupplyAdded;
            homeSet = true;
        }
    }

    void Home_OnSupplyAdded()
    {
        AnimateBob();
    }

    // Update is called once per frame
    void Update()
    {
        TrySetHome();
        // Concatenating with an empty string turns the count into text.
        text.text = string.Empty + HomePort.supplies;
    }
}

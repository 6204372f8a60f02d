/*
 * Each frame shows the hide object while TimeManager reports pause, and prints the time scale,
 * e.g. "GAMESPEED: 33 % ".
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPauseIndicator : UIAnimatedElement
{

    public GameObject hide;

    public Text scaleText;

    // Update is called once per frame
    void Update()
    {
        hide.SetActive(TimeManager.IsPaused());

        if (scaleText)
        {
            scaleText.text = "GAMESPEED: " + TimeManager.TimeScale() + " % ";
        }
    }

}

/*
 * Progress bar: SetValue stretches the foreground's x scale to val and shows the bar only for
 * values strictly between 0 and 1. For example, 0.4 shows a 40% bar, while 0 or 1 hides it.
 */
using UnityEngine;

public class UITaskBar : MonoBehaviour
{
    public GameObject background;
    public GameObject foreground;

    public void SetValue(float val)
    {
        if (val > 0)
        {
            Vector3 newScale = new Vector3(val, foreground.transform.localScale.y, foreground.transform.localScale.z);
            foreground.transform.localScale = newScale;
        }

        background.SetActive(val > 0 && val < 1);
        foreground.SetActive(val > 0 && val < 1);
    }
}

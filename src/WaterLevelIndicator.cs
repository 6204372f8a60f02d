/*
 * Moves the last started indicator vertically to show a fill ratio; SetLevel does nothing before
 * any Start has run.
 */
using UnityEngine;

public class WaterLevelIndicator : MonoBehaviour
{
    static WaterLevelIndicator level;

	// Use this for initialization
	void Start ()
    {
        level = this;	
	}

    public static void SetLevel(float l)
    {
        if (!level)
            return;

        Vector3 p = level.transform.position;
        // Mathf.Lerp clamps l to 0–1: 0 gives −0.369, 0.5 gives 0.2205, and 1 or more gives 0.81.
        p.y = Mathf.Lerp(-0.369f, 0.81f, l);
        level.transform.position = p;
    }
}

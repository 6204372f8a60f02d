/*
 * Crew-operated pump: while crew are assigned, it drains ship water every frame. It announces
 * pumping at most once every five seconds, and only if the ship has holes.
 */
using UnityEngine;

public class WaterPump : CrewUsableObject
{
    float textTimer = 0;

    float pumpSpeed = 4f;

    void Update()
    {
        if (crew.Count > 0)
        {
            if (Time.time - textTimer > 5)
            {
                if (ship.NumHoles() > 0)
                {
                    WorldTextObject.ShowText("Pumping water", physicsObject.transform.position, 3, false);
                    textTimer = Time.time;
                }
            }

            // The drain grows with the square of the crew count: 4 per second for one crew member
            // and 16 for two.
            ship.AddWater(-pumpSpeed * Time.deltaTime * crew.Count*crew.Count);
        }
    }

    public override bool IsIdle()
    {
        // Busy while any water remains, whether or not crew are present.
        if (ship.WaterLevelRatio() > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}

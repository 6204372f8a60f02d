/*
 * A hole in a ship that crew fill by carrying cannonball-type loads to it. It removes itself from
 * its ship once fully loaded, or once port fixing has run past a random time. AddToShip must run
 * first, since Update and OnPortFix use the ship it stores.
 */
using UnityEngine;

public class Hole : CrewUsableObject
{
    public float holeSize = 1.0f;

    public float HoleSize
    {
        get
        {
            // Scales by fill progress: with holeSize 1 and requiredLoad 3, two carries give 0.67.
            return holeSize * ((float)numCarries/ requiredLoad);
        }
    }
    public float Size
    {
        get
        {
            return holeSize;
        }
    }

    float fixTime;
    float fixState;
    Ship ship;

    void Awake()
    {
        dontGenerate = true;
        maxCrew = 5;
        requiredLoad = (int)(Size * 3);
        requiredLoadType = Carryable.CarryLoad.CANNONBALL;
        targetThresshold = 2.0f;
        fixTime = UnityEngine.Random.Range(1f, 10f);
    }

    public void AddToShip(Ship s)
    {
        Vector3 pos = transform.localPosition;
        pos.y = Mathf.Clamp(pos.y, 0, 0.3f);
        transform.localPosition = pos;
        ship = s;
        ship.AddHole(this);
    }

    public override void OnPortFix()
    {
        base.OnPortFix();
        fixState += Time.deltaTime;
        if (fixState > fixTime)
        {
            ship.RemoveHole(this);
        }
    }

    void Update()
    {
        if (LoadNeeded() == 0)
        {
            ship.RemoveHole(this);
        }
    }
}

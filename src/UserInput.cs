/*
 * Turns player input into ship and crew commands every frame. The keyboard steers Ship.playerShip
 * and sets the static shoot flags. A ray from the crew camera selects crew with a left click and
 * sends them to objects or points with a right click. When that ray hits nothing, right-dragging
 * orbits and raises the follow camera instead, so HandleCrewMouse must run before
 * HandleWorldMouse. The selection marker then follows the chosen crew member.
 */
using UnityEngine;

using UnityStandardAssets.Utility;

public class UserInput : MonoBehaviour
{

    public static Camera shipCrewCamera;
    public Camera crewCamera;

    public Crew selection;
    public GameObject selectionMarker;

    bool allowMouseLook;

    public static bool shootLeft;
    public static bool shootRight;

    public GameObject targetHelper;
    public SmoothFollow sf;
    // Use this for initialization
    void Start()
    {
        // Detached so the camera and marker keep their own world placement rather than moving with
        // this object's hierarchy.
        crewCamera.transform.parent = null;
        selectionMarker.transform.parent = null;

        sf = GetComponent<SmoothFollow>();
    }

    // Update is called once per frame
    void Update()
    {
        // Republished every frame so static readers get this instance's crew camera.
        shipCrewCamera = crewCamera;

        HandleKeyboard();

        HandleCrewMouse();

        if (allowMouseLook)
            HandleWorldMouse();

        if (selection)
        {
            selectionMarker.SetActive(true);
            // Lifted 0.2 units above the selected crew member's position.
            selectionMarker.transform.position = selection.transform.position + Vector3.up * 0.2f;
        }
        else
        {
            selectionMarker.SetActive(false);
        }
    }

    void HandleKeyboard()
    {
        // Turn uses held keys: A or Left gives +1, D or Right gives −1, and both together cancel
        // to 0. Thrust uses GetKeyDown, so each press changes speed by one step.
        float turn = 0;
        int thrust = 0;

        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            turn++;
        }

        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            turn -= 1f;
        }

        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            thrust ++;
        }

        if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            thrust += -1;
        }

        // Both calls run every frame, including with zero values.
        Ship.playerShip.Turn(turn);
        Ship.playerShip.Accelerate(thrust);

        // Reset every frame, so each flag is true only while Q or E is held.
        shootLeft = false;
        shootRight = false;

        if (Input.GetKey(KeyCode.Q))
        {
            shootLeft = true;
        }

        if (Input.GetKey(KeyCode.E))
        {
            shootRight = true;
        }
    }

    void HandleWorldMouse()
    {
        if (Input.GetMouseButton(1))
        {
            // Horizontal mouse motion yaws targetHelper at 190 degrees per unit of axis per
            // second.
            targetHelper.transform.Rotate(new Vector3(0, Input.GetAxis("Mouse X") * 190 * Time.deltaTime,0));
            float mouseY = -Input.GetAxis("Mouse Y") * 190;

            // Vertical motion moves the follow height the other way, clamped to 40–100; for
            // example, a height of 95 plus a step of 8 stays at 100.
            sf.height = Mathf.Clamp(sf.height + mouseY * Time.deltaTime, 40, 100);
        }
    }

    void HandleCrewMouse()
    {
            // Mouse look is allowed unless the crew ray below hits something.
            allowMouseLook = true;

            if (!HomePort.editShip)
            {

                RaycastHit rhit;
                Ray r = crewCamera.ScreenPointToRay(Input.mousePosition);
                
                Debug.DrawRay(crewCamera.transform.position, r.direction * 100, Color.red);

                // The mask ~(1 << CrewLayer) hits everything except crew colliders. Clicks
                // therefore land on whatever lies under the crew, and crew are then found by the
                // overlap search around the hit point.
                if (Physics.Raycast(r, out rhit, 1000, ~(1 << LayerMask.NameToLayer("CrewLayer"))))
                {

                    Debug.DrawRay(rhit.point, Vector3.up * 0.5f, Color.green);

                    if (Input.GetMouseButtonDown(0))
                    {
                        selection = GetSelection(rhit.point);
                    }

                    // A right click on a hit is a command, not camera look, because allowMouseLook
                    // ends false here. A usable object within 0.3 becomes the target; otherwise
                    // the crew member gets the point as its move target and its target object is
                    // cleared.
                    if (Input.GetMouseButtonDown(1))
                    {

                        if (selection)
                        {
                            CrewUsableObject user = GetUsableObject(rhit.point);
                            if (user)
                            {
                                selection.SetTargetObject(user);
                            }
                            else
                            {
                                selection.SetMoveTarget(rhit.point);
                                selection.SetTargetObject(null);
                            }
                        }
                    }

                    allowMouseLook = false;
                }
            }
    }

    /// <summary>
    /// Returns the CrewUsableObject nearest the point among colliders within 0.3 units, or null if
    /// there is none. Squared distances give the same order without square roots.
    /// </summary>
    CrewUsableObject GetUsableObject(Vector3 point)
    {
        Collider[] results = Physics.OverlapSphere(point, 0.3f);
        CrewUsableObject closest = null;
        float closestD = float.PositiveInfinity;
        if (results != null)
        {

            if (results.Length > 0)
            {
                for(int i =0; i<results.Length;i++)
                {
                    CrewUsableObject c = results[i].GetComponent<CrewUsableObject>();
                    if (c)
                    {
                        float d = Vector3.SqrMagnitude(point - c.transform.position);

                        if (closest == null || d < closestD)
                        {
                            closest = c;
                            closestD = d;
                        }
                    }
                }
            }
        }
        return closest;
    }

    /// <summary>
    /// Same nearest search for Crew, with a wider 0.7 radius; a null result clears the current
    /// selection when a click finds nobody.
    /// </summary>
    Crew GetSelection(Vector3 point)
    {
        Collider[] results = Physics.OverlapSphere(point, 0.7f);
        Crew closest = null;
        float closestD = float.PositiveInfinity;
        if (results != null)
        {
            
            if (results.Length > 0)
            {
                for (int i = 0; i < results.Length; i++)
                {
                    Crew c = results[i].GetComponent<Crew>();
                    if (c)
                    {
                        float d = Vector3.SqrMagnitude(point - c.transform.position);

                        if(closest == null || d <closestD)
                        {
                            closest = c;
                            closestD = d;
                        }
                    }
                }
            }
        }
        return closest;
    }

}

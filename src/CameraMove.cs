/*
 * Moves a camera rig each frame in one of three modes: free flight from keys when Run is set,
 * following a robot body by adding its per-frame movement, or pilot mode copying the pose of a
 * pilot child. The robot comes from BundleManager.Instance.CurrentRobot. Follow and Head are
 * looked up in the first frame they are null, and the rig only moves from the next frame. Mouse
 * input then rotates Cam and Mount, zooms or pans, and otherwise changes Speed. Free flight clears
 * Follow, so returning to follow mode searches the robot again.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{
    public float Speed = 1;
    /// <summary>
    /// Body position at the previous frame. Follow mode moves the rig by the difference, so the rig
    /// keeps its offset from the body instead of snapping onto it.
    /// </summary>
    Vector3 LastPos = Vector3.zero;
    public bool Run = false;

    [Header("Control Keys")]
    public KeyCode Forward;
    public KeyCode Backward;
    public KeyCode Left;
    public KeyCode Right;
    public KeyCode Up;
    public KeyCode Down;
    public KeyCode Look;
    public KeyCode Pan;

    public GameObject Cam;
    public GameObject Mount;

    GameObject Follow;
    GameObject Head;
    /// <summary>
    /// Pilot mode flag, set by Pilot and cleared by unPilot.
    /// </summary>
    bool Piloting = false;
    /// <summary>
    /// Rotation captured in Start, restored by unPilot because pilot mode overwrites the rig's
    /// rotation.
    /// </summary>
    Quaternion Rot;
    void Start()
    {
        Rot = transform.rotation;
    }

    public void UnParent()
    {
        Follow = null;
    }

    public void Pilot()
    {
        Debug.Log("Pilot Act.");
        Piloting = true;
    }

    public void unPilot()
    {
        Piloting = false;
        // Clearing Head makes the next pilot session search the robot again.
        Head = null;
        transform.rotation = Rot;
    }

    /// <summary>
    /// Depth-first search of all descendants. A match's own children are not searched, and a later
    /// match overwrites an earlier one. With no match Head stays null and the search repeats every
    /// frame.
    /// </summary>
    void GetHead(GameObject Subj)
    {
        for (int i = 0; i < Subj.transform.childCount; i++)
        {
            if (Subj.transform.GetChild(i).gameObject.tag.Equals("pilot")
                || Subj.transform.GetChild(i).gameObject.name.Equals("Pilot"))
            {
                Head = Subj.transform.GetChild(i).gameObject;
            }
            else
            {
                GetHead(Subj.transform.GetChild(i).gameObject);
            }
        }
    }

    void Update()
    {
        Vector3 MoveTo = Vector3.zero;
        if (Run)
        {

            // Each axis is +Speed, -Speed or 0, and the positive key wins when both are held. For
            // example, Speed 2 with Right and Forward gives (2, 0, 2).
            MoveTo = new Vector3(Speed * (Input.GetKey(Right) ? 1 : (Input.GetKey(Left) ? -1 : 0)),
                                (Speed * (Input.GetKey(Up) ? 1 : (Input.GetKey(Down) ? -1 : 0))),
                                (Speed * (Input.GetKey(Forward) ? 1 : (Input.GetKey(Backward) ? -1 : 0))));

            // TransformDirection makes the motion relative to Cam's facing. deltaTime turns Speed
            // into units per second.
            transform.position += Cam.transform.TransformDirection(MoveTo) * Time.deltaTime;
            UnParent();
        }
        else
        {
            Debug.Log(Piloting.ToString());
            if (!Piloting)
            {
                if (BundleManager.Instance.CurrentRobot != null)
                {
                    if (Follow == null)
                    {
                        LogOut.Print("Body is null");
                        // Only direct children are checked, and the last match wins.
                        for (int i = 0; i < BundleManager.Instance.CurrentRobot.transform.childCount; i++)
                        {
                            if (BundleManager.Instance.CurrentRobot.transform.GetChild(i).gameObject.tag.Equals("body")
                                || BundleManager.Instance.CurrentRobot.transform.GetChild(i).gameObject.name.Equals("Body"))
                            {
                                Follow = BundleManager.Instance.CurrentRobot.transform.GetChild(i).gameObject;
                                LastPos = Follow.transform.position;
                            }
                        }
                        if (Follow == null)
                        {
                            LogOut.Print("Defaulting to robot child object with name with \"BODY_\" prefix");
                            // Fallback pass that matches only the name prefix.
                            for (int i = 0; i < BundleManager.Instance.CurrentRobot.transform.childCount; i++)
                            {
                                if (BundleManager.Instance.CurrentRobot.transform.GetChild(i).gameObject.name.StartsWith("BODY_"))
                                {
                                    Follow = BundleManager.Instance.CurrentRobot.transform.GetChild(i).gameObject;
                                    LastPos = Follow.transform.position;
                                }
                            }

                            if (Follow == null)
                            {
                                LogOut.Print("Unable to find robot body");
                            }

                        }
                    }
                    else
                    {
                        // For example, if the body goes from (0,0,0) to (1,0,0), the rig also
                        // moves 1 along x.
                        Vector3 MoveVec = Follow.transform.position;
                        transform.position += (MoveVec - LastPos);
                        LastPos = MoveVec;
                    }
                }
            }
            else
            {
                if (BundleManager.Instance.CurrentRobot != null)
                {
                    if (Head == null)
                    {
                        GetHead(BundleManager.Instance.CurrentRobot);
                    }
                    else
                    {
                        // Pilot mode copies the head's pose exactly, and no offset is kept.
                        transform.position = Head.transform.position;
                        transform.rotation = Head.transform.rotation;
                    }
                }
            }
        }


        // The cursor stays locked while Look or Pan is held. The final else unlocks it.
        Cursor.lockState = CursorLockMode.Locked;
        if (Input.GetKey(Look) && Input.GetAxisRaw("Mouse ScrollWheel") == 0)
        {
            // Pitch goes to Cam about its own X axis and yaw goes to Mount, so the two rotations
            // stay separate.
            Cam.transform.Rotate(Input.GetAxisRaw("Mouse Y") * Speed, 0, 0);
            Mount.transform.Rotate(0, -Input.GetAxisRaw("Mouse X") * Speed, 0);

        }
        else if (Input.GetKey(Look) && Input.GetAxisRaw("Mouse ScrollWheel") != 0)
        {
            // Holding Look while scrolling moves the rig along Cam's forward, scaled by Speed
            // squared.
            transform.position += Cam.transform.TransformDirection(new Vector3(0, 0, Input.GetAxisRaw("Mouse ScrollWheel") * Speed * Speed)) * Time.deltaTime;
        }
        else if (Input.GetKey(Pan))
        {
            // The rig moves opposite to the mouse, so the view appears to be dragged.
            MoveTo = new Vector3(Speed * -Input.GetAxisRaw("Mouse X"), Speed * -Input.GetAxisRaw("Mouse Y"), 0);
            transform.position += Cam.transform.TransformDirection(MoveTo) * Time.deltaTime;
        }
        else
        {
            // Nothing here bounds Speed, so scrolling can bring it to zero or below.
            Speed += Input.GetAxisRaw("Mouse ScrollWheel");
            Cursor.lockState = CursorLockMode.None;
        }
        // A keyed print replaces the previous Speed line instead of adding a new one.
        LogOut.Print("Speed", "Speed: " + Speed.ToString());
    }
}

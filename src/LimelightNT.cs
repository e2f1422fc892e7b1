/*
 * Simulates a vision camera. Each frame it casts a grid of rays through the camera, collects the
 * LimeLightTarget objects they hit along with their viewport bounds, and picks one by size or
 * averages them all. It then turns the chosen target's offset from the crosshair into horizontal
 * and vertical values. Update scans first and drives the LEDs from the current mode; then, when
 * TestUpdate() passes, it publishes the offsets and target count and reads the LED mode back, so a
 * mode change shows on the lights only on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LimelightNT : NT
{
    public TargetSort GetTargetBy;
    #region ntinit
    string VerticalOff;
    private float Voff;
    string HorizontalOff;
    private float Hoff;
    string NumTargets;
    private float Num;
    string LightMode;

    #endregion

    public enum LightState
    {
        on,off,blink
    }
    public LightState Lights;
    public Camera Cam;

    public Vector2 CrossHairPos;
    public GameObject CrossHair;
    public GameObject SpawnHitPoint;
    public GameObject SpawnXBorder;
    public GameObject SpawnYBorder;
    public Light[] LEDs;
    /// <summary>
    /// Debug markers from the current frame; they are destroyed at the start of the next scan.
    /// </summary>
    private List<GameObject> Spawned = new List<GameObject>();
    /// <summary>
    /// Step between ray samples in viewport units, so 0.25 gives a 5 by 5 grid. It must be above 0,
    /// or the scan loops never end.
    /// </summary>
    public float HitSpacing;
    public bool Out;
    public bool DrawOut;
    public enum TargetSort
    {
        Largest, Smallest, All
    }

    #region updatefunctions
    private void Start()
    {
        // Overrides any TableKey set in the inspector; all the other keys are built from it.
        TableKey = "LimeLight";
        VerticalOff = TableKey + "-ty";
        HorizontalOff = TableKey + "-tx";
        NumTargets = TableKey + "-tv";
        LightMode = TableKey + "-ledMode";
    }
    private void Update()
    {
        Process();
        ProcessLights();
        if (TestUpdate())
        {
            UpdateNT();
        }
        PrintOut(Out);
    }

    private void PrintOut(bool Out)
    {
        if (Out)
        {
            LogOut.Print("NUM", "Number of Targets = " + Num.ToString());
            LogOut.Print("YOFF", "Y offset = " + Voff.ToString());
            LogOut.Print("XOFF", "X offset = " + Hoff.ToString());
        }
    }

    private void UpdateNT()
    {
        DemosManager.Instance.RobotNT.PutNumber(VerticalOff, Voff);
        DemosManager.Instance.RobotNT.PutNumber(HorizontalOff, Hoff);
        DemosManager.Instance.RobotNT.PutNumber(NumTargets, Num);
        double lightstat = DemosManager.Instance.RobotNT.GetNumber(LightMode, 0);
        // Mode 0 switches the LEDs off, 3 on and 2 to blinking; any other number leaves the
        // previous state.
        if (lightstat == 0)
        {
            Lights = LightState.off;
        }
        else
        {
            if (lightstat == 3)
            {
                Lights = LightState.on;
            }
            else
            {
                if (lightstat == 2)
                {
                    Lights = LightState.blink;
                }
            }
        }
    }

    private void ProcessLights()
    {

        if (Lights == LightState.on)
        {
            SetLights(true);
        }
        else
        {
            if (Lights == LightState.off)
            {
                SetLights(false);
            }
            else
            {
                // Blinks on for 0.25 s and off for 0.25 s: at 1.1 s the remainder is 0.1, so on;
                // at 1.3 s it is 0.3, so off.
                if (Time.time % .5f < .25f)
                {
                    SetLights(true);
                }
                else
                {
                    SetLights(false);
                }
            }
        }
    }


    private void SetLights(bool On)
    {
        for (int i = 0; i < LEDs.Length; i++)
        {
            LEDs[i].enabled = On;
        }
    }



    /// <summary>
    /// Needs a non-empty array; strict comparison keeps the earliest target when areas are equal.
    /// </summary>
    private LimeLightTarget GetLargest(LimeLightTarget[] Targets)
    {
        LimeLightTarget Largest = Targets[0];
        for (int i = 1; i < Targets.Length; i++)
        {
            if (Largest.GetArea() < Targets[i].GetArea())
            {
                Largest = Targets[i];
            }
        }
        return Largest;
    }

    /// <summary>
    /// Mirrors GetLargest, keeping the earliest target when areas are equal.
    /// </summary>
    private LimeLightTarget GetSmallest(LimeLightTarget[] Targets)
    {
        LimeLightTarget Smallest = Targets[0];
        for (int i = 1; i < Targets.Length; i++)
        {
            if (Smallest.GetArea() > Targets[i].GetArea())
            {
                Smallest = Targets[i];
            }
        }
        return Smallest;
    }
    /// <summary>
    /// Writes the mean position of all targets into the first target and returns it, so (0.2,0.4)
    /// and (0.6,0.8) give (0.4,0.6).
    /// </summary>
    private LimeLightTarget GetAll(LimeLightTarget[] Targets)
    {
        LimeLightTarget First = Targets[0];
        Vector2 Sum = First.Pos;
        for (int i = 1; i < Targets.Length; i++)
        {
            Sum.x += Targets[i].Pos.x;
            Sum.y += Targets[i].Pos.y;
        }
        Sum.x /= Targets.Length;
        Sum.y /= Targets.Length;
        First.Pos = Sum;
        return First;
    }
    private void Process()
    {
        LimeLightTarget[] Targets = GetTargets(HitSpacing);
        // The count is set even when Cam is missing, and UpdateNT publishes it.
        Num = Targets.Length;
        LimeLightTarget Hit = null;
        if (Targets.Length != 0)
        {
            if (Cam != null)
            {
                switch(GetTargetBy)
                {
                    case TargetSort.Largest:
                        Hit = GetLargest(Targets);
                        break;
                    case TargetSort.Smallest:
                        Hit = GetSmallest(Targets);
                        break;
                    case TargetSort.All:
                        Hit = GetAll(Targets);
                        break;
                
                }
                
                // The crosshair and target positions are both viewport coordinates from 0 to 1.
                CrossHair.transform.position = Cam.ViewportToWorldPoint(new Vector3(CrossHairPos.x, CrossHairPos.y, Cam.nearClipPlane + .1f));
                // Offsets are in viewport units: a target at (0.7, 0.5) with the crosshair at
                // (0.5, 0.5) gives Hoff 0.2 and Voff 0. With no targets or no camera, Hoff and
                // Voff keep their last values.
                Hoff = Hit.Pos.x - CrossHairPos.x;
                Voff = Hit.Pos.y - CrossHairPos.y;

                if (DrawOut)
                {
                    Spawned.Add(Instantiate(SpawnHitPoint, Cam.ViewportToWorldPoint(new Vector3(Hit.Pos.x, Hit.Pos.y, Cam.nearClipPlane + .05f)), Quaternion.identity));
                }


            }
        }
        // Bounds only ever grow during a scan, so they are reset here for the next frame to
        // measure afresh.
        for (int i = 0; i < Targets.Length; i++)
        {
            Targets[i].ResetSize();
        }

    }

    #endregion
    #region ScanLogic
    private LimeLightTarget[] GetTargets(float spacing)
    {
        List<LimeLightTarget> Targets = new List<LimeLightTarget>();
        // StartCoroutine runs the scan up to its first yield before it returns, so the list is
        // already filled when ToArray copies it.
        StartCoroutine(GetLimeLightTargets(spacing, Targets));
        return Targets.ToArray();
    }
    IEnumerator GetLimeLightTargets(float spacing, List<LimeLightTarget> Seen)
    {
        for (int i = 0; i < Spawned.Count; i++)
        {
            Destroy(Spawned[i]);
        }
        Spawned.Clear();
        if (Cam != null)
        {
            // Samples from 0 to 1 inclusive on both axes, starting at the bottom-left of the
            // viewport.
            for (float y = 0; y <= 1; y += spacing)
            {
                for (float x = 0; x <= 1; x += spacing)
                {
                    Ray Origin = Cam.ViewportPointToRay(new Vector3(x, y, 0));
                    RaycastHit hit;
                    // Only the first collider along each ray is tested, so a target hidden behind
                    // another object is not seen at that sample.
                    if (Physics.Raycast(Origin, out hit))
                    {
                        LimeLightTarget LMT;
                        if (hit.transform.gameObject.TryGetComponent<LimeLightTarget>(out LMT))
                        {
                            // Adds each target once per scan, by Id; two targets with the same
                            // random Id count as one.
                            if (IsNew(LMT.Id, Seen))
                            {
                                Seen.Add(LMT);
                            }
                            // Each hit widens the target's (min, max) bounds; with DrawOut, a
                            // marker is spawned at every sample that moves a bound.
                            if (x <= LMT.Xsize.x)
                            {
                                LMT.Xsize.x = x;

                                if (DrawOut)
                                {
                                    Spawned.Add(Instantiate(SpawnXBorder, Cam.ViewportToWorldPoint(new Vector3(x, y, Cam.nearClipPlane + .1f)), Quaternion.identity));
                                }
                            }
                            if (x >= LMT.Xsize.y)
                            {
                                LMT.Xsize.y = x;

                                if (DrawOut)
                                {
                                    Spawned.Add(Instantiate(SpawnXBorder, Cam.ViewportToWorldPoint(new Vector3(x, y, Cam.nearClipPlane + .1f)), Quaternion.identity));
                                }
                            }
                            if (y <= LMT.Ysize.x)
                            {
                                LMT.Ysize.x = y;

                                if (DrawOut)
                                {
                                    Spawned.Add(Instantiate(SpawnYBorder, Cam.ViewportToWorldPoint(new Vector3(x, y, Cam.nearClipPlane + .1f)), Quaternion.identity));
                                }
                            }
                            if (y >= LMT.Ysize.y)
                            {
                                LMT.Ysize.y = y;

                                if (DrawOut)
                                {
                                    Spawned.Add(Instantiate(SpawnYBorder, Cam.ViewportToWorldPoint(new Vector3(x, y, Cam.nearClipPlane + .1f)), Quaternion.identity));
                                }
                            }
                            // Recomputed after every hit, so after the last sample Pos is the
                            // centre of the final bounds.
                            LMT.UpdatePos();
                        }
                    }

                }
            }

        }
        // The wait comes after all the work, so it does not delay the scan.
        yield return new WaitForSecondsRealtime(.01f);
    }
    /// <summary>
    /// Returns true when no listed target has this Id, meaning the target is new.
    /// </summary>
    bool IsNew(float Id, List<LimeLightTarget> Targets)
    {
        for (int i = 0; i < Targets.Count; i++)
        {
            if (Targets[i].Id == Id)
            {
                return false;
            }
        }
        return true;
    }
    public void SetActive(GameObject Menu)
    {
        Menu.SetActive(true);
    }
    public void SetDisabled(GameObject Menu)
    {
        Menu.SetActive(false);
    }
    #endregion




}

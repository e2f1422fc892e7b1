/*
 * Marks an object the simulated camera can detect; the camera scan writes its viewport bounds
 * here, then reads back its centre and size.
 */
using UnityEngine;

public class LimeLightTarget : MonoBehaviour
{
    /// <summary>
    /// Bounds are stored as (min, max); starting min at 1 and max at 0 lets the first sampled point
    /// set both.
    /// </summary>
    public Vector2 Xsize = new Vector2(1, 0);
    public Vector2 Ysize = new Vector2(1, 0);
    public Vector2 Pos = Vector2.zero;
    public float Id;
    void Start()
    {
        Id = Random.Range(-9999, 9999);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void UpdatePos()
    {
        // With min 0.2 and max 0.6 this gives 0.2 + 0.2 = 0.4, the midpoint.
        Pos = new Vector2(Mathf.Abs(Xsize.x-Xsize.y)/2+Xsize.x, Mathf.Abs(Ysize.x - Ysize.y) / 2 + Ysize.x);
    }
    public float GetArea()
    {
        // Product of half-width and half-height: a 0.4 by 0.2 box gives 0.2 × 0.1 = 0.02.
        return Mathf.Abs(Xsize.x - Xsize.y) / 2 * (Mathf.Abs(Ysize.x - Ysize.y) / 2);
    }
    public void ResetSize()
    {
        Xsize = new Vector2(1, 0);
        Ysize = new Vector2(1, 0);
        Pos = Vector2.zero;
    }
}

/*
 * Moves a small object across a generated ProBuilder plane with Perlin noise and colours blue the
 * plane face whose centre is closest to it, turning the previous face back to white. Start builds
 * the plane and places the main camera once. Each frame, Update moves the object, measures it
 * against every face centre from FaceCenter and sends only the colour change to the mesh.
 */
using UnityEngine;
using System.Collections;	// this namespace is needed for ienumerators
using ProBuilder2.Common;
using ProBuilder2.MeshOperations;

/**
 * Calculate the nearest face to a position and color it a different color.
 */
public class HighlightNearestFace : MonoBehaviour
{

    public float travel = 50f;
    public float speed = .2f;

    pb_Object target;
    pb_Face nearest;

    void Start()
    {
        // A travel by travel plane, split 25 by 25 and facing up.
        target = ProBuilder2.Common.pb_ShapeGenerator.PlaneGenerator(travel, travel, 25, 25, Axis.Up, false);
        target.SetFaceMaterial(target.faces, ProBuilder2.Common.pb_Constant.DefaultMaterial);
        // Shifted by half of travel on x and z, to line up with the roughly 0 to travel range that
        // the noise position covers.
        target.gameObject.transform.position = new Vector3(travel * .5f, 0f, travel * .5f);
        target.ToMesh();
        target.Refresh(RefreshMask.All);

        // now line the camera up nice and pretty
        Transform t = Camera.main.transform;
        t.position = new Vector3(25f, 40f, 0f);
        t.localRotation = Quaternion.Euler(new Vector3(65f, 0f, 0f));        
    }

    void Update()
    {
        // Both axes use the same time value, but z samples the noise at y + 1, so x and z move
        // independently.
        float y = Time.time * speed;

        // move the red cube (`this` is the little red cube)
        Vector3 pos = new Vector3(
            Mathf.PerlinNoise(y, y) * travel,
            2f,
            Mathf.PerlinNoise(y + 1f, y + 1f) * travel);

        transform.position = pos;

        if (target == null)
        {
            Debug.LogWarning("Missing the ProBuilder Mesh target!");
            return;
        }

        // Puts the object into the plane's local space, the same space as the vertex positions
        // that FaceCenter averages.
        Vector3 cubePosition = target.transform.InverseTransformPoint(transform.position);

        // start coloring.  un-highlight the old nearest face, then find a new nearest
        if (nearest != null)
            target.SetFaceColor(nearest, Color.white);

        int faceCount = target.faces.Length;

        // this value represents the distance between a face normal and the
        // cube position.  we store the lowest value (nearest face) and 
        // use it to change the color.
        float compareDistance = Mathf.Infinity;

        // Starting from the first face and comparing with strict less-than keeps the earliest face
        // when distances tie.
        nearest = target.faces[0];								// initialize `nearest`

        for (int i = 0; i < faceCount; i++)
        {
            float d = Vector3.Distance(cubePosition, FaceCenter(target, target.faces[i]));

            if (d < compareDistance)
            {
                compareDistance = d;
                nearest = target.faces[i];
            }
        }

        // now color it nicely
        target.SetFaceColor(nearest, Color.blue);
        target.RefreshColors();					// use `RefreshColors` instead of `Refresh` for slightly better performance
													// because we are only modifying face colors
    }

    /// <summary>
    /// Averages the face's distinct vertices; a quad at (0,0,0), (2,0,0), (0,0,2) and (2,0,2) gives
    /// (1,0,1).
    /// </summary>
    Vector3 FaceCenter(pb_Object pb, pb_Face face)
    {
        Vector3[] verts = pb.vertices;

        Vector3 center = Vector3.zero;
        foreach (int index in face.distinctIndices)
        {
            center.x += verts[index].x;
            center.y += verts[index].y;
            center.z += verts[index].z;
        }

        float n = face.distinctIndices.Length;
        center.x = center.x / n;
        center.y = center.y / n;
        center.z = center.z / n;

        return center;
    }
}

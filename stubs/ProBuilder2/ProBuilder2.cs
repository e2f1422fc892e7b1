/*
 * Stand-in for the mesh tool's plane generator and editable mesh: a grid of quad faces, each keeping a
 * colour and material. There is no renderer, so the mesh refresh calls do nothing.
 */
using UnityEngine;
using ProBuilder2.MeshOperations;

namespace ProBuilder2.Common
{
    public enum Axis
    {
        Right, Left, Up, Down, Forward, Backward
    }

    public static class pb_Constant
    {
        public static Material DefaultMaterial = new Material { name = "Default" };
    }

    public class pb_Face
    {
        public int[] distinctIndices;
        public Color color = Color.white;
        public Material material;
    }

    public class pb_Object : MonoBehaviour
    {
        public pb_Face[] faces;
        public Vector3[] vertices;  // in the object's local space

        public void SetFaceMaterial(pb_Face[] faces, Material material)
        {
            foreach (pb_Face face in faces)
            {
                face.material = material;
            }
        }

        public void SetFaceColor(pb_Face face, Color color)
        {
            face.color = color;
        }

        public void ToMesh()
        {
        }

        public void Refresh(RefreshMask mask)
        {
        }

        public void RefreshColors()
        {
        }
    }

    public static class pb_ShapeGenerator
    {
        /// <summary>
        /// A width × height plane in the local XZ plane, centred on a new "Plane" object, of
        /// (widthCuts + 1) × (heightCuts + 1) quads sharing their grid-point vertices.
        /// The axis is ignored (always Up).
        /// </summary>
        public static pb_Object PlaneGenerator(float width, float height, int widthCuts, int heightCuts, Axis axis, bool smooth)
        {
            int nx = widthCuts + 1, nz = heightCuts + 1;
            Vector3[] vertices = new Vector3[(nx + 1) * (nz + 1)];
            for (int z = 0; z <= nz; z++)
            {
                for (int x = 0; x <= nx; x++)
                {
                    vertices[z * (nx + 1) + x] = new Vector3(width * ((float)x / nx - .5f), 0f, height * ((float)z / nz - .5f));
                }
            }

            pb_Face[] faces = new pb_Face[nx * nz];
            for (int z = 0; z < nz; z++)
            {
                for (int x = 0; x < nx; x++)
                {
                    int i = z * (nx + 1) + x;
                    faces[z * nx + x] = new pb_Face { distinctIndices = new int[] { i, i + 1, i + nx + 1, i + nx + 2 } };
                }
            }

            pb_Object pb = new GameObject("Plane").AddComponent<pb_Object>();
            pb.vertices = vertices;
            pb.faces = faces;
            return pb;
        }
    }
}

namespace ProBuilder2.MeshOperations
{
    public enum RefreshMask
    {
        All
    }
}

using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View.RenderHelpers
{
    /// <summary>
    /// Draws a set of line segments as one mesh (two vertices per line). Reset starts a new set
    /// and clears what was shown, AddLine appends, and Finish puts the set into the mesh.
    /// materialPropertyBlock carries per-object material values such as the color.
    /// </summary>
    [DisallowMultipleComponent]
    public class LineSetRenderer : MonoBehaviour
    {
        public Material material;

        public readonly MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();

        private readonly List<Vector3> points = new List<Vector3>();
        private Mesh mesh;

        /// <summary>The finished lines; empty until Finish is called after a Reset.</summary>
        public Mesh Mesh => mesh ?? (mesh = new Mesh());

        public void Reset(int lineCount)
        {
            points.Clear();
            points.Capacity = Mathf.Max(points.Capacity, lineCount * 2);
            Mesh.vertices = new Vector3[0];
        }

        public void AddLine(Vector3 from, Vector3 to)
        {
            points.Add(from);
            points.Add(to);
        }

        public void Finish()
        {
            Mesh.vertices = points.ToArray();
        }
    }
}

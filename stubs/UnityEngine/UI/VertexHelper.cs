// Stand-in for the Unity engine (UnityEngine.UI): VertexHelper, the vertex and triangle lists
// a Graphic fills and mesh effects modify. It holds real lists; no mesh is uploaded anywhere.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount
        {
            get { return vertices.Count; }
        }

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            vertices[i] = vertex;
        }

        private void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        /// <summary>Adds four vertices as a quad made of two triangles.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = vertices.Count;
            for (int i = 0; i < 4; i++)
            {
                vertices.Add(verts[i]);
            }

            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        /// <summary>Adds a stream of vertices in which every three make a triangle.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null)
            {
                return;
            }

            int start = vertices.Count;
            vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; i++)
            {
                indices.Add(start + i);
            }
        }

        /// <summary>Writes the triangles out as a stream, three vertices per triangle.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null)
            {
                return;
            }

            stream.Clear();
            foreach (int index in indices)
            {
                stream.Add(vertices[index]);
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Beldero.Utils;

namespace Beldero.Utils {

    /// <summary>
    /// Adjacency of vertices, edges and triangles built from an index list. Equal index values
    /// share one Vertex.
    /// </summary>
    public class GraphMesh {

        public Dictionary<int, Vertex> verts_map = new Dictionary<int, Vertex>();
        public HashSet<Edge> edges = new HashSet<Edge>();
        public List<Triangle> triangles = new List<Triangle>();

        /// <summary>
        /// mode 3 reads triangles, mode 2 reads index pairs, and any other value adds vertices
        /// only. The index count must be a multiple of the mode, or the last group reads past the
        /// end.
        /// </summary>
        public GraphMesh(int[] indices, int mode = 3) {
            if (mode == 3) {
                for (int i=0; i<indices.Length; i+=3)
                {
                    var t = new Triangle(
                        TryAddVertex(indices[i  ]),
                        TryAddVertex(indices[i+1]),
                        TryAddVertex(indices[i+2])
                    );
                    if (!edges.Contains(t.e0)) edges.Add(t.e0);
                    if (!edges.Contains(t.e1)) edges.Add(t.e1);
                    if (!edges.Contains(t.e2)) edges.Add(t.e2);
                    triangles.Add(t);
                }
            } else if (mode == 2) {
                for (int i=0; i<indices.Length; i+=2)
                {
                    var e = TryAddVertex(indices[i]).GetEdge(TryAddVertex(indices[i+1]));
                    if (!edges.Contains(e)) edges.Add(e);
                }
            } else {
                for (int i=0; i<indices.Length; i++) {
                    TryAddVertex(indices[i]);
                }
            }
        }

        public Dictionary<int, Vertex>.ValueCollection vertices {
            get {
                return verts_map.Values;
            }
        }

        private Vertex TryAddVertex(int i) {
            Vertex v;
            if (verts_map.TryGetValue(i, out v)) {
                return v;
            } else {
                v = new Vertex(i);
                verts_map.Add(i, v);
                return v;
            }
        }

        /// <summary>
        /// Keeps edges whose triangle count lies in [n_min, n_max]. For example, 1 and 1 give the
        /// edges used by exactly one triangle. The result is an edges-only mesh with new Vertex and
        /// Edge objects.
        /// </summary>
        public static GraphMesh CreateEdgesOfRank(int[] indices, int n_min, int n_max = -1) {
            GraphMesh full_mesh = new GraphMesh(indices, 3);
            List<int> arr = new List<int>();
            foreach (var e in full_mesh.EdgesOfRank(n_min, n_max)) {
                arr.Add(e.v0.id);
                arr.Add(e.v1.id);
            }
            return new GraphMesh(arr.ToArray(), 2);
        }

        /// <summary>
        /// n_max -1 means there is no upper bound.
        /// </summary>
        public IEnumerable<Edge> EdgesOfRank(int n_min, int n_max = -1) {
            foreach (var e in edges) {
                int count = e.triangles.Count;
                if (count >= n_min && (n_max==-1 || count <= n_max)) {
                    yield return e;
                }
            }
        }

        public class Vertex {
            public int id;
            public List<Edge> edges = new List<Edge>();

            public Vertex(int id) {
                this.id = id;
            }

            public override int GetHashCode() {
                return id;
            }

            public bool Equals(Vertex other) {
                return id.Equals(other.id);
            }

            public Edge GetEdge(Vertex other) {
                // optimizable
                for (int i=0; i<edges.Count; i++) {
                    var e = edges[i];
                    if (e.Other(this).Equals(other)) {
                        return e;
                    }
                }
                // The new Edge adds itself to both vertices, so a later lookup from either end
                // finds it.
                return new Edge(this, other);
            }

            /// <summary>
            /// Returns the first edge other than e, in insertion order, or null when e is the
            /// vertex's only edge.
            /// </summary>
            public Edge OtherEdge(Edge e) {
                for (int i=0; i<edges.Count; i++) {
                    var ee = edges[i];
                    if (!ee.Equals(e)) return ee;
                }
                return null;
            }
        }

        public class Edge {
            public Vertex v0, v1;
            public List<Triangle> triangles = new List<Triangle>();

            public Edge(Vertex v0, Vertex v1) {
                this.v0 = v0;
                this.v1 = v1;
                v0.edges.Add(this);
                v1.edges.Add(this);
            }

            public override int GetHashCode() {
                // XOR makes (a,b) and (b,a) hash alike, matching Equals, which ignores direction.
                return v0.GetHashCode() ^ v1.GetHashCode();
            }

            public bool Equals(Edge other) {
                return (v0.Equals(other.v0) && v1.Equals(other.v1))
                    || (v0.Equals(other.v1) && v1.Equals(other.v0));
            }

            /// <summary>
            /// Returns null when v is neither end of this edge.
            /// </summary>
            public Vertex Other(Vertex v) {
                if (v.Equals(v0)) return v1;
                else if (v.Equals(v1)) return v0;
                else return null;
            }
        }

        public class Triangle {
            public Vertex v0, v1, v2;
            public Edge e0, e1, e2;

            public Triangle(Vertex v0, Vertex v1, Vertex v2) {
                this.v0 = v0;
                this.v1 = v1;
                this.v2 = v2;
                // GetEdge returns the existing Edge for a side two triangles share, so its
                // triangles list counts both. EdgesOfRank relies on that count.
                e0 = v0.GetEdge(v1);
                e0.triangles.Add(this);
                e1 = v1.GetEdge(v2);
                e1.triangles.Add(this);
                e2 = v2.GetEdge(v0);
                e2.triangles.Add(this);
            }

            public override int GetHashCode() {
                return v0.GetHashCode() ^ v1.GetHashCode() ^ v2.GetHashCode();
            }

            /// <summary>
            /// Unlike the hash, vertex order matters here: a rotated triangle hashes alike but is
            /// not equal.
            /// </summary>
            public bool Equals(Triangle other) {
                return v0.Equals(other.v0) && v1.Equals(other.v1) && v2.Equals(other.v2);
            }
        }

    }

}

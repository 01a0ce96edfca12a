// Stand-in for the Rhino host (RhinoCommon): polygon meshes of triangles and quads, with the queries the plug-ins make on them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Geometry
{
    public struct MeshFace
    {
        public int A, B, C, D;
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public bool IsTriangle => C == D;
        public bool IsQuad => C != D;
        public int[] Corners => IsQuad ? new[] { A, B, C, D } : new[] { A, B, C };
        public override string ToString() => IsQuad ? $"Q({A},{B},{C},{D})" : $"T({A},{B},{C})";
    }

    public partial class MeshVertexList : List<Point3f>
    {
        internal Mesh Owner;
        public int Add(double x, double y, double z) { base.Add(new Point3f((float)x, (float)y, (float)z)); return Count - 1; }
        public int Add(Point3d p) => Add(p.X, p.Y, p.Z);
        public Point3d Point3dAt(int index) => this[index];

        /// <summary>Merges vertices at the same location into one; the faces follow. True when any vertex was merged.</summary>
        public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional)
        {
            // Both flags are ignored and vertices merge on position alone; in RhinoCommon, with
            // ignoreNormals false, vertices with different normals stay apart.
            int before = Count;
            Owner.Remap(Owner.TopologyIndices(out int count), count);
            return Count < before;
        }
    }

    public partial class MeshFaceList : List<MeshFace>
    {
        public int AddFace(int a, int b, int c) { Add(new MeshFace(a, b, c)); return Count - 1; }
        public int AddFace(int a, int b, int c, int d) { Add(new MeshFace(a, b, c, d)); return Count - 1; }
    }

    public partial class MeshFaceNormalList : List<Vector3f>
    {
        internal Mesh Owner;
        /// <summary>One unit normal per face, by the right-hand rule over its corners.</summary>
        public bool ComputeFaceNormals()
        {
            Clear();
            for (int i = 0; i < Owner.Faces.Count; i++)
            {
                Vector3d n = Owner.FaceNormal(i);
                Add(new Vector3f((float)n.X, (float)n.Y, (float)n.Z));
            }
            return true;
        }
    }

    public partial class MeshVertexColorList : List<Color>
    {
        internal Mesh Owner;
        public bool CreateMonotoneMesh(Color baseColor)
        {
            Clear();
            AddRange(Enumerable.Repeat(baseColor, Owner.Vertices.Count));
            return true;
        }
    }

    /// <summary>A point on a mesh face.</summary>
    public class MeshPoint
    {
        public int FaceIndex { get; internal set; }
        public Point3d Point { get; internal set; }
    }

    public partial class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices.Owner = this; FaceNormals.Owner = this; VertexColors.Owner = this;
        }
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
        public MeshFaceNormalList FaceNormals { get; } = new MeshFaceNormalList();
        public MeshVertexColorList VertexColors { get; } = new MeshVertexColorList();
        public override IEnumerable<Point3d> SamplePoints() => Vertices.Select(v => (Point3d)v);
        public override bool Transform(Transform xform)
        {
            // Face normals keep their old values here, while RhinoCommon's Mesh.Transform turns
            // the normals along with the vertices.
            for (int i = 0; i < Vertices.Count; i++)
            {
                Point3d p = xform * (Point3d)Vertices[i];
                Vertices[i] = new Point3f((float)p.X, (float)p.Y, (float)p.Z);
            }
            return true;
        }
        public override GeometryBase Duplicate()
        {
            var m = new Mesh();
            m.Append(this);
            return m;
        }

        /// <summary>
        /// A box of quads, xCount by yCount by zCount per side, every side with its own vertices; the sides come in the
        /// order bottom (-Z), top (+Z), front (-Y), right (+X), back (+Y), left (-X), all facing outwards.
        /// </summary>
        public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
        {
            var mesh = new Mesh();
            int[] count = { xCount, yCount, zCount };
            Interval[] range = { box.X, box.Y, box.Z };
            // Per side: the fixed axis, its end (0 min, 1 max), and the two axes it runs along, ordered for an outward normal.
            int[,] sides = { { 2, 0, 1, 0 }, { 2, 1, 0, 1 }, { 1, 0, 0, 2 }, { 0, 1, 1, 2 }, { 1, 1, 2, 0 }, { 0, 0, 2, 1 } };
            for (int s = 0; s < 6; s++)
            {
                int fix = sides[s, 0], u = sides[s, 2], v = sides[s, 3];
                int nu = Math.Max(count[u], 1), nv = Math.Max(count[v], 1), first = mesh.Vertices.Count;
                for (int j = 0; j <= nv; j++)
                    for (int i = 0; i <= nu; i++)
                    {
                        var c = new double[3];
                        c[fix] = sides[s, 1] == 0 ? range[fix].Min : range[fix].Max;
                        c[u] = range[u].ParameterAt((double)i / nu);
                        c[v] = range[v].ParameterAt((double)j / nv);
                        mesh.Vertices.Add(box.Plane.PointAt(c[0], c[1], c[2]));
                    }
                for (int j = 0; j < nv; j++)
                    for (int i = 0; i < nu; i++)
                    {
                        int a = first + j * (nu + 1) + i;
                        mesh.Faces.AddFace(a, a + 1, a + nu + 2, a + nu + 1);
                    }
            }
            return mesh;
        }

        /// <summary>Splits the mesh into the pieces whose faces share vertices, in the order of their first faces.</summary>
        public Mesh[] ExplodeAtUnweldedEdges()
        {
            var parent = Enumerable.Range(0, Vertices.Count).ToArray();
            int Root(int i) { while (parent[i] != i) i = parent[i] = parent[parent[i]]; return i; }
            foreach (var f in Faces)
                foreach (int c in f.Corners) parent[Root(c)] = Root(f.A);
            var pieces = new List<Mesh>();
            var pieceOf = new Dictionary<int, int>();
            var vertexMap = new Dictionary<int, int>();
            foreach (var f in Faces)
            {
                int root = Root(f.A);
                if (!pieceOf.TryGetValue(root, out int p)) { pieceOf[root] = p = pieces.Count; pieces.Add(new Mesh()); }
                Mesh piece = pieces[p];
                int Map(int v)
                {
                    if (!vertexMap.TryGetValue(v, out int n))
                    {
                        vertexMap[v] = n = piece.Vertices.Count;
                        piece.Vertices.Add(Vertices[v]);
                        if (VertexColors.Count == Vertices.Count) piece.VertexColors.Add(VertexColors[v]);
                    }
                    return n;
                }
                piece.Faces.Add(f.IsQuad ? new MeshFace(Map(f.A), Map(f.B), Map(f.C), Map(f.D)) : new MeshFace(Map(f.A), Map(f.B), Map(f.C)));
            }
            return pieces.ToArray();
        }

        /// <summary>Adds the other mesh's vertices and faces; colours stay only when both meshes have them.</summary>
        public void Append(Mesh other)
        {
            bool colored = VertexColors.Count == Vertices.Count && other.VertexColors.Count == other.Vertices.Count && other.Vertices.Count > 0;
            int offset = Vertices.Count;
            Vertices.AddRange(other.Vertices);
            foreach (var f in other.Faces)
                Faces.Add(new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset));
            if (colored) VertexColors.AddRange(other.VertexColors); else VertexColors.Clear();
            FaceNormals.Clear();
        }

        /// <summary>
        /// Faces meeting at a vertex share it when their normals differ by less than the angle, and get vertices of
        /// their own where they differ more, so creases are unwelded and smooth parts welded.
        /// </summary>
        public void Weld(double angleToleranceRadians)
        {
            int[] topo = TopologyIndices(out int topoCount);
            var normals = Enumerable.Range(0, Faces.Count).Select(FaceNormal).ToArray();
            var points = new List<Point3f>();
            var colors = new List<Color>();
            var faceCorners = Faces.Select(f => f.Corners).ToArray();
            var groups = new Dictionary<int, List<(int face, int slot)>>();
            for (int f = 0; f < Faces.Count; f++)
                for (int k = 0; k < faceCorners[f].Length; k++)
                {
                    int t = topo[faceCorners[f][k]];
                    if (!groups.TryGetValue(t, out var list)) groups[t] = list = new List<(int, int)>();
                    list.Add((f, k));
                }
            var newCorners = faceCorners.Select(c => new int[c.Length]).ToArray();
            foreach (var g in groups.Values)
            {
                var cluster = new int[g.Count];
                for (int i = 0; i < g.Count; i++)
                {
                    cluster[i] = i;
                    for (int j = 0; j < i; j++)
                        if (Angle(normals[g[i].face], normals[g[j].face]) < angleToleranceRadians) { cluster[i] = cluster[j]; break; }
                }
                var vertexOf = new Dictionary<int, int>();
                for (int i = 0; i < g.Count; i++)
                {
                    int old = faceCorners[g[i].face][g[i].slot];
                    if (!vertexOf.TryGetValue(cluster[i], out int v))
                    {
                        vertexOf[cluster[i]] = v = points.Count;
                        points.Add(Vertices[old]);
                        if (VertexColors.Count == Vertices.Count) colors.Add(VertexColors[old]);
                    }
                    newCorners[g[i].face][g[i].slot] = v;
                }
            }
            Vertices.Clear(); Vertices.AddRange(points);
            VertexColors.Clear(); VertexColors.AddRange(colors);
            for (int f = 0; f < Faces.Count; f++)
            {
                var c = newCorners[f];
                Faces[f] = c.Length == 4 ? new MeshFace(c[0], c[1], c[2], c[3]) : new MeshFace(c[0], c[1], c[2]);
            }
        }

        /// <summary>Closed when every edge, with vertices at the same location taken as one, borders two faces or more.</summary>
        public bool IsClosed
        {
            get
            {
                if (Faces.Count == 0) return false;
                int[] topo = TopologyIndices(out _);
                var edges = new Dictionary<(int, int), int>();
                foreach (var f in Faces)
                {
                    int[] c = f.Corners;
                    for (int k = 0; k < c.Length; k++)
                    {
                        int a = topo[c[k]], b = topo[c[(k + 1) % c.Length]];
                        var key = a < b ? (a, b) : (b, a);
                        edges[key] = edges.TryGetValue(key, out int n) ? n + 1 : 1;
                    }
                }
                return edges.Values.All(n => n >= 2);
            }
        }

        /// <summary>
        /// Whether the point is inside the closed mesh: points within the tolerance of the surface count as inside unless
        /// strictlyIn is set; otherwise a ray from the point crosses the surface an odd number of times.
        /// </summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (tolerance <= 0) tolerance = 1.490116119384766e-8;
            if (Closest(point, out _, out _) <= tolerance) return !strictlyIn;
            var dir = new Vector3d(0.5773502691896258, 0.5773502691896258, 0.5773502691896258) + new Vector3d(0.0131, -0.0077, 0.0023);
            int crossings = 0;
            foreach (var tri in Triangles())
            {
                Point3d a = Vertices[tri.Item2], b = Vertices[tri.Item3], c = Vertices[tri.Item4];
                Vector3d e1 = b - a, e2 = c - a, p = Vector3d.CrossProduct(dir, e2);
                double det = e1 * p;
                if (Math.Abs(det) < 1e-300) continue;
                Vector3d s = point - a;
                double u = (s * p) / det;
                if (u < 0 || u > 1) continue;
                Vector3d q = Vector3d.CrossProduct(s, e1);
                double v = (dir * q) / det;
                if (v < 0 || u + v > 1) continue;
                if ((e2 * q) / det > 0) crossings++;
            }
            return crossings % 2 == 1;
        }

        /// <summary>The closest point on the mesh, or null when it is farther than maximumDistance (0 or less: no limit).</summary>
        public MeshPoint ClosestMeshPoint(Point3d testPoint, double maximumDistance)
        {
            if (Faces.Count == 0) return null;
            double d = Closest(testPoint, out Point3d point, out int face);
            if (maximumDistance > 0 && d > maximumDistance) return null;
            return new MeshPoint { FaceIndex = face, Point = point };
        }

        /// <summary>The unit normal of the face the point lies on.</summary>
        public Vector3d NormalAt(MeshPoint meshPoint) => FaceNormal(meshPoint.FaceIndex);

        public override string ToString() => $"Mesh ({Vertices.Count} vertices, {Faces.Count} faces)";

        internal Vector3d FaceNormal(int index)
        {
            MeshFace f = Faces[index];
            Point3d a = Vertices[f.A], b = Vertices[f.B], c = Vertices[f.C], d = Vertices[f.D];
            Vector3d n = f.IsQuad ? Vector3d.CrossProduct(c - a, d - b) : Vector3d.CrossProduct(b - a, c - a);
            n.Unitize();
            return n;
        }

        /// <summary>For every vertex, the index of the first vertex at the same location, renumbered from 0.</summary>
        internal int[] TopologyIndices(out int count)
        {
            var first = new Dictionary<(float, float, float), int>();
            var topo = new int[Vertices.Count];
            for (int i = 0; i < Vertices.Count; i++)
            {
                var key = (Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                if (!first.TryGetValue(key, out int t)) first[key] = t = first.Count;
                topo[i] = t;
            }
            count = first.Count;
            return topo;
        }

        internal void Remap(int[] newIndex, int count)
        {
            var points = new Point3f[count];
            var colors = VertexColors.Count == Vertices.Count ? new Color[count] : null;
            for (int i = 0; i < Vertices.Count; i++)
            {
                points[newIndex[i]] = Vertices[i];
                if (colors != null) colors[newIndex[i]] = VertexColors[i];
            }
            Vertices.Clear(); Vertices.AddRange(points);
            VertexColors.Clear(); if (colors != null) VertexColors.AddRange(colors);
            for (int f = 0; f < Faces.Count; f++)
            {
                MeshFace o = Faces[f];
                Faces[f] = new MeshFace(newIndex[o.A], newIndex[o.B], newIndex[o.C], newIndex[o.D]);
            }
        }

        static double Angle(Vector3d a, Vector3d b) => Math.Acos(Math.Max(-1, Math.Min(1, a * b)));

        /// <summary>The faces as triangles (face index, three corners); quads split along A-C.</summary>
        IEnumerable<Tuple<int, int, int, int>> Triangles()
        {
            for (int i = 0; i < Faces.Count; i++)
            {
                MeshFace f = Faces[i];
                yield return Tuple.Create(i, f.A, f.B, f.C);
                if (f.IsQuad) yield return Tuple.Create(i, f.A, f.C, f.D);
            }
        }

        double Closest(Point3d p, out Point3d closest, out int face)
        {
            double best = double.MaxValue;
            closest = Point3d.Unset; face = -1;
            foreach (var tri in Triangles())
            {
                Point3d q = ClosestOnTriangle(p, Vertices[tri.Item2], Vertices[tri.Item3], Vertices[tri.Item4]);
                double d = p.DistanceTo(q);
                if (d < best) { best = d; closest = q; face = tri.Item1; }
            }
            return best;
        }

        static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            Vector3d ab = b - a, ac = c - a, ap = p - a;
            double d1 = ab * ap, d2 = ac * ap;
            if (d1 <= 0 && d2 <= 0) return a;
            Vector3d bp = p - b;
            double d3 = ab * bp, d4 = ac * bp;
            if (d3 >= 0 && d4 <= d3) return b;
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            Vector3d cp = p - c;
            double d5 = ab * cp, d6 = ac * cp;
            if (d6 >= 0 && d5 <= d6) return c;
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            double denom = 1 / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }
}

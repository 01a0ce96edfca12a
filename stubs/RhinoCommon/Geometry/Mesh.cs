// Stand-in for the Rhino host (RhinoCommon): polygon meshes of triangles and quads.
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
        public override string ToString() => IsQuad ? $"Q({A},{B},{C},{D})" : $"T({A},{B},{C})";
    }

    public partial class MeshVertexList : List<Point3f>
    {
        public int Add(double x, double y, double z) { Add(new Point3f((float)x, (float)y, (float)z)); return Count - 1; }
        public int Add(Point3d p) => Add(p.X, p.Y, p.Z);
        public Point3d Point3dAt(int index) => this[index];
    }

    public partial class MeshFaceList : List<MeshFace>
    {
        public int AddFace(int a, int b, int c) { Add(new MeshFace(a, b, c)); return Count - 1; }
        public int AddFace(int a, int b, int c, int d) { Add(new MeshFace(a, b, c, d)); return Count - 1; }
    }

    public partial class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
        public override IEnumerable<Point3d> SamplePoints() => Vertices.Select(v => (Point3d)v);
        public override bool Transform(Transform xform)
        {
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
            m.Vertices.AddRange(Vertices);
            m.Faces.AddRange(Faces);
            return m;
        }
        public override string ToString() => $"Mesh ({Vertices.Count} vertices, {Faces.Count} faces)";
    }
}

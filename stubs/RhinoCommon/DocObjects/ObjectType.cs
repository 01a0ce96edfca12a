// Stand-in for the Rhino host (RhinoCommon): the Rhino.DocObjects namespace, which 002's and 003's components import without using a type of it.
namespace Rhino.DocObjects
{
    /// <summary>The kinds of document objects.</summary>
    public enum ObjectType { None = 0, Point = 1, Curve = 4, Surface = 8, Brep = 16, Mesh = 32 }
}

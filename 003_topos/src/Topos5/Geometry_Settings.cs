using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
namespace Topos5
{
    /// <summary>
    /// Bundle the geometry elements used to define a design area
    /// </summary>
    public struct Geometry_Settings
    {
        /// <summary>
        /// Every field can be null, because this struct has a default constructor that leaves them
        /// unset.
        /// </summary>
        public List<Rhino.Geometry.NurbsSurface> s;
        public List<Brep> b;
        public NurbsSurface r;
        public Curve c;

        /// <summary>
        /// Define the settings to design an area given a set of surfaces, breps and curves
        /// </summary>
        /// <param name="S">Surfaces to evaluate</param>
        /// <param name="B">Breps to Evaluate</param>
        /// <param name="rec">Recipient</param>
        /// <param name="C">General Curve acting as outline</param>
        public Geometry_Settings(List<NurbsSurface> S, List<Brep> B, NurbsSurface rec, Curve C)
        {
            // The lists are kept by reference, not copied, so later changes to S or B show up
            // through s and b.
            this.s = S;
            this.b = B;
            this.r = rec;
            this.c = C;
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

/// <summary>
/// Builds a density height surface from a grid of points plus four side walls lofted between its
/// edges and a copy one unit lower.
/// </summary>
public class Topos_Geometry {
    private List<Brep> Bp = new List<Brep>();
    private List<Point3d> points = new List<Point3d>();
    private List<Point3d> p_list = new List<Point3d>();
    private double nx, ny, ndopt;
    private List<double> rho;
    private int el;
    private NurbsSurface s;
    private int niy, nix;

    public void Init(double nelx, double nely, int Ndopt, List<double> Rho, List<Point3d> Points) {
        // Grid counts are kept both as doubles and as ints; ndopt scales them into the control
        // point counts used for the surface.
        nx = nelx; nix = Convert.ToInt32(nx); ny = nely; niy = Convert.ToInt32(ny); ndopt = Ndopt;
        rho = new List<double>();
        rho.AddRange(Rho);
        points.AddRange(Points);
    }

    private void move_points() {
        // Each point keeps its X and Y and takes its density as height, so Rho needs at least as
        // many entries as Points.
        for (int ii = 0; ii < el; ii++) {
            p_list.Add(new Point3d(points[ii].X, points[ii].Y, rho[ii]));
        }
    }

    public void build_geometry() {
        // preparing points
        el = points.Count; move_points();

        // creating NurbSurfaces
        double d1, dd1; int di, di1;
        // The U count is built from the int nix and the V count from the double ny; their product
        // must equal the number of points or surface creation fails.
        d1 = nix * ndopt; dd1 = ny * ndopt;
        di = Convert.ToInt32(d1); di1 = Convert.ToInt32(dd1);
        // Degree 2 in both directions needs at least three points along each side.
        s = NurbsSurface.CreateFromPoints(p_list, di, di1, 2, 2);

        // flattening Surface points to Brep
        Brep temp_br = Brep.CreateFromSurface(s);

        // creating curves from Brep edges
        Curve[] c1 = temp_br.DuplicateEdgeCurves();


        // moving Surface downwards ...
        s.Translate(0, 0, -1);


        // flattening Surface points to Brep
        Brep temp_br1 = Brep.CreateFromSurface(s);

        // creating curves from Brep edges
        Curve[] c2 = temp_br1.DuplicateEdgeCurves();

        // reverting Surface z values back
        s.Translate(0, 0, 1);

        NurbsCurve[] cur_list = new NurbsCurve[2];
        Brep[] x1;

        // Assumes the single-face Brep gives exactly four edge curves, in the same order for the
        // top and the shifted copy.
        for (int ii = 0; ii < 4; ii++) {

            // looping that stores all edge curves
            cur_list[0] = c2[ii].ToNurbsCurve();
            // The lower edge goes first, so each loft runs from the bottom up to the surface.
            cur_list[1] = c1[ii].ToNurbsCurve();

            // loop that creates lofts from curves in cur_list[]
            x1 = Brep.CreateFromLoft(cur_list, Point3d.Unset, Point3d.Unset, LoftType.Tight, closed: false);
            // A failed loft returns null, which AddRange would reject.
            Bp.AddRange(x1);
        }
    }
    /// <summary>
    /// Appends to the caller's lists instead of replacing their contents.
    /// </summary>
    public void get_geometry(List<NurbsSurface> S, List<Brep> b) {
        S.Add(s);
        for (int ii = 0; ii < Bp.Count; ii++) {
            b.Add(Bp[ii]);
        }
    }

}

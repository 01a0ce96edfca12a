using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Grasshopper.Kernel;
using GrasshopperHost;
using Rhino.Geometry;
using Topos5;
using Xunit;

/// <summary>Part 003: the 2D topology optimiser, its jobs through the components as the host joins them, and the rules they rest on.</summary>
public class ToposTests
{
    // A 24 x 8 cantilever: clamped along its left edge, loaded downwards at the middle of its right end.
    const string Cantilever = @"
D = Design Space
D.G = rect(0,0,24,8)
F = Force Line
F.Line = line(24,3,0,24,5,0)
F.Dir = vec(0,-1,0)
S = Support Line
S.Line = line(0,0,0,0,8,0)
S.1 = false
Set = Settings
Set.v = 0.4
Set.v2 = 0.2
T = toggle true
";

    /// <summary>
    /// Wires the optimiser named by the caller to the components declared in Cantilever.
    /// </summary>
    static string Optimiser(string name) => $"O = {name}\nO.Domain <- D\nO.Force <- F\nO.Supports <- S\nO.Settings <- Set\nO.Run <- T\n";

    static List<object> Out(Definition d, string id, int index) =>
        d.Get<GH_Component>(id).Params.Output[index].VolatileData.AllData(true).Select(g => g.ScriptVariable()).ToList();

    static List<double> Densities(Definition d, int index) => Out(d, "O", index).Cast<double>().ToList();

    /// <summary>The status text reports the iterations and a positive compliance.</summary>
    static void AssertStatus(Definition d)
    {
        // The pattern is tied to the exact status text, including the two spaces before
        // "compliance".
        var m = Regex.Match((string)Out(d, "O", 0).Single(), @"^no\. of iterations: (\d+),  compliance: ([^,]+),");
        Assert.True(m.Success);
        Assert.InRange(int.Parse(m.Groups[1].Value), 2, 1000);
        Assert.True(double.Parse(m.Groups[2].Value) > 0);
    }

    static void AssertVolume(List<double> rho, double min, double volume)
    {
        // A 24 x 8 outline gives 192 unit cells. The lower bound is 0.001 for 2D Optimization and
        // 0 for the TenCom kernels.
        Assert.Equal(24 * 8, rho.Count);
        Assert.All(rho, r => Assert.InRange(r, min, 1));
        Assert.InRange(rho.Average(), volume - 1e-3, volume + 1e-3);
    }

    /// <summary>
    /// The contours are closed, and enclose the sample point of every cell whose 5 x 5 neighbourhood is well above the filter
    /// and no point of one well below it (the density surface blends neighbouring cells).
    /// </summary>
    static void AssertContours(List<Curve> contours, Definition d, List<double> rho, double filter)
    {
        Assert.NotEmpty(contours);
        Assert.All(contours, c => Assert.True(c.IsClosed));
        var fe = ((DesignSpace)Out(d, "D", 0).Single()).fe;
        for (int i = 0; i < 24; i++)
            for (int j = 0; j < 8; j++)
            {
                // The neighbourhood is clipped at the grid edges. For i = 0 it spans columns 0 to
                // 2, which is 3 instead of 5.
                var near = Enumerable.Range(Math.Max(i - 2, 0), Math.Min(i + 3, 24) - Math.Max(i - 2, 0))
                    .SelectMany(k => Enumerable.Range(Math.Max(j - 2, 0), Math.Min(j + 3, 8) - Math.Max(j - 2, 0)).Select(l => rho[k * 8 + l])).ToList();
                // Cells are indexed i * 8 + j, column by column. Counting the enclosing contours
                // by parity treats a hole inside an outline as outside.
                bool inside = contours.Count(c => c.Contains(fe[i * 8 + j]) == PointContainment.Inside) % 2 == 1;
                // The 0.2 margin skips cells near the filter value, where the blended surface
                // could fall either way.
                if (near.Min() > filter + 0.2) Assert.True(inside);
                if (near.Max() < filter - 0.2) Assert.False(inside);
            }
    }

    [Fact]
    public void DesignSpaceDiscretisesTheOutlineIntoUnitCells()
    {
        var ds = (DesignSpace)Out(TestHost.Run("D = Design Space\nD.G = rect(2,1,26,9)"), "D", 0).Single();
        // rect(2,1,26,9) gives 25 x 9 nodes. nodes[9] starts the second column, so nodes run along
        // Y first.
        Assert.Equal(25 * 9, ds.nodes.Count);
        Assert.Equal(new Point3d(2, 1, 0), ds.nodes[0]);
        Assert.Equal(new Point3d(3, 1, 0), ds.nodes[9]);
        Assert.Equal(new Point3d(26, 9, 0), ds.nodes.Last());
        Assert.Equal(24 * 8, ds.fe.Count);
        Assert.All(ds.passive, p => Assert.Equal(0, p));
    }

    [Fact]
    public void DesignSpaceOfOnePartAcrossKeepsItsCellsOnTheOutline()
    {
        var ds = (DesignSpace)Out(TestHost.Run("D = Design Space\nD.G = rect(0,0,10,1)"), "D", 0).Single();
        // An outline one unit high still gives its 10 cells, all at Y = 0, and none of them
        // passive.
        Assert.Equal(10, ds.fe.Count);
        Assert.All(ds.fe, p => Assert.Equal(0, p.Y));
        Assert.All(ds.passive, p => Assert.Equal(0, p));
    }

    [Fact]
    public void DesignSpaceCanBeDiscretisedAgain()
    {
        var outline = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 2, 0), new Point3d(0, 2, 0), new Point3d(0, 0, 0) });
        var ns = new NonRecDesignSpace();
        ns.Init(outline, new List<Curve>(), new List<Curve>());
        var spaces = new List<DesignSpace>();
        var shown = new List<Point3d>();
        for (int i = 0; i < 2; i++)
        {
            ns.designS();
            ns.GetDesignSpace(spaces, shown);
        }
        // 4 x 2 gives 5 x 3 = 15 nodes and 8 cells. Discretising a second time gives the same
        // counts and does not add to them.
        Assert.All(spaces, s => Assert.Equal((15, 8, 8), (s.nodes.Count, s.fe.Count, s.passive.Length)));
        // The shown points accumulate across calls: 2 x 15.
        Assert.Equal(2 * 15, shown.Count);
    }

    [Fact]
    public void ForceLineGivesALoadAtEveryUnitAlongTheLine()
    {
        var f = Out(TestHost.Run("F = Force Line\nF.Line = line(24,3,0,24,5,0)\nF.Dir = vec(0,-1,0)"), "F", 0).Cast<Vector4>();
        // The line from y = 3 to y = 5 gives one load per unit: 3, 4 and 5. z and w match the
        // direction (0, -1).
        Assert.Equal(new[] { 3.0, 4, 5 }, f.Select(v => v.y));
        Assert.All(f, v => Assert.Equal((24.0, 0.0, -1.0), (v.x, v.z, v.w)));
    }

    [Fact]
    public void SupportLineGivesARecordPerFixedDof()
    {
        var s = Out(TestHost.Run("S = Support Line\nS.Line = line(0,0,0,0,8,0)\nS.1 = false"), "S", 0).Cast<Vector4>().ToList();
        // 9 nodes from y = 0 to y = 8, two records each (z = 0, then z = 1), give 18 records.
        Assert.Equal(18, s.Count);
        Assert.Equal(new[] { 0.0, 1 }, s.Take(2).Select(v => v.z));
        Assert.Equal((0.0, 8.0), (s[17].x, s[17].y));
    }

    [Fact]
    public void ForceAndSupportLinesTakeShortAndClosedCurves()
    {
        // A curve shorter than half a unit gives its two ends; a closed one its start once.
        var d = TestHost.Run("F = Force Line\nF.Line = line(24,4,0,24,4.3,0) rect(2,2,4,4)\nF.Dir = vec(0,-1,0)\n"
            + "S = Support Line\nS.Line = line(0,4,0,0,4.3,0) rect(2,2,4,4)\nS.1 = false");
        var f = Out(d, "F", 0).Cast<Vector4>().ToList();
        var s = Out(d, "S", 0).Cast<Vector4>().ToList();
        // A 0.3-long line gives its two ends. The closed 2 x 2 rectangle, of perimeter 8, gives 8
        // points, its start only once. Supports double this, with two records per point.
        Assert.Equal(new[] { 4.0, 4.3 }, f.Take(2).Select(v => v.y));
        Assert.Equal(2 + 8, f.Count);
        Assert.Equal(2 * (2 + 8), s.Count);
    }

    [Fact]
    public void SupportPointFixesYByDefault()
    {
        var s = Out(TestHost.Run("P = Support Point\nP.Point = pt(0,0,0) pt(24,0,0)"), "P", 0).Cast<Vector4>().ToList();
        // z = 1 at each point: only the Y dof is fixed.
        Assert.Equal(new[] { (0.0, 1.0), (24.0, 1.0) }, s.Select(v => (v.x, v.z)));
    }

    [Fact]
    public void TwoDOptimizationMeetsTheVolumeFraction()
    {
        var d = TestHost.Run(Cantilever + Optimiser("2D Optimization"));
        AssertStatus(d);
        AssertVolume(Densities(d, 1), 0.001, 0.4);
        var g = (Geometry_Settings)Out(d, "O", 2).Single();
        Assert.Equal((1, 4), (g.s.Count, g.b.Count));
    }

    [Fact]
    public void TenCom1MatMeetsTheVolumeFraction()
    {
        var d = TestHost.Run(Cantilever + Optimiser("TenCom.1Mat"));
        AssertStatus(d);
        AssertVolume(Densities(d, 1), 0, 0.4);
    }

    [Fact]
    public void TenCom2MatMeetsBothVolumeFractions()
    {
        var d = TestHost.Run(Cantilever + Optimiser("TenCom.2Mat"));
        AssertStatus(d);
        AssertVolume(Densities(d, 1), 0, 0.4);
        AssertVolume(Densities(d, 2), 0, 0.2);
        var g = (Geometry_Settings)Out(d, "O", 3).Single();
        Assert.Equal((3, 12), (g.s.Count, g.b.Count));
    }

    [Fact]
    public void TenCom2MatReadsThePhase2DensitiesOfASubdividedGrid()
    {
        // A 4 x 2 grid, each element split in 2 x 2 design cells, the last one a passive void.
        int ndes = 4 * 2 * 2 * 2;
        // 4 x 2 elements, each split into 2 x 2 cells, give 32 design cells.
        var passive = new int[ndes];
        passive[ndes - 1] = 2;
        var kernel = new OrthoTopOptKernel2mat();
        kernel.Init(4, 2, 0.4, 0.2, 1.5, 3, 20, 2, new[] { new Vector4(4, 1, 0, -1) }, new[] { new Vector4(0, 0, 0, 0), new Vector4(0, 0, 1, 0) }, passive);
        var rho1 = new List<double>();
        var rho2 = new List<double>();
        kernel.GetDesign(rho1, rho2, new List<double>(), new List<string>());
        // Every active cell starts at its phase's volume fraction. The void cell is 0 in both
        // phases.
        Assert.Equal(Enumerable.Repeat(0.4, ndes - 1).Append(0), rho1);
        Assert.Equal(Enumerable.Repeat(0.2, ndes - 1).Append(0), rho2);
    }

    [Fact]
    public void Contours1MaterialOutlineTheDenseCells()
    {
        var d = TestHost.Run(Cantilever + Optimiser("2D Optimization") + "C = Contours 1Material\nC.G <- O.Geometry\nC.F = 0.5");
        AssertContours(Out(d, "C", 0).Cast<Curve>().ToList(), d, Densities(d, 1), 0.5);
    }

    [Fact]
    public void Contours2MaterialsOutlineEachMaterial()
    {
        var d = TestHost.Run(Cantilever + Optimiser("TenCom.2Mat") + "C = Contours 2Materials\nC.G <- O.Geometry\nC.F = 0.5");
        AssertContours(Out(d, "C", 0).Cast<Curve>().ToList(), d, Densities(d, 1), 0.5);
        AssertContours(Out(d, "C", 1).Cast<Curve>().ToList(), d, Densities(d, 2), 0.5);
    }

    [Fact]
    public void SparseLdlSolvesTheAccumulatedSystem()
    {
        // A chain of springs, both triangles of each added; the support penalty comes after Assemble, as in the kernels.
        int n = 6;
        var K = new MatrixCCS(n, n);
        var ldl = new SparseLDL(n);
        // The second pass doubles every stiffness over the same pattern. It reuses the symbolic
        // analysis from the first pass and only factorises again.
        for (int scale = 1; scale <= 2; scale++)
        {
            K.SetZero();
            for (int e = 0; e < n - 1; e++)
                for (int a = 0; a < 2; a++)
                    for (int b = 0; b < 2; b++) K.AddValue(e + a, e + b, scale * (a == b ? 1 : -1) * (e + 1));
            K.Assemble();
            // The penalty goes onto a diagonal entry that is already in the assembled pattern.
            K.AddValue(0, 0, 1e8);
            if (scale == 1) ldl.Symbolic(K);
            ldl.Factorize(K);
            // y is prefilled with 9s, so the check passes only if MatVecProd overwrites y.
            double[] b0 = { 0, 1, -2, 0, 3, 1 }, x = (double[])b0.Clone(), y = Enumerable.Repeat(9.0, n).ToArray();
            ldl.Solve(x);
            K.MatVecProd(x, y);
            for (int i = 0; i < n; i++) Assert.Equal(b0[i], y[i], 6);
            // The free end moves by the sum over springs of the load beyond each spring over its stiffness.
            Assert.Equal((2.0 / 2 + 4.0 / 3 + 4.0 / 4 + 1.0 / 5) / scale, x[n - 1] - x[1], 6);
        }
    }

    [Fact]
    public void LoadsAndSupportsSnapToTheNearestNodeWhereverTheOutlineLies()
    {
        // The same cantilever moved by (1.1, 0.3), its load and supports put up to 0.3 off the nodes.
        string moved = Cantilever.Replace("rect(0,0,24,8)", "rect(1.1,0.3,25.1,8.3)")
            .Replace("line(24,3,0,24,5,0)", "line(25.3,3.6,0,25.3,5.6,0)").Replace("line(0,0,0,0,8,0)", "line(1.3,0.3,0,1.3,8.3,0)");
        var a = TestHost.Run(Cantilever + Optimiser("2D Optimization"));
        var b = TestHost.Run(moved + Optimiser("2D Optimization"));
        Assert.Equal(Densities(a, 1), Densities(b, 1), new Comparison(1e-9));
    }

    [Fact]
    public void VoidAndSolidCellsAreHeldAndTheRestMeetsTheVolume()
    {
        // An L-shaped outline with a void hole and a solid strip along the clamped edge.
        var d = TestHost.Run(Cantilever.Replace("rect(0,0,24,8)", "polyline(0,0,0, 24,0,0, 24,4,0, 12,4,0, 12,8,0, 0,8,0, 0,0,0)")
            .Replace("line(24,3,0,24,5,0)", "line(24,2,0,24,4,0)") + "D.Voids = rect(4,2,8,6)\nD.Solids = rect(0,0,2,8)\n" + Optimiser("2D Optimization"));
        int[] passive = ((DesignSpace)Out(d, "D", 0).Single()).passive;
        // Cell (20,6) lies outside the L and (5,4) in the hole: both are void (2). Cell (0,3) lies
        // in the solid strip (1). Cell (20,1) is active (0).
        Assert.Equal(new[] { 2, 2, 1, 0 }, new[] { passive[20 * 8 + 6], passive[5 * 8 + 4], passive[0 * 8 + 3], passive[20 * 8 + 1] });
        var rho = Densities(d, 1);
        Assert.All(Enumerable.Range(0, rho.Count).Where(i => passive[i] > 0), i => Assert.Equal(passive[i] == 1 ? 1 : 0.001, rho[i]));
        // The constraint the kernel reports is the volume error of the active cells alone.
        double g = double.Parse(Regex.Match((string)Out(d, "O", 0).Single(), @"constraint: ([^,]+),").Groups[1].Value);
        // The reported constraint matches the active-cell mean over 0.4, minus 1, to 5 digits.
        Assert.Equal(g, Enumerable.Range(0, rho.Count).Where(i => passive[i] == 0).Average(i => rho[i]) / 0.4 - 1, 5);
    }

    class Comparison : IEqualityComparer<double>
    {
        readonly double m_tolerance;
        public Comparison(double tolerance) { m_tolerance = tolerance; }
        public bool Equals(double x, double y) => Math.Abs(x - y) <= m_tolerance;
        /// <summary>
        /// A constant hash keeps values within the tolerance in one bucket. Equality within a
        /// tolerance is not transitive, so this comparer only suits pairwise comparison.
        /// </summary>
        public int GetHashCode(double obj) => 0;
    }
}

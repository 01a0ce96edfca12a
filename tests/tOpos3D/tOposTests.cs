using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using GrasshopperHost;
using Rhino.Geometry;
using tOposCore.Model;
using tOposCore.Utilities;
using Xunit;

/// <summary>Parts 002 and 004: the voxel model chain, each job through the components as the host joins them.</summary>
public class tOposTests
{
    // A 20 x 4 x 4 cantilever of size-1 voxels (E = 1e6 MPa, density 0.5), clamped at x = 0, with 1 kN down at the top of its tip.
    const string Beam = @"
R = Resolution
R.S = 1.0
BD = Boundary Domain
BD.DM = box(0,0,0,20,4,4)
BD.E = 1000000.0
PL = Point Load
PL.LP = pt(20,2,4)
PL.LV = vec(0,0,-1)
BC = Boundary Conditions
BC.S = box(-0.5,-1,-1,0.5,5,5)
BC.PL <- PL
M = Model
M.BD <- BD
M.Res <- R
M.BC <- BC
";

    // A 12 x 2 x 4 cantilever at density 0.3, loaded at the bottom of its tip, and an Optimus with a volume fraction of 0.3.
    const string Optimiser = @"
R = Resolution
R.S = 1.0
BD = Boundary Domain
BD.DM = box(0,0,0,12,2,4)
BD.D = 0.3
BD.E = 1000000.0
PL = Point Load
PL.LP = pt(12,1,0)
PL.LV = vec(0,0,-1)
BC = Boundary Conditions
BC.S = box(-0.5,-1,-1,0.5,3,5)
BC.PL <- PL
M = Model
M.BD <- BD
M.Res <- R
M.BC <- BC
OP = Optimius Parameters
OP.V = 0.3
OP.I = iv(0,8)
OP.P = iv(3,3)
OP.C = 0.0000001
RS = toggle false
RUN = toggle true
O = Optimus
O.M <- M
O.OP <- OP
O.Rs <- RS
O.R <- RUN
";

    static List<object> Out(Definition d, string id, int index) =>
        d.Get<GH_Component>(id).Params.Output[index].VolatileData.AllData(true).Select(g => g.ScriptVariable()).ToList();

    static List<T> Out<T>(Definition d, string id, int index) => Out(d, id, index).Cast<T>().ToList();

    static ModelCPU Model(Definition d, string id) => (ModelCPU)Out(d, id, 0).Single();

    /// <summary>
    /// The node is looked up by exact point equality.
    /// </summary>
    static Vector3d Deflection(Definition d, string nodeData, Point3d at) =>
        Out<Vector3d>(d, nodeData, 2)[Out<Point3d>(d, nodeData, 0).IndexOf(at)];

    static double SignedVolume(Mesh m) => m.Faces.Sum(f => new Vector3d(m.Vertices[f.A]) * Vector3d.CrossProduct(new Vector3d(m.Vertices[f.B]), new Vector3d(m.Vertices[f.C]))) / 6;

    [Fact]
    public void ResolutionBySizeAndByCountOnXGiveTheSameGrid()
    {
        var d = TestHost.Run(Beam + "R2 = Resolution\nmenu R2 Resolution X\nR2.ResX = 20\nM2 = Model\nM2.BD <- BD\nM2.Res <- R2\nM2.BC <- BC\nE = Element Data\nE.M <- M\nE2 = Element Data\nE2.M <- M2");
        Assert.Equal("Resolution X", d.Get<GH_Component>("R2").Message);
        // 20 x 4 x 4 = 320 elements.
        Assert.Equal(320, Out(d, "E", 0).Count);
        Assert.Equal(Out(d, "E", 0), Out(d, "E2", 0));
        Assert.Equal(new object[] { 1.0 }, Out(d, "E2", 4));
    }

    [Fact]
    public void BoundaryPropertiesFixDensitiesAndCutVoids()
    {
        var d = TestHost.Run(Optimiser.Replace("M.BC <- BC", "M.BC <- BC\nBP = Boundary Properties\nBP.MF = box(10,0,0,12,2,4)\nBP.DP = 1.0\nBP.MV = box(4,0,1,6,2,3)\nM.BP <- BP")
            .Replace("iv(0,8)", "iv(0,1)") + "E = Element Data\nE.M <- O");
        var at = Out<Point3d>(d, "E", 0);
        var rho = Out<double>(d, "E", 1);
        // 12 x 2 x 4 = 96 elements, less the 2 x 2 x 2 void.
        Assert.Equal(96 - 8, at.Count);
        Assert.DoesNotContain(at, p => p.X > 4 && p.X < 6 && p.Z > 1 && p.Z < 3);
        // Elements in the fixed region keep density 1.0.
        Assert.All(at.Select((p, i) => (p, i)).Where(e => e.p.X > 10), e => Assert.Equal(1.0, rho[e.i]));
    }

    [Theory]
    [InlineData("BC.PL <- PL", 1, -1000)]
    [InlineData("LL = Linear Load\nLL.LL = line(20,0,4,20,4,4)\nLL.LV = vec(0,0,-1)\nBC.LL <- LL", 5, -5000)]
    [InlineData("SL = Surface Load\nSL.LS = quad(15,0,4, 15,4,4, 20,4,4, 20,0,4)\nSL.LV = 2.0\nBC.SL <- SL", 30, -60000)]
    [InlineData("VL = Volume Load\nVL.LM = box(10,0,0,20,4,4)\nVL.LV = vec(0,0,-10)\nBC.VL <- VL", 275, -10000 * 160 - 10000 * 16 / 2)]
    public void LoadsReachTheNodes(string load, int nodes, double total)
    {
        var d = TestHost.Run(Beam.Replace("BC.PL <- PL", load) + "BCD = Boundary Condition Data\nBCD.M <- M");
        var v = Out<Vector3d>(d, "BCD", 0);
        Assert.Equal(nodes, v.Count);
        Assert.Equal(nodes, Out(d, "BCD", 1).Count);
        Assert.Equal(total, v.Sum(x => x.Z), 6);
        Assert.All(v, x => Assert.Equal(0.0, x.X * x.X + x.Y * x.Y));
    }

    [Fact]
    public void VolumeLoadWarnsOfAnOpenMesh()
    {
        var d = TestHost.Run("VL = Volume Load\nVL.LM = box(0,0,0,1,1,1) quad(0,0,0, 1,0,0, 1,1,0, 0,1,0)\nVL.LV = vec(0,0,-1)");
        Assert.Equal(new[] { "Mesh 1 is not added as load, because is open. Only closed meshes can be used." },
            d.Get<GH_Component>("VL").RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        // The closed box is still kept when the open quad is skipped.
        Assert.Equal(1, ((tOposCore.Model.Parameters.VolumeLoad)Out(d, "VL", 0).Single()).Count);
        d = TestHost.Run("VL = Volume Load\nVL.LM = quad(0,0,0, 1,0,0, 1,1,0, 0,1,0)\nVL.LV = vec(0,0,-1)");
        Assert.Equal(new[] { "Mesh 0 is not added as load, because is open. Only closed meshes can be used." },
            d.Get<GH_Component>("VL").RuntimeMessages(GH_RuntimeMessageLevel.Warning));
    }

    [Fact]
    public void ModelVoxelisesTheDomainAndSpreadsItsDensity()
    {
        var m = Model(TestHost.Run(Beam), "M");
        Assert.Equal(ModelStatus.Refined, m.Status);
        // 21 x 5 x 5 = 525 nodes. The x = 0 plane holds the 25 supported ones.
        Assert.Equal((320, 21 * 5 * 5), (m.Elements.Count, m.Nodes.Count));
        Assert.All(m.Elements.Density, r => Assert.Equal(0.5, r));
        Assert.Equal(25, m.Nodes.IsSupported.Count(s => s));
        Assert.Equal(-1000.0, m.Nodes.Load.Sum());
    }

    [Fact]
    public void AnalyserSolversAgreeAndTheTipFollowsYoung()
    {
        var d = TestHost.Run(Beam.Replace("M = Model", "BD2 = Boundary Domain\nBD2.DM = box(0,0,0,20,4,4)\nBD2.E = 2000000.0\nM = Model") + @"
AP = Analyser Parameters
AP.T = 0.0000000001
" + string.Concat(new[] { ("A", "BD", ""), ("B", "BD", "PreAssemble Solver"), ("C", "BD", "MatrixFree Solver"), ("D", "BD2", "") }.Select(a =>
            $"M{a.Item1} = Model\nM{a.Item1}.BD <- {a.Item2}\nM{a.Item1}.Res <- R\nM{a.Item1}.BC <- BC\n{a.Item1} = Analyser\n{a.Item1}.M <- M{a.Item1}\n{a.Item1}.AP <- AP\n" +
            (a.Item3 == "" ? "" : $"menu {a.Item1} {a.Item3}\n") + $"N{a.Item1} = Node Data\nN{a.Item1}.M <- {a.Item1}\n")));
        var tip = new Point3d(20, 2, 4);
        double z = Deflection(d, "NA", tip).Z;
        // Euler-Bernoulli: P L^3 / (3 E I) with E = 0.5 * 1e12 Pa and I = 4 * 4^3 / 12.
        Assert.InRange(z, -2 * 2.5e-7, -0.5 * 2.5e-7);
        Assert.Equal(1, Deflection(d, "NB", tip).Z / z, 9);
        Assert.Equal("MatrixFree", d.Get<GH_Component>("C").Message);
        Assert.Equal(1, Deflection(d, "NC", tip).Z / z, 6);
        // Doubling Young halves the deflection.
        Assert.Equal(0.5, Deflection(d, "ND", tip).Z / z, 6);
    }

    [Fact]
    public void AnalyserSkipsAnInputThatIsNoModel()
    {
        var d = TestHost.Run(Beam + "A = Analyser\nA.M <- M\nA.M <- R");
        // The second input is not a model, so it is skipped and one output remains.
        Assert.Single(Out(d, "A", 0));
    }

    [Fact]
    public void OptimiserParametersKeepEachVolumeFraction()
    {
        var d = TestHost.Run("OP = Optimius Parameters\nOP.V = 0.2 0.3");
        Assert.Equal(new[] { 0.2, 0.3 }, Out<tOposCore.Optimus.OptiParameters>(d, "OP", 0).Select(p => p.VolumeFraction));
    }

    [Fact]
    public void OptiParameterMaintenanceKeepsTheRadiusInput()
    {
        var op = TestHost.Run("OP = Optimius Parameters").Get<GH_Component>("OP");
        ((IGH_VariableParameterComponent)op).VariableParameterMaintenance();
        Assert.Equal(new[] { "I", "V", "P", "C", "Sr" }, op.Params.Input.Select(p => p.NickName));
    }

    [Fact]
    public void OptimusOnAnOptimisedModelBuildsItsEngine()
    {
        var d = TestHost.Run(Optimiser + "RUN2 = toggle false\nO2 = Optimus\nO2.M <- O\nO2.Rs <- RS\nO2.R <- RUN2");
        Assert.Empty(d.Get<GH_Component>("O2").RuntimeMessages(GH_RuntimeMessageLevel.Error));
        Assert.Same(Model(d, "O"), Model(d, "O2"));
    }

    [Fact]
    public void OptimusLowersTheComplianceAndMeetsTheVolume()
    {
        var d = TestHost.Run(Optimiser + "menu OP Density Filters > Linear\nE = Element Data\nE.M <- O\nmenu E Physical Densities");
        var c = Out<double>(d, "O", 1);
        // iv(0,8) gives 8 compliance values.
        Assert.Equal(8, c.Count);
        Assert.True(c.Last() < 0.6 * c.First());
        Assert.Equal(0.3, Out<double>(d, "E", 1).Average(), 3);
        Assert.NotEqual(Model(d, "O").Elements.Density, Model(d, "O").Elements.PhysicalDensity);
        // The run toggle is set back to false once the run ends.
        Assert.False(d.Get<Grasshopper.Kernel.Special.GH_BooleanToggle>("RUN").Value);
        Assert.StartsWith("Iteration: 8", d.Get<GH_Component>("O").Message);
    }

    [Fact]
    public void LiveModeStepsOnceASolutionAndResetStartsOver()
    {
        var d = TestHost.Run(Optimiser.Replace("RUN = toggle true", "RUN = toggle false") + "menu O Live Preview\nsolve\nRUN = toggle true\nsolve");
        Assert.Equal(8, Out(d, "O", 1).Count);
        Assert.Equal(8, ((Performance)Out(d, "O", 2).Single()).SubPerf.Count);
        // Reset clears the compliance history and returns the densities to 0.3.
        d = TestHost.Run(Optimiser + "solve\nRS = toggle true\nsolve");
        Assert.Empty(Out(d, "O", 1));
        Assert.All(Model(d, "O").Elements.Density, r => Assert.Equal(0.3, r, 12));
    }

    [Fact]
    public void SmoothAveragesTheDensities()
    {
        var before = Model(TestHost.Run(Optimiser), "O").Elements.Density;
        var after = Model(TestHost.Run(Optimiser + "solve\nmenu O Smooth\nsolve"), "O").Elements.Density;
        Assert.True(after.Max() < before.Max() - 0.1 && after.Min() > before.Min() + 0.01);
    }

    [Fact]
    public void SubdivideRefinesTheKeptElements()
    {
        var d = TestHost.Run(Optimiser + "O.St = 0.25\nsolve\nmenu O Subdivide\nRUN = toggle true\nsolve");
        var m = Model(d, "O");
        // After one subdivision the model is at level 1 and every parent has 8 children.
        Assert.Equal((1, 0), (m.ModelLevel, m.Elements.Count % 8));
        Assert.Equal(0.5, m.Grid.ElementGrid.SizeDouble);
        Assert.Equal(0.3, m.Elements.PhysicalDensity.Average(), 3);
        var c = Out<double>(d, "O", 1);
        Assert.True(c.Last() < c.First());

        d = TestHost.Run(Beam + "V = Voxel Mesh\nV.M <- M\nV.Iso = 0.5\nsolve\nmenu V Subdivide\nsolve");
        Assert.Equal(8 * 320, Model(d, "M").Elements.Count);
        // At size 0.5 the beam is 40 x 8 x 8, and its outer quads number 2 (40·8·2 + 8·8).
        Assert.Equal(2 * (40 * 8 * 2 + 8 * 8), ((Mesh)Out(d, "V", 0).Single()).Faces.Count);
    }

    [Fact]
    public void SubdivideBeforeASolveDoesNothing()
    {
        var d = TestHost.Run("I = Iso Mesh\nmenu I Subdivide\nV = Voxel Mesh\nmenu V Subdivide\nO = Optimus\nmenu O Subdivide");
        Assert.Empty(Out(d, "V", 0));
    }

    [Fact]
    public void ElementAndNodeDataReadTheSolvedModel()
    {
        var d = TestHost.Run(Beam + "A = Analyser\nA.M <- M\nE = Element Data\nE.M <- A\nN = Node Data\nN.M <- A");
        Assert.Equal(new Point3d(0.5, 0.5, 0.5), Out<Point3d>(d, "E", 0)[0]);
        Assert.All(Out<double>(d, "E", 1), r => Assert.Equal(0.5, r));
        var compliance = Out<double>(d, "E", 2);
        Assert.Equal(-2, Out<double>(d, "E", 3).Sum() / compliance.Sum(), 6);
        // Compliance summed over elements equals F·u at the tip, to 2 digits.
        Assert.Equal(1, compliance.Sum() / (-1000 * Deflection(d, "N", new Point3d(20, 2, 4)).Z), 2);
        Assert.Equal(525, Out(d, "N", 1).Count);
        // The clamped node at x = 0 does not move.
        Assert.Equal(Vector3d.Zero, Deflection(d, "N", new Point3d(0, 2, 2)));
    }

    [Fact]
    public void DensityModeMenuSolvesElementDataAgain()
    {
        var d = TestHost.Run(Optimiser + "menu OP Density Filters > Linear\nE = Element Data\nE.M <- O\nsolve\nmenu E Physical Densities");
        Assert.Equal(Model(d, "O").Elements.PhysicalDensity, Out<double>(d, "E", 1));
    }

    [Fact]
    public void BoundaryConditionDataShowsLoadsAndSupports()
    {
        var d = TestHost.Run(Beam + "BCD = Boundary Condition Data\nBCD.M <- M");
        Assert.Equal(new object[] { new Vector3d(0, 0, -1000) }, Out(d, "BCD", 0));
        Assert.Equal(new object[] { new Point3d(20, 2, 4) }, Out(d, "BCD", 1));
        Assert.All(Out<Point3d>(d, "BCD", 2), p => Assert.Equal(0.0, p.X));
        Assert.Equal(25, Out(d, "BCD", 2).Count);
    }

    [Fact]
    public void VoxelMeshShowsTheOuterFacesOrEveryBox()
    {
        var d = TestHost.Run(Beam + "V = Voxel Mesh\nV.M <- M\nV.Iso = 0.5\nL = Voxel Mesh\nL.M <- M\nL.Iso = 0.4\nmenu L Show As List");
        var one = (Mesh)Out(d, "V", 0).Single();
        // The outer quads of a 20 x 4 x 4 box: 2 (80 + 80 + 16).
        Assert.Equal(2 * (20 * 4 + 20 * 4 + 4 * 4), one.Faces.Count);
        Assert.True(one.IsClosed);
        Assert.Equal(320, Out(d, "L", 0).Count);
        Assert.All(Out<Mesh>(d, "L", 0), b => Assert.True(b.IsClosed && b.Faces.Count == 6));
    }

    [Fact]
    public void IsoMeshIsAClosedSurfaceAroundTheMaterial()
    {
        var d = TestHost.Run(Optimiser + "I = Iso Mesh\nI.M <- O\nI.V = 0.5\nJ = Iso Mesh\nJ.M <- O\nJ.V = 0.5\nJ.D = 100000.0");
        var iso = (Mesh)Out(d, "I", 0).Single();
        Assert.True(iso.IsClosed);
        Assert.True(SignedVolume(iso) > 0);
        var box = iso.GetBoundingBox(false);
        Assert.InRange(box.Min.X, 0, 12);
        Assert.InRange(box.Max.Z, 0, 5);
        var bent = (Mesh)Out(d, "J", 0).Single();
        // The deflected mesh moves vertices only, so it keeps the same faces.
        Assert.Equal(iso.Faces.Count, bent.Faces.Count);
        Assert.True(bent.GetBoundingBox(false).Min.Z < box.Min.Z);
    }

    [Fact]
    public void PerformanceListsEventsMemoryAndSolverStatistics()
    {
        var d = TestHost.Run(Beam + "A = Analyser\nA.M <- M\nP = Performance\nP.P <- A.P");
        Assert.Contains(Out<string>(d, "P", 1), e => e.StartsWith("Solved in Iter:"));
        Assert.Equal(Out(d, "P", 1).Count, Out(d, "P", 2).Count);
        Assert.Contains(Out<string>(d, "P", 3), l => l.EndsWith("megabytes - PreAssemble Solver"));
        Assert.Contains(Out<string>(d, "P", 4), l => l.Contains("MV product"));
    }
}

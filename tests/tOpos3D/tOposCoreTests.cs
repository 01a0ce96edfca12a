using System;
using System.Collections.Generic;
using System.Linq;
using GrasshopperHost;
using Rhino.Geometry;
using tOposCore;
using tOposCore.Model;
using tOposCore.Model.Parameters;
using tOposCore.Model.VoxelGrid;
using tOposCore.Optimus;
using tOposCore.Solver;
using tOposCore.Utilities;
using Xunit;

/// <summary>Part 004: the rules the voxel model chain rests on.</summary>
public class tOposCoreTests
{
    static Mesh Box(double x0, double y0, double z0, double x1, double y1, double z1) => Literals.BoxMesh(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1));

    /// <summary>A 6 x 3 x 3 block of size-1 voxels (E = 1 MPa), clamped at x = 0 (unless free) and loaded at the bottom of its tip.</summary>
    static ModelCPU Block(double density = 0.5, bool free = false)
    {
        var load = new PointLoad();
        load.AddLoad(new Point3d(6, 1, 0), new Vector3d(0, 0, -1000));
        var model = (ModelCPU)ModelBase.Create(ModelPlatform.CPU, new BoundaryDomain(new List<Mesh> { Box(0, 0, 0, 6, 3, 3) }, new List<double> { density }, 1, 0.3),
            new BoundaryPropertiesBase(), new Resolution(1.0));
        // free puts the support box far from the block, so no node is clamped.
        model.ApplyBoundaryConditions(new BoundaryConditions(new List<Mesh> { free ? Box(-9, -9, -9, -8, -8, -8) : Box(-0.5, -1, -1, 0.5, 4, 4) }, null, null, null, load));
        model.DistributeDensities(true);
        return model;
    }

    [Fact]
    public void GridVoxelisesTheDomainAndMapsItsIds()
    {
        var domain = new BoundaryDomain(new List<Mesh> { Box(0, 0, 0, 4, 2, 2), Box(0, 0, 2, 2, 2, 4) }, new List<double> { 0.2, 0.8 }, 1, 0.3);
        var voids = new BoundaryPropertiesBase();
        voids.AddVoidBoundary(Box(1, 0, 0, 2, 1, 1));
        var grid = new ModelGrid(domain, voids, new Resolution(1.0));
        ElementsGrid e = grid.ElementGrid;
        NodesGrid n = grid.NodeGrid;

        // 4 x 2 x 2 + 2 x 2 x 2 voxels, less one void. The per-mesh counts, 16 and 8, do not
        // subtract the void.
        Assert.Equal(16 + 8 - 1, e.ActiveCount);
        Assert.Equal((16, 8), (domain.GetNodeIdForMesh(0).Count, domain.GetNodeIdForMesh(1).Count));
        for (int id = 0; id < e.TotalCount; id++)
        {
            Point3d c = e.GetLocation(id, VoxelId.Global);
            // A voxel is active exactly when its centre lies inside some domain mesh and outside
            // the void.
            bool inside = domain.BoundaryMesh.Any(m => m.IsPointInside(c, 0, false)) && !voids.VoidMesh[0].IsPointInside(c, 0, false);
            Vector3i v = e.GetCoordinates(id, VoxelId.Global);
            // The 27 offsets cover the voxel and its 26 neighbours. A boundary voxel is an
            // inactive one that touches an active voxel.
            bool touches = Enumerable.Range(0, 27).Select(k => v + new Vector3i(k % 3 - 1, k / 3 % 3 - 1, k / 9 - 1)).Any(w => e.IsInsideExtendedGrid(w) && e.IsActive(e.GetGlobalId(w)));
            Assert.Equal(inside, e.IsActive(id));
            Assert.Equal(!inside && touches, e.IsBoundary(id));
            // Local ids round-trip only for active and boundary voxels.
            if (inside || touches) Assert.Equal(id, e.GetGlobalId(e.GetLocalId(id)));
        }
        Assert.Equal(e.ActiveCount + e.BoundaryCount, e.GetLocation(VoxelSubType.All).Count());

        for (int i = 0; i < e.ActiveCount; i++)
        {
            Point3d[] corners = e.GetNodesLocation(i);
            for (int p = 0; p < 8; p++)
                Assert.Equal(e.GetLocation(i, VoxelId.Local) + new Vector3d((p & 1) - 0.5, (p >> 1 & 1) - 0.5, (p >> 2) - 0.5), corners[p]);
        }
        for (int id = 0; id < n.TotalCount; id++)
        {
            Vector3i v = n.GetCoordinates(id, VoxelId.Global);
            // A node is active exactly when one of the 8 voxels sharing it is active.
            Assert.Equal(Enumerable.Range(0, 8).Select(p => v - new Vector3i(p & 1, p >> 1 & 1, p >> 2)).Any(w => e.IsInsideExtendedGrid(w) && e.IsActive(e.GetGlobalId(w))), n.IsActive(id));
        }
    }

    [Fact]
    public void ElementStiffnessIsTheIntegratedHexOfTheVoxelSize()
    {
        // Two-point Gauss rules (±1/√3, weight 1) integrate the hex exactly. c has no Young
        // factor, so Ke is checked per unit Young.
        double h = 2, nu = 0.3, g = 1 / Math.Sqrt(3), c = 1 / ((1 + nu) * (1 - 2 * nu));
        var model = (ModelCPU)ModelBase.Create(ModelPlatform.CPU, new BoundaryDomain(new List<Mesh> { Box(0, 0, 0, 4, 4, 4) }, new List<double> { 1 }, 1, nu),
            new BoundaryPropertiesBase(), new Resolution(h));
        var ke = new double[24, 24];
        foreach (var q in from x in new[] { -g, g } from y in new[] { -g, g } from z in new[] { -g, g } select new[] { x, y, z })
        {
            // Strains (xx, yy, zz, xy, yz, zx) of the 24 corner displacements at the Gauss point q of the cube [-1, 1]^3.
            var b = new double[6, 24];
            for (int p = 0; p < 8; p++)
            {
                var s = new[] { (p & 1) * 2 - 1.0, (p >> 1 & 1) * 2 - 1.0, (p >> 2) * 2 - 1.0 };
                // This is the shape function derivative in natural coordinates, times 2/h to map
                // it onto a voxel of size h.
                var d = Enumerable.Range(0, 3).Select(a => s[a] / 8 * (1 + s[(a + 1) % 3] * q[(a + 1) % 3]) * (1 + s[(a + 2) % 3] * q[(a + 2) % 3]) * 2 / h).ToArray();
                b[0, 3 * p] = b[3, 3 * p + 1] = b[5, 3 * p + 2] = d[0];
                b[1, 3 * p + 1] = b[3, 3 * p] = b[4, 3 * p + 2] = d[1];
                b[2, 3 * p + 2] = b[4, 3 * p + 1] = b[5, 3 * p] = d[2];
            }
            for (int i = 0; i < 24; i++)
                for (int j = 0; j < 24; j++)
                    for (int k = 0; k < 6; k++)
                        ke[i, j] += c * h * h * h / 8 * b[k, i] * (k < 3 ? Enumerable.Range(0, 3).Sum(l => (k == l ? 1 - nu : nu) * b[l, j]) : (1 - 2 * nu) / 2 * b[k, j]);
        }
        for (int i = 0; i < 24; i++)
            for (int j = 0; j < 24; j++)
                Assert.Equal(ke[i, j], model.ElementStiffnessMatrix.Ke[24 * i + j], 12);
    }

    [Fact]
    public void ConjugateGradientAgreesWithThePreAssembledMatrix()
    {
        var deflection = new Dictionary<SolverType, double[]>();
        foreach (var type in new[] { SolverType.MatrixFree, SolverType.PreAssembly })
        {
            var model = Block();
            var solver = SolverBase.Create(model);
            // The 1e-20 tolerance with up to 5000 iterations drives both solvers close enough to
            // agree to 9 digits.
            solver.Setup(type, new SolverParameters(5000, 1e-20));
            solver.Solve();
            deflection[type] = model.Nodes.Deflection;

            var k = new SparseMatrix<double>(model.Nodes.SparsePattern);
            CoreCPU.Sparse.DcsrAssembler(model, k, 1.0);
            var ku = new double[model.Nodes.Dofs];
            // The matrix is assembled at unit scale and multiplied with Young, so K u must
            // reproduce the load.
            CoreCPU.Sparse.Dcsrmv(model.Mat.Young, k, model.Nodes.Deflection, 0, ku);
            for (int i = 0; i < ku.Length; i++) Assert.Equal(model.Nodes.Load[i], ku[i], 6);
        }
        for (int i = 0; i < deflection[SolverType.PreAssembly].Length; i++)
            Assert.Equal(deflection[SolverType.PreAssembly][i], deflection[SolverType.MatrixFree][i], 9);
    }

    [Fact]
    public void OptimalityCriteriaMeetTheVolumeFraction()
    {
        var model = Block();
        var optimus = OptimusBase.Create(model);
        var parameters = new OptiParameters { VolumeFraction = 0.4, DensityFilterType = FilteringType.Linear };
        optimus.Setup(SolverType.PreAssembly, new SolverParameters(), parameters);
        Assert.True(optimus.OptimiseWithPreview());
        // 0.4 of the 54 elements is 21.6.
        Assert.Equal(0.4 * 54, model.Elements.PhysicalDensity.Sum(), 1);
        Assert.NotEqual(model.Elements.Density, model.Elements.PhysicalDensity);
        Assert.All(model.Elements.Density, r => Assert.InRange(r, 0.3, 0.7));

        // A range start above 0: unfiltered up to it, filtered from it on.
        model = Block();
        optimus = OptimusBase.Create(model);
        parameters.IterationRange = new Interval(1, 3);
        optimus.Setup(SolverType.PreAssembly, new SolverParameters(), parameters);
        optimus.Optimise();
        Assert.Equal(0.4 * 54, model.Elements.PhysicalDensity.Sum(), 1);
        Assert.NotEqual(model.Elements.Density, model.Elements.PhysicalDensity);
    }

    [Theory]
    [InlineData(FilteringType.Linear)]
    [InlineData(FilteringType.Gaussian)]
    public void FiltersAverageOverTheRadius(FilteringType type)
    {
        var model = Block();
        Func<double, double> weight = d => type == FilteringType.Linear ? 1.5 - d : Math.Exp(-0.5 * Math.Pow(d / 0.5, 2));
        SparseMatrix<double> h = model.Elements.Geometry.RelationMatrix(1.5);
        // A radius of 1.5 on a unit grid reaches the element, its 6 face neighbours and its 12
        // edge neighbours, which is 19. Corners at √3 are out.
        Assert.Equal(19, h.RowPtr.Zip(h.RowPtr.Skip(1), (a, b) => b - a).Max());
        var field = new double[model.Elements.Count];
        // With a unit impulse at element 7, each filtered value is the normalised weight of
        // element 7 in that row.
        field[7] = 1;
        CoreCPU.Filter.WeightedSelf(type, model, field, 1.5);
        for (int i = 0; i < field.Length; i++)
        {
            var row = Enumerable.Range(h.RowPtr[i], h.RowPtr[i + 1] - h.RowPtr[i]).ToList();
            double expected = row.Where(p => h.ColInd[p] == 7).Sum(p => weight(h.Val[p])) / row.Sum(p => weight(h.Val[p]));
            Assert.Equal(expected, field[i], 12);
        }
    }

    [Fact]
    public void SubdivisionSplitsTheKeptElementsIntoEight()
    {
        var model = Block();
        for (int i = 0; i < model.Elements.Count; i++) model.Elements.Density[i] = model.Grid.ElementGrid.GetLocation(i, VoxelId.Local).X < 2 ? 0.9 : 0.1;
        var parents = Enumerable.Range(0, model.Elements.Count).Select(i => model.Grid.ElementGrid.GetLocation(i, VoxelId.Local)).Where(p => p.X < 2).ToList();
        model.Subdivide(0.5);
        ElementsGrid e = model.Grid.ElementGrid;
        Assert.Equal((8 * parents.Count, 0.5, ModelStatus.Refined), (e.ActiveCount, e.SizeDouble, model.Status));
        // Each child centre lies (±0.25, ±0.25, ±0.25) from its parent's centre, a distance of
        // √3/4.
        Assert.All(Enumerable.Range(0, e.ActiveCount), i => Assert.Contains(parents, p => Math.Abs(p.DistanceTo(e.GetLocation(i, VoxelId.Local)) - Math.Sqrt(3) / 4) < 1e-9));
        Assert.All(model.Elements.Density, r => Assert.Equal(0.9, r));
        model.ResetVariables(true, true);
        Assert.All(model.Elements.Density, r => Assert.Equal(0.5, r));
    }

    [Fact]
    public void ElementDeflectionIsTheMeanOfItsNodes()
    {
        var model = Block();
        var solver = SolverBase.Create(model);
        solver.Setup(SolverType.PreAssembly, new SolverParameters(5000, 1e-12));
        solver.Solve();
        model.Elements.ComputeElementDeflection();
        // A second call must not accumulate onto the first.
        model.Elements.ComputeElementDeflection();
        List<Vector3d> deflection = model.Deflection(ModelSubtype.Element);
        Assert.Equal(model.Elements.Count, deflection.Count);
        for (int i = 0; i < deflection.Count; i++)
        {
            Vector3d mean = model.NodesDeflectionPerElement(i).Aggregate(Vector3d.Zero, (a, b) => a + b) / 8;
            Assert.True((deflection[i] - mean).Length <= 1e-6 * mean.Length, $"element {i}");
        }
    }

    [Fact]
    public void RelationsUseTheSupportsTheyAreGiven()
    {
        var model = Block();
        int supported = Array.IndexOf(model.Nodes.IsSupported, true);
        // The supported node starts with no adjacent elements. Recomputing with no supports
        // restores some.
        Assert.All(Enumerable.Range(0, 8), p => Assert.Equal(-1, model.Nodes.Geometry.GetAdjacentElementId(supported, p)));
        model.Nodes.RelationsToNodesWithSupport(new bool[model.Nodes.Count]);
        Assert.Contains(Enumerable.Range(0, 8), p => model.Nodes.Geometry.GetAdjacentElementId(supported, p) != -1);
    }

    [Fact]
    public void MeshAddedToTheDomainGetsItsElements()
    {
        var domain = new BoundaryDomain(new List<Mesh> { Box(0, 0, 0, 2, 2, 2) }, new List<double> { 0.5 }, 1, 0.3);
        domain.AddDomain(Box(2, 0, 0, 4, 2, 2), 0.7);
        var grid = new ModelGrid(domain, new BoundaryPropertiesBase(), new Resolution(1.0));
        Assert.Equal((16, 8, 8), (grid.ElementGrid.ActiveCount, domain.GetNodeIdForMesh(0).Count, domain.GetNodeIdForMesh(1).Count));
    }

    [Fact]
    public void YoungSetOnAMaterialIsKeptAndRebuildsItsMatrices()
    {
        var material = new Material(0.3, 1);
        material.Young = material.Young;
        Assert.Equal(1e6, material.Young);
        material.Young = 2e6;
        // (1 - ν)E / ((1 + ν)(1 - 2ν)) = 2e6 · 0.7 / (1.3 · 0.4).
        Assert.Equal(2e6 * 0.7 / (1.3 * 0.4), material.ConstitutiveMatrixElements[0], 6);
        Assert.Equal(1 / 2e6, material.InvertedConstitutiveMatrixElements[0], 15);
    }

    [Fact]
    public void GridCountsCellsAlikeOnEveryAxisAndSubBoxesKeepItsIndices()
    {
        var domain = new BoundaryDomain(new List<Mesh> { Box(0, 0, 0, 6, 3, 3) }, new List<double> { 0.5 }, 1, 0.3);
        foreach (var resolution in new[] { new Resolution(1.0), new Resolution(6) })
            Assert.Equal(new Vector3i(6, 3, 3), new ModelGrid(domain, new BoundaryPropertiesBase(), resolution).ElementGrid.Resolution);

        ElementsGrid e = new ModelGrid(domain, new BoundaryPropertiesBase(), new Resolution(1.0)).ElementGrid;
        GridBoundingBox sub = e.GetNewBoundary(Box(2.2, 0.2, 0.2, 4.8, 2.8, 2.8));
        Assert.Equal((new Vector3i(1, 0, 0), new Vector3i(4, 2, 2)), (sub.Min, sub.Max));
        Assert.Equal(e.GetClosestCoordinates(new Point3d(3.5, 1.5, 1.5)), sub.GetClosestCoordinates(new Point3d(3.5, 1.5, 1.5)));
        // Asking the sub-box for the same mesh returns the same bounds.
        GridBoundingBox again = sub.GetNewBoundary(Box(2.2, 0.2, 0.2, 4.8, 2.8, 2.8));
        Assert.Equal((sub.Min, sub.Max), (again.Min, again.Max));
    }

    [Fact]
    public void BoxInvertedOnAnyAxisIsInvalidUntilMadeValid()
    {
        var box = new OcT2.BBox(new Point3d(0, 5, 0), new Point3d(1, 2, 1));
        Assert.False(box.CheckValid());
        box.MakeValid();
        Assert.Equal((new Point3d(0, 2, 0), new Point3d(1, 5, 1)), (box.Min, box.Max));
    }

    [Fact]
    public void TitleSetLaterKeepsEventsAndTimesAligned()
    {
        var perf = new Performance();
        perf.StartMeasuring();
        System.Threading.Thread.Sleep(1);
        perf.AddEvent("step");
        perf.StopAll();
        // Setting the title after StopAll must keep event names and times the same length.
        perf.SetTitle("title");
        Assert.Equal(perf.EventNames.Count, perf.Times.Count);
        List<string> lines = perf.PrintAll();
        Assert.Equal("title", lines[0]);
        Assert.EndsWith(" s - step", lines[1]);
        Assert.Equal(lines[2], perf.PrintTotalTime);
        Assert.EndsWith(" s - Total Time Elapsed", lines[2]);
    }

    [Fact]
    public void IsoMeshIsClosedAndFacesOutwards()
    {
        var model = Block(0, true);
        // The solid part is 3 x 3 x 3, at X > 3.
        for (int i = 0; i < model.Elements.Count; i++) model.Elements.PhysicalDensity[i] = model.Grid.ElementGrid.GetLocation(i, VoxelId.Local).X > 3 ? 1 : 0;
        Mesh iso = MarchingCubes.IsoMesh(model, 0.5, 0);
        Assert.True(iso.IsClosed);
        int edges = iso.Faces.Count * 3 / 2;
        // A closed genus-0 triangle mesh has V - E + F = 2, and each edge is shared by two faces,
        // so E = 3F/2.
        Assert.Equal(2, iso.Vertices.Count - edges + iso.Faces.Count);
        // By the divergence theorem, the signed volume is positive only if the faces point
        // outwards.
        double volume = iso.Faces.Sum(f => new Vector3d(iso.Vertices[f.A]) * Vector3d.CrossProduct(new Vector3d(iso.Vertices[f.B]), new Vector3d(iso.Vertices[f.C]))) / 6;
        // The bounds run from the 3³ solid to that solid grown by half a voxel on its open sides.
        Assert.InRange(volume, 3 * 3 * 3, 3.5 * 4 * 4);
    }
}

using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Grasshopper.Kernel;
using GrasshopperHost;
using tOposCore.Model;
using Xunit;

/// <summary>
/// The GPU path on a machine without an NVIDIA card: CoreGPU finds no compatible device (the WMI stand-in
/// answers no NVIDIA adapter), shows its one pop-up that explains the switch to the CPU, and the
/// components take their own no-device branches.
/// </summary>
public class GpuNoDeviceTests
{
    // The pop-ups that CoreGPU opens, closed and logged as the start program does with --exit.
    static readonly StringWriter dialogs = new StringWriter();
    [ThreadStatic] static bool closing;

    static Definition Run(string text)
    {
        if (!closing) { DialogCloser.Start(null, dialogs); closing = true; }
        return TestHost.Run(text);
    }

    static int PopUps => Regex.Matches(dialogs.ToString(), @"\[dialog\] TOTAL ERROR!").Count;

    static object Output(Definition definition, string id, int index) =>
        definition.Get<GH_Component>(id).Params.Output[index].VolatileData.AllData(true).First().ScriptVariable();

    [Fact]
    public void CudaCtxWarnsThatNoCudaDeviceIsInstalled()
    {
        // Auto Mode has no card to choose, so its menu item does nothing.
        var definition = Run("C = CudaCtx\nmenu C Auto Mode\nsolve");

        Assert.Equal(new[] { "No CUDA Device installed" }, definition.Get<GH_Component>("C").RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        Assert.Equal(1, PopUps);
    }

    [Fact]
    public void GpuModelFallsBackToTheCpuForAnalyserAndOptimus()
    {
        var definition = Run(@"
D = Boundary Domain
D.DM = box(0,0,0,6,2,2)
R = Resolution
R.S = 1.0
L = Point Load
L.LP = pt(6,1,0)
L.LV = vec(0,0,-1)
S = Boundary Conditions
S.S = box(-0.5,-1,-1,0.5,3,3)
S.PL <- L.PL
M = Model
M.BD <- D.BD
M.Res <- R.Res
M.BC <- S.BC
menu M GPU
A = Analyser
A.M <- M.M
O = Optimus
O.M <- M.M
O.Rs = false
RUN = toggle true
O.R <- RUN
solve");

        var model = definition.Get<GH_Component>("M");
        Assert.Equal("CPU", model.Message);
        Assert.Single(model.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        Assert.Equal(1, PopUps);
        var analysed = Assert.IsType<ModelCPU>(Output(definition, "A", 0));
        Assert.True(analysed.Compliance().Sum() > 0);
        Assert.IsType<ModelCPU>(Output(definition, "O", 0));
        Assert.NotEmpty(definition.Get<GH_Component>("O").Params.Output[1].VolatileData.AllData(true));
    }
}

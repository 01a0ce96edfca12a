using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using tOposCore;
using Xunit;

/// <summary>
/// The PTX kernels embedded in tOposCore: each resource that CoreGPU loads holds the entry points it names,
/// with the parameters that CoreGPU's launches pass (p pointer or SizeT, i int or uint, f float, d double),
/// and the constant symbols CoreGPU sets.
/// </summary>
public class GpuKernelTests
{
    /// <summary>
    /// Asserting the stream is not null makes a missing resource fail here with a clear message
    /// instead of a NullReferenceException in the reader.
    /// </summary>
    static string Ptx(string file)
    {
        using (var stream = typeof(CoreGPU).Assembly.GetManifestResourceStream("tOposCore.Kernels." + file))
        {
            Assert.NotNull(stream);
            return new StreamReader(stream).ReadToEnd();
        }
    }

    static string Parameters(string ptx, string kernel)
    {
        // The kernel name goes into the pattern unescaped, so it must be plain identifier
        // characters. The capture runs to the first ')' after the entry name.
        var entry = Regex.Match(ptx, @"\.entry\s+" + kernel + @"\s*\(([^)]*)\)");
        Assert.True(entry.Success, kernel + " is not an entry point");
        // Each parameter becomes one letter: f64 gives d, other f types give f, other 64-bit types
        // give p, and anything else gives i. For example, ".param .u64 a, .param .s32 n, .param
        // .f32 x" gives "pif".
        return string.Concat(Regex.Matches(entry.Groups[1].Value, @"\.param\s+\.(\w)(\d+)").Cast<Match>()
            .Select(m => m.Groups[1].Value == "f" ? (m.Groups[2].Value == "64" ? "d" : "f") : (m.Groups[2].Value == "64" ? "p" : "i")));
    }

    [Theory]
    [InlineData("SolverKernels_x64.ptx", "MVPv2", "pppppifff")]
    [InlineData("SolverKernels_x64.ptx", "AssemblerV2", "ppppppifff")]
    [InlineData("SolverKernels_x64.ptx", "UpdaterV2", "pppppifff")]
    [InlineData("ElementCompliance_x64.ptx", "ElementCompliance", "pppppifdf")]
    [InlineData("OC_x64.ptx", "OC", null)]
    [InlineData("OC_x64.ptx", "OCwithGrayScaleFitler", "pppfffffi")]
    [InlineData("OC_x64.ptx", "FixedDensities", "pppi")]
    [InlineData("VecVecSub_x64.ptx", "VecVecSub", "fppp")]
    [InlineData("VecVecSub_x64.ptx", "VecVecMult", "fppp")]
    [InlineData("Stress_x64.ptx", "StressAtElementCenters", "ppppi")]
    [InlineData("Stress_x64.ptx", "StressAtNodes", "ppppii")]
    [InlineData("Stress_x64.ptx", "eigenVectorEngine", "pppi")]
    [InlineData("Filters_x64.ptx", "LinearFilter", "ppfpppi")]
    [InlineData("Filters_x64.ptx", "GaussianFilter", "ppfpppi")]
    [InlineData("Filters_x64.ptx", "WeightedLinearFilter", "pppfpppi")]
    [InlineData("Filters_x64.ptx", "WeightedGaussianFilter", "pppfpppi")]
    [InlineData("Filters_x64.ptx", "HeavisideUpStep", "ppfi")]
    [InlineData("Filters_x64.ptx", "HeavisideDownStep", "ppfi")]
    [InlineData("Reduction_x64.ptx", "Reduce", "ppi")]
    public void KernelTakesTheArgumentsCoreGpuLaunchesWith(string file, string kernel, string launched)
    {
        string parameters = Parameters(Ptx(file), kernel);
        // A null signature only checks that the entry point exists.
        if (launched != null) Assert.Equal(launched, parameters);
    }

    [Theory]
    [InlineData("SolverKernels_x64.ptx", "Ke", 576)]
    [InlineData("ElementCompliance_x64.ptx", "Ke", 576)]
    [InlineData("Stress_x64.ptx", "constitutivMatrix", 3)]
    [InlineData("Stress_x64.ptx", "perNodedSf", 192)]
    public void ConstantHoldsTheFloatsCoreGpuSets(string file, string symbol, int floats)
    {
        var constant = Regex.Match(Ptx(file), @"\.const\s[^\n;]*\b" + symbol + @"\[(\d+)\]");
        Assert.True(constant.Success, symbol + " is not a constant of " + file);
        // PTX declares the array size in bytes, so 576 floats must appear as [2304].
        Assert.Equal(floats * sizeof(float), int.Parse(constant.Groups[1].Value));
    }
}

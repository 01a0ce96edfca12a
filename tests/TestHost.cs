using System;
using System.IO;
using Grasshopper;
using GrasshopperHost;
using Xunit;

// The host stand-in keeps static state (the component server, the active canvas), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the plug-ins built beside the tests once, as the start program does, and runs definitions.</summary>
public static class TestHost
{
    static TestHost() => Instances.ComponentServer.LoadExternalAssemblies(AppDomain.CurrentDomain.BaseDirectory);

    public static Definition Run(string text)
    {
        var definition = new Definition(text) { Writer = TextWriter.Null };
        definition.Run();
        return definition;
    }
}

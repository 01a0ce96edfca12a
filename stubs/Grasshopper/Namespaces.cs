// Stand-in for the Grasshopper host: namespaces that the plug-ins import without using a type of them.
namespace Grasshopper.Kernel.Attributes { internal static class Namespace { } }
namespace Grasshopper.Kernel.Parameters.Hints { internal static class Namespace { } }
namespace Grasshopper.Plugin { internal static class Namespace { } }
namespace Grasshopper.GUI.HTML { internal static class Namespace { } }

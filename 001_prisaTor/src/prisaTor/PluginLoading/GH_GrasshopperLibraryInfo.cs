using System.Drawing;

using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo.Actions;
using Grasshopper.Kernel.Undo;

using Rhino.Geometry;

namespace prisaTor.PluginLoading
{
  /// <summary>
  /// Supplies the name, description, version, author and contact that Grasshopper shows for this
  /// library. Each text comes from VisitAuthentication with a fixed key, so changing a key changes
  /// the text shown.
  /// </summary>
  public class GH_GrasshopperLibraryInfo : GH_AssemblyInfo
  {
    #region Constructors


    #endregion
    #region Overrides
    /// <summary>
    /// Get the name of this assembly.
    /// <para>Every subclass must implement this property.</para>
    /// </summary>
    public override string AssemblyName
    {
      get { return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1028); }
    }

    /// <summary>
    /// Get a short description about what this assembly has to offer.
    /// </summary>
    public override string AssemblyDescription
    {
      get { return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1052); }
    }

    /// <summary>
    /// Get a version string for this assembly.
    /// <para>Every subclass must implement this property.</para>
    /// </summary>
    public override string AssemblyVersion
    {
      get { return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1172); }
    }

    /// <summary>
    /// Get the license to use when publishing this plugin/assembly.
    /// </summary>
    public override GH_LibraryLicense AssemblyLicense
    {
      // Reports the library as commercial and does not depend on any stored value.
      get { return GH_LibraryLicense.commercial; }
    }

    /// <summary>
    /// Get an icon for display purposes.
    /// </summary>
    public override Bitmap AssemblyIcon
    {
      // Returns null if the resource is not a Bitmap, so the library is shown without an icon.
      get { return dorraVan.prisaTor_Res.dorraVan_LOGO_24x24 as Bitmap; }
    }

    /// <summary>
    /// Get the name of the author.
    /// </summary>
    public override string AuthorName
    {
      get { return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1198); }
    }

    /// <summary>
    /// Get contact details for the author.
    /// </summary>
    public override string AuthorContact
    {
      get { return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(1230); }
    }
    #endregion

  }
}

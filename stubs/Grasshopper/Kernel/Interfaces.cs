// Stand-in for the Grasshopper host: the kernel's interfaces, with the members the plug-ins and the host stand-in call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public partial interface IGH_DocumentObject
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
        Guid ComponentGuid { get; }
        IGH_Attributes Attributes { get; set; }
        Bitmap Icon_24x24 { get; }
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
    }

    public partial interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        TimeSpan ProcessorTime { get; }
        GH_SolutionPhase Phase { get; set; }
        void ClearData();
        void CollectData();
        void ComputeData();
    }

    public partial interface IGH_Param : IGH_ActiveObject
    {
        Type Type { get; }
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        bool MutableNickName { get; set; }
        GH_ParamKind Kind { get; }
        GH_ParamWireDisplay WireDisplay { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
    }

    public partial interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
    }

    public partial interface IGH_Attributes
    {
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        IGH_DocumentObject DocObject { get; }
        IGH_Attributes Parent { get; set; }
        IGH_Attributes GetTopLevel { get; }
        bool HasInputGrip { get; }
        bool HasOutputGrip { get; }
        PointF InputGrip { get; }
        PointF OutputGrip { get; }
        void ExpireLayout();
        void PerformLayout();
    }

    public interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetData(string name, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree(int index, IGH_Structure tree);
    }

    public interface IGH_PreviewArgs
    {
        Rhino.Display.DisplayPipeline Display { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
    }

    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }

    public partial interface IGH_ObjectProxy
    {
        string Name { get; }
        string NickName { get; }
        Guid Guid { get; }
        Guid LibraryGuid { get; }
        Type Type { get; }
        IGH_DocumentObject CreateInstance();
    }

    public interface IGH_UpgradeObject
    {
        Guid UpgradeFrom { get; }
        Guid UpgradeTo { get; }
    }

    public interface IGH_DocumentOwner
    {
        void DocumentModified(GH_Document document);
        GH_Document OwnerDocument();
    }
}

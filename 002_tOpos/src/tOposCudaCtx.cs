/*
 * Manages the shared CUDA context as a Grasshopper component. On each solve it initialises CoreGPU
 * on the device held by the GpuSwitcher if needed, optionally resets it, and outputs performance
 * lines, free device memory in the chosen unit, and per-kernel statistics as a tree. A reset runs
 * CoreGPU.Reset on the current device and expires every GPU model component in the document so
 * they rebuild. The right-click menu switches between auto and manual device choice through the
 * GpuSwitcher, which calls back into Reset and ExpireSolution, and it also cycles the memory unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using ManagedCuda;
using tOpos.Model;
using tOposCore;
using tOposCore.Model;
using tOposCore.Utilities;

namespace tOpos
{
    public class tOposCudaCtx : GH_Component
    {
        GpuSwitcher Switcher;
        /// <summary>
        /// Read from the Reset input on every solve; while it is true, each solve resets the device
        /// again.
        /// </summary>
        bool reset;
        /// <summary>
        /// Only set in the constructor when CoreGPU is already initialised; otherwise it starts at
        /// the enum's zero value until memSwitch changes it.
        /// </summary>
        MemoryUnits units;
        
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        public tOposCudaCtx()
            : base("CudaCtx", "CudaContext", "If GPU mode for tOpos is chosen, this component allows managing GPU resources", "tOpos", "Model Creation")
        {
            // The switcher keeps this component so its menu handlers can set Message, call Reset
            // and expire this solution.
            Switcher = new GpuSwitcher(this);
            if (CoreGPU.IsInitialised) //if loaded from file - force getting parameters
            {
                // Without a reset argument, SetAutoMode only picks the best device, sets the
                // message and expires the solution.
                Switcher.SetAutoMode();
                this.units = MemoryUnits.megabytes;
                this.reset = false;
            }
        }
        
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Reset", "Reset", "Reset Device. It's mean, free all memory occupied by current context and create new context", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Performance", "P", "Statistics and performance", GH_ParamAccess.list);
            pManager.AddNumberParameter("FreeMemory", "M", "Current available memory on GPU die", GH_ParamAccess.item);
            pManager.AddTextParameter("Kernel Statistics", "K", "All kernels data", GH_ParamAccess.tree);
        }
        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DA.GetData(0, ref reset);
            // With no compatible device, only a warning is added and all three outputs stay empty.
            if (CoreGPU.IsAnyDeviceCompatible())
            {
                // The context is created lazily on the switcher's current device; if CoreGPU was
                // already initialised elsewhere, for example by a reduction test, that context is
                // kept.
                if (!CoreGPU.IsInitialised)
                    CoreGPU.InitCuda(Switcher.CurrentDeviceId);

                // Reset runs after the lazy initialisation, so it acts on a context that exists.
                if (reset) Reset();

                DA.SetDataList(0, CoreGPU.Perf.PrintAll());
                // Rounded to 2 decimals, for example 1536.257 MB gives 1536.26.
                DA.SetData(1, Math.Round(MemoryManager.MemoryUnitConverter((ulong)CoreGPU.Ctx.GetFreeDeviceMemorySize(), units), 2));

                GH_Structure<GH_String> charTree = new GH_Structure<GH_String>();
                // Each descriptor array becomes one branch {i}, with its strings kept in order as
                // items 0, 1, 2 and so on.
                List<string[]> descriptors = CoreGPU.GenerateAllKernelStatisticData();
                for (int i = 0; i < descriptors.Count; i++)
                {
                    GH_Path path = new GH_Path(i);
                    for (int j = 0; j < descriptors[i].Length; j++)
                    {
                        charTree.Insert(new GH_String(descriptors[i][j]), path, j);
                    } //End of j
                } //End of i

                DA.SetDataTree(2, charTree);
            } //End of CudaAnyDeviceCompatible
            else
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No CUDA Device installed");
            }
        } //End of SolveInstance

        public void Reset()
        {
            // Reset uses the switcher's current device, so a manual GPU pick from the menu moves
            // the context to that card.
            CoreGPU.Reset(Switcher.CurrentDeviceId);
            // Every tOposModel in the document on the GPU platform is expired so it rebuilds on
            // the reset context; models on other platforms are left alone.
            foreach (IGH_DocumentObject iDoc in this.OnPingDocument().Objects)
            {
                GH_DocumentObject obj = iDoc as GH_DocumentObject;
                if (obj is tOposModel)
                {
                    tOposModel model = obj as tOposModel;
                    if (model.platform == ModelPlatform.GPU)
                    {
                        model.ExpireSolution(true);
                    }
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return tOpos.Properties.Resources.tOposCuda; }
        }

        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            // CoreGPU is static, so this disposes the state that other tOpos components also reach
            // through it.
            CoreGPU.Dispose();
        }

        #region RightClickMenu

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // Enabled only when GetBestCompatibleDeviceId returns 0 or more, and ticked while the
            // switcher is in auto mode; clicking it also resets the context onto the best device.
            Menu_AppendItem(menu, "Auto Mode", (s, e) => Switcher.SetAutoMode(true), CoreGPU.GetBestCompatibleDeviceId() >= 0, Switcher.AutoMode);
            Menu_AppendSeparator(menu);
            int counter = 0;
            foreach (KeyValuePair<int, CudaDeviceProperties> kvp in CoreGPU.DeviceProperties)
            {
                // The counter pairs each menu entry with DeviceChoice in dictionary enumeration
                // order, the same order SetCurrentGpu uses.
                Menu_AppendItem(menu, kvp.Value.DeviceName, Switcher.SetCurrentGpu, true, Switcher.DeviceChoice[counter]).Tag = kvp.Key;
                counter++;
            } //End of foreach
            Menu_AppendSeparator(menu);
            // This entry has no checkmark; each click moves to the next unit.
            Menu_AppendItem(menu, "Memory B => kB => MB", memSwitch, true);
        }

        void memSwitch(object sender, EventArgs e)
        {
            // Steps through MemoryUnits in enum order and wraps to 0 after megabytes, then expires
            // so the free memory output is recomputed in the new unit.
            units++;
            if (units > MemoryUnits.megabytes) units = 0;
            this.ExpireSolution(true);
        }
        #endregion

        public override Guid ComponentGuid
        {
            get { return new Guid("{fc276159-87f4-4f90-b1c3-ab941e699c28}"); }
        }
    }
}

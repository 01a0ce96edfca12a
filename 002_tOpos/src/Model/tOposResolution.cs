/*
 * Grasshopper component that builds a Resolution object from one input number. The number is read
 * either as an element size (double constructor) or as a number of elements along X (int
 * constructor). A context-menu toggle picks which one. The two menu handlers set the toggle,
 * relabel the component message and the input parameter, and trigger a new solve. Write and Read
 * store the toggle under the key "sizeModeToggle", so the chosen mode is kept when the file is
 * saved and reopened.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using tOpos.ModelResult;

namespace tOpos.Model
{
    public class tOposResolution: GH_Component
    {
        /// <summary>
        /// The constructor sets this to Resolution(1d), and every solve replaces it.
        /// </summary>
        private tOposCore.Model.Parameters.Resolution Res;
        /// <summary>
        /// Holds the last number read from input 0. As a field, it keeps its value between solves.
        /// </summary>
        private double data;
        /// <summary>
        /// True means size mode, matching the "Size" message set in the constructor. False means
        /// element-count mode.
        /// </summary>
        private Boolean SizeModeToggle = true;

        public tOposResolution()
            : base("Resolution", "Res", "Define model resolution", "tOpos", "Model Creation")
        {
            // This starting message matches the default of SizeModeToggle, which is true.
            Message = "Size";
            Res = new tOposCore.Model.Parameters.Resolution(1d);
        }

        //The Exposure property controls where in the panel a component icon 
        //will appear. There are seven possible locations (primary to septenary), 
        //each of which can be combined with the GH_Exposure.obscure flag, which 
        //ensures the component will only be visible on panel dropdowns.
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Size", "S", "Size of element.", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Resolution", "Res", "Resolution data for Model", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DA.GetData(0, ref data);

            if (SizeModeToggle)
            {
                Res = new tOposCore.Model.Parameters.Resolution(data);
            }
            else
            {
                // The cast truncates toward zero. For example, 10.7 becomes 10 elements and 0.9
                // becomes 0.
                Res = new tOposCore.Model.Parameters.Resolution((int)data);
            }

            DA.SetData(0, Res);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // The checked state marks the active mode, so exactly one of the two items is ticked.
            Menu_AppendItem(menu, "Element Size", Menu_Size, true, SizeModeToggle);
            Menu_AppendItem(menu, "Resolution X", Menu_ResX, true, !SizeModeToggle);
        }

        private void Menu_Size(Object sender, EventArgs s)
        {
            SizeModeToggle = true;
            Message = "Size";
            Params.Input[0].Name = "Size";
            Params.Input[0].NickName = "S";
            Params.Input[0].Description = "Size of element";
            // ExpireSolution(true) recomputes at once, so the output follows the new
            // interpretation without waiting for an input change.
            ExpireSolution(true);

        }

        private void Menu_ResX(Object sender, EventArgs s)
        {
            SizeModeToggle = false;
            Message = "Resolution X";
            Params.Input[0].Name = "Resolution X";
            // Only the labels of the input change here. The same numeric value is later read in
            // the other mode.
            Params.Input[0].NickName = "ResX";
            Params.Input[0].Description = "Number of elements on X axis. Size will be computed automatically";
            ExpireSolution(true);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The key must match the one used in Write. base.Read then restores the rest of the
            // component's state.
            SizeModeToggle = reader.GetBoolean("sizeModeToggle");
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The flag is written before base.Write, under the same key that Read looks up.
            writer.SetBoolean("sizeModeToggle", SizeModeToggle);
            return base.Write(writer);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposRes;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{f2880342-70fe-41c2-bb4e-2d9277d4daeb}");
            }
        }
    }
}

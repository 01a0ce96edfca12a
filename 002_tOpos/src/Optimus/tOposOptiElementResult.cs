/*
 * Shows a model's elements as box meshes, either merged into one mesh or as a list, with the
 * density display chosen by a menu flag. Each solution stores the model and threshold, then picks
 * GetElementsAsBox or GetListOfElementsAsBox according to asOneMeshMode. Context menu items flip
 * the two flags, switch the output's access to match the data shape, or subdivide the stored model
 * and expire its sources. Both flags are saved to and restored from the document; the model and
 * threshold are not.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using GH_IO.Serialization;

using tOposCore.Model;
using tOpos.Properties;

namespace tOpos.Optimus
{
    public class tOposOptiElementResult : GH_Component
    {

        private double threshold;
        private ModelBase model;

        /// <summary>
        /// Passed to both box builders; either of the two density menu items toggles it.
        /// </summary>
        private bool densityPreviewMode;
        /// <summary>
        /// Chooses between one merged mesh and a list of meshes. DataModeSwitcher also uses it to
        /// set the output's access.
        /// </summary>
        private bool asOneMeshMode;

        public tOposOptiElementResult()
            : base("Voxel Mesh", "Vox", "Description", "tOpos", "Model Data")
        {
            this.densityPreviewMode = false;
            this.asOneMeshMode = true;
            this.threshold = 0.5;
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "", GH_ParamAccess.item);
            pManager.AddNumberParameter("Threshold", "Iso", "", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("ElementsAsBox", "Box", "", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // The model is stored before anything else, which enables the Subdivide menu item.
            if (!DA.GetData<ModelBase>(0, ref this.model)) return;
            DA.GetData<double>(1, ref this.threshold);
            // One merged mesh goes out with SetData and a list with SetDataList, matching the
            // access that DataModeSwitcher sets.
            if (this.asOneMeshMode)
            {
                DA.SetData(0, model.GetElementsAsBox(this.threshold, this.densityPreviewMode));
            }
            else
            {
                DA.SetDataList(0, model.GetListOfElementsAsBox(this.threshold, this.densityPreviewMode));
            }
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Both density items call the same handler and are checked oppositely, so together
            // they show which density view is active.
            Menu_AppendItem(menu, "Show Physical Density", DensitySwitcher, true, this.densityPreviewMode);
            Menu_AppendItem(menu, "Show Density", DensitySwitcher, true, !this.densityPreviewMode);

            Menu_AppendSeparator(menu);

            // Same pattern for the output shape: one handler, with opposite checks.
            Menu_AppendItem(menu, "Show As List", DataModeSwitcher, true, !this.asOneMeshMode);
            Menu_AppendItem(menu, "Show As One Mesh", DataModeSwitcher, true, this.asOneMeshMode);

            Menu_AppendSeparator(menu);

            Menu_AppendItem(menu, "Subdivide", MenuSubdivide, this.model != null);
        }

        private void DensitySwitcher(Object Sender, EventArgs e)
        {
            this.densityPreviewMode = !this.densityPreviewMode;
            this.ExpireSolution(true);
        }
        private void DataModeSwitcher(Object Sender, EventArgs e)
        {
            this.asOneMeshMode = !this.asOneMeshMode;
            // The output's access has to match what SolveInstance writes. OnParametersChanged
            // informs the document that the parameter changed before the new solution runs.
            if(this.asOneMeshMode) { 
                this.Params.Output[0].Access = GH_ParamAccess.item; 
            }
            else { 
                this.Params.Output[0].Access = GH_ParamAccess.list; 
            }
            this.Params.OnParametersChanged();
            this.ExpireSolution(true);
        }

        private void MenuSubdivide(Object Sender, EventArgs e)
        {
            // Uses the threshold from the latest solution. The menu item stays disabled until a
            // model is stored.
            this.model.Subdivide(this.threshold);
            this.model.IsReadyForOptimisation = true;
            // Sources are expired before this component so the refined model flows back through
            // them.
            foreach (IGH_Param source in this.Params.Input[0].Sources)
            {
                source.ExpireSolution(true);
            }
            this.ExpireSolution(true);
        }

        public override bool Read(GH_IReader reader)
        {
            // The keys must match those used in Write; the flags are restored before base.Read
            // handles the rest of the component.
            this.densityPreviewMode = reader.GetBoolean("densityPreviewMode");
            this.asOneMeshMode = reader.GetBoolean("asOneMeshMode");
            return base.Read(reader);
        }

        public override bool Write(GH_IWriter writer)
        {
            // Only the two display flags are persisted, so the threshold comes from the input
            // again after loading.
            writer.SetBoolean("densityPreviewMode", this.densityPreviewMode);
            writer.SetBoolean("asOneMeshMode", this.asOneMeshMode);
            return base.Write(writer);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.tOposVoxelM;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{78c65387-a259-4b61-8993-2853f5ebb4c3}"); }
        }
    }
}

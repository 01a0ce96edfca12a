using System;
using System.Windows.Forms;

using Grasshopper.Kernel;
using ManagedCuda;

using tOposCore;
using tOposCore.Model;
using tOposCore.Model.Parameters;

namespace tOpos.Model
{
    /// <summary>
    /// Builds the voxel model from the domain, the boundary properties, the resolution and the
    /// boundary conditions, distributes the starting densities and marks it Refined, so Analyser
    /// and Optimus set themselves up on it. When it runs again on the same inputs after a Subdivide
    /// menu refined the model, the refined model is kept and marked Refined again.
    /// </summary>
    public class tOposModel : GH_Component
    {
        /// <summary>
        /// Where the model is computed; chosen in the context menu and saved with the document.
        /// </summary>
        public ModelPlatform platform;

        private ModelBase model;
        /// <summary>
        /// The model level recorded at the end of the last run. It differs from model.ModelLevel
        /// only if the model was refined since then.
        /// </summary>
        private int modelLevel;
        /// <summary>
        /// References to the last run's inputs. They are compared by identity, not by value.
        /// </summary>
        private object[] inputs = new object[4];

        public tOposModel()
            : base("Model", "Model", "Create voxel model from domain, properties, resolution and boundary conditions", "tOpos", "Model Creation")
        {
            this.platform = ModelPlatform.CPU;
            this.Message = this.platform.ToString();
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Boundary Domain", "BD", "Domain and material of the model", GH_ParamAccess.item);
            pManager.AddGenericParameter("Boundary Properties", "BP", "Fixed and void regions. Input is optional.", GH_ParamAccess.item);
            pManager.AddGenericParameter("Resolution", "Res", "Resolution of the voxel grid", GH_ParamAccess.item);
            pManager.AddGenericParameter("Boundary Conditions", "BC", "Supports and loads", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model for Analyser or Optimus", GH_ParamAccess.item);
            pManager.AddGenericParameter("Performance", "P", "", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            BoundaryDomain domain = null;
            BoundaryPropertiesBase properties = null;
            Resolution resolution = null;
            BoundaryConditions bc = null;
            DA.GetData(0, ref domain);
            DA.GetData(2, ref resolution);
            DA.GetData(3, ref bc);
            // False when the optional properties input is empty. properties is then replaced with
            // defaults before a rebuild.
            bool hasProperties = DA.GetData(1, ref properties);

            if (this.platform == ModelPlatform.GPU && !CoreGPU.IsAnyDeviceCompatible())
            {
                // The fallback is written to platform, so it shows in the message and is saved
                // with the document.
                this.platform = ModelPlatform.CPU;
                this.Message = this.platform.ToString();
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No compatible CUDA device, the model is computed on the CPU");
            }
            else if (this.platform == ModelPlatform.GPU && !CoreGPU.IsInitialised)
                CoreGPU.InitCuda(CudaContext.GetMaxGflopsDeviceId());

            // A run on the same input objects after a subdivision keeps the refined model; any
            // other run builds it anew.
            object[] current = { domain, properties, resolution, bc };
            // Keep the model only if it exists, its level changed since the last run, and it is on
            // the selected platform. A plain rerun, or a platform switch from the menu, rebuilds
            // it.
            bool refinedOnly = this.model != null && this.model.ModelLevel != this.modelLevel && this.model.Platform == this.platform;
            for (int i = 0; i < current.Length; i++)
            {
                // Upstream recomputation yields new objects, so any change upstream forces a
                // rebuild even when the values are equal.
                refinedOnly &= ReferenceEquals(current[i], this.inputs[i]);
            }
            this.inputs = current;

            if (!refinedOnly)
            {
                if (!hasProperties) properties = new BoundaryPropertiesBase();
                // The old model is disposed before it is replaced, which frees its device memory.
                if (this.model != null) this.model.Dispose();
                this.model = ModelBase.Create(this.platform, domain, properties, resolution);
                this.model.ApplyBoundaryConditions(bc);
                this.model.DistributeDensities(true);
            }
            // Recording the level here means the next run keeps the model only if it was refined
            // again in between.
            this.modelLevel = this.model.ModelLevel;
            // Set on both paths, so the refined model is marked Refined again for Analyser and
            // Optimus.
            this.model.Status = ModelStatus.Refined;

            DA.SetData(0, this.model);
            DA.SetData(1, this.model.Perf);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendItem(menu, "CPU", MenuCPU, true, this.platform == ModelPlatform.CPU);
            Menu_AppendItem(menu, "GPU", MenuGPU, true, this.platform == ModelPlatform.GPU);
        }

        private void MenuCPU(Object sender, EventArgs e)
        {
            this.platform = ModelPlatform.CPU;
            this.Message = this.platform.ToString();
            // The platform no longer matches the model's, so this run rebuilds it.
            this.ExpireSolution(true);
        }

        private void MenuGPU(Object sender, EventArgs e)
        {
            this.platform = ModelPlatform.GPU;
            this.Message = this.platform.ToString();
            this.ExpireSolution(true);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The enum is stored as its int value. Reordering ModelPlatform would change what
            // saved documents load as.
            this.platform = (ModelPlatform)reader.GetInt32("platform");
            this.Message = this.platform.ToString();
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetInt32("platform", (int)this.platform);
            return base.Write(writer);
        }

        /// <summary>
        /// Frees the model's device memory when the component is deleted.
        /// </summary>
        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            if (this.model != null)
            {
                this.model.Dispose();
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposModel;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{549799f3-6c90-43b4-b25b-c8d9d7cf41d1}"); }
        }
    }
}

/*
 * Grasshopper component that unpacks a ModelBase into element outputs: centres, densities,
 * compliance, sensitivities and the element size. The density output comes from either
 * model.PhysicalDensity() or model.Density(Element), depending on a flag toggled from the context
 * menu. That flag is saved and restored under "densityMode". When no model arrives, the solve
 * stops before setting any output.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace tOpos.ModelResult
{
    public class tOposElementData: GH_Component
    {
        /// <summary>
        /// Holds the model from the last successful solve.
        /// </summary>
        tOposCore.Model.ModelBase model;

        /// <summary>
        /// False, the default, outputs Density(Element). True outputs PhysicalDensity().
        /// </summary>
        Boolean asPhysicalDensity = false;

        public tOposElementData()
            : base("Element Data", "Element", "Extract element data from model", "tOpos", "Model Data")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model to evaluate", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Location", "L", "Elements centres", GH_ParamAccess.list);
            pManager.AddNumberParameter("Density", "D", "Elements densities. In context menu, can be switch between Physical or Intermediate densities", GH_ParamAccess.list);
            pManager.AddNumberParameter("Compliance", "C", "Elements compliance", GH_ParamAccess.list);
            pManager.AddNumberParameter("Sensitivity", "S", "Elements sensitivities", GH_ParamAccess.list);
            pManager.AddNumberParameter("Size", "Size", "Size of element", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // When no model is connected or the value can't be read, every output stays empty.
            if (!DA.GetData(0, ref model)) return;

            DA.SetDataList(0, model.Location(tOposCore.Model.ModelSubtype.Element));
            // The two ifs test opposite values of the same flag, so exactly one of them fills
            // output 1.
            if (asPhysicalDensity)
            {
                DA.SetDataList(1, model.PhysicalDensity());
            }

            if (!asPhysicalDensity)
            {
                DA.SetDataList(1, model.Density(tOposCore.Model.ModelSubtype.Element));
            }

            DA.SetDataList(2, model.Compliance());
            DA.SetDataList(3, model.Sensitivity());

            // Element size is a single number taken from the element grid, not a per-element list.
            DA.SetData(4, model.Grid.ElementGrid.SizeDouble);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            
            // Both entries call densitySwitcher, and their checked states show the current mode.
            Menu_AppendItem(menu, "Physical Densities", densitySwitcher, true, asPhysicalDensity);
            Menu_AppendItem(menu, "Densities", densitySwitcher, true, !asPhysicalDensity);

        }

        private void densitySwitcher(Object Sender, EventArgs e)
        {
            // Flipping the flag and then expiring the solution updates output 1 right away.
            asPhysicalDensity = !asPhysicalDensity;
            this.ExpireSolution(true);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("densityMode", asPhysicalDensity);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The key matches the one written in Write, so the chosen density mode comes back
            // after the file is reopened.
            asPhysicalDensity = reader.GetBoolean("densityMode");
            return base.Read(reader);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.tOposEle;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{4db064ab-87a8-41c2-894c-7857343b1740}");
            }
        }
    }
}

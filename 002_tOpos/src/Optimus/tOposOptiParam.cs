/*
 * A Grasshopper component that gathers optimisation settings into a
 * tOposCore.Optimus.OptiParameters object and outputs a copy of it on each solve. Four fixed
 * inputs (iterations, volume fraction, penalty and change) are always present. Optional inputs for
 * filter radii, gray scale factors and Heaviside step are added or removed from the context menu.
 * One shared oParam instance holds the chosen filter modes between solves. The menu handlers
 * change it and reshape the inputs, SolveInstance reads whichever optional inputs exist by
 * nickname, and Write/Read persist the modes so a reopened file gets the same inputs back.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace tOpos.Optimus
{
    public class tOposOptiParam : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Long-lived settings object shared by the constructor, SolveInstance, every menu handler
        /// and Write/Read; menu choices live here between solves, and SolveInstance only outputs
        /// copies of it.
        /// </summary>
        tOposCore.Optimus.OptiParameters oParam;
        /// <summary>
        /// Cached handles to the optional inputs, kept so the menu handlers can unregister the
        /// exact instance that is on the component; VariableParameterMaintenance rebinds them by
        /// nickname.
        /// </summary>
        IGH_Param sensRadiusParam;
        IGH_Param densRadiusParam;
        IGH_Param grayScaleParam;
        IGH_Param grayScaleStartingParam;
        IGH_Param heavisideStepParam;
        /// <summary>
        /// Tracks whether the Hs input is on the component, because the Up and Down projections
        /// share that one input and either handler must not add it twice.
        /// </summary>
        bool isHeavisideParamAdded = false;

        /// <summary>
        /// Initializes a new instance of the tOposOptiParam class.
        /// </summary>
        public tOposOptiParam()
          : base("Optimius Parameters", "OParam",
              "Advance parameters for Optimisation engine",
              "tOpos", "Solvers")
        {
            oParam = new tOposCore.Optimus.OptiParameters();
            sensRadiusParam = addSensRadiusParam();
            densRadiusParam = addDensRadiusParam();

            grayScaleParam = addGrayScaleParam();
            grayScaleStartingParam = addGrayScaleStartingParam();

            heavisideStepParam = addHeavisideStepParam();

            // Radius inputs are only placed when oParam starts with a filter type other than None.
            // Slot 4 follows the four fixed inputs, and slot 5 is meant to follow the sensitivity
            // radius.
            if (!oParam.IsNoneSensitivityFilter)
                Params.RegisterInputParam(sensRadiusParam, 4);

            if (!oParam.IsNoneDensityFilter)
                Params.RegisterInputParam(densRadiusParam, 5);
        }

       
        /// <summary>
        /// Places the component in the secondary section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary ; }
        }

        #region Advanced Parameters
        /// <summary>
        /// The radius is an interval, presumably a range across iterations, and defaults to the
        /// degenerate 1.5 to 1.5. MutableNickName is off because SolveInstance and
        /// VariableParameterMaintenance find this input by its nickname "Sr".
        /// </summary>
        private static Param_Interval addSensRadiusParam()
        {
            Param_Interval iParam = new Param_Interval();
            iParam.Name = "Sensitivity Filter Radius";
            iParam.NickName = "Sr";
            iParam.Description = "Radius for sensitivity filtering. This value is element size depend (real size is multiplication of element size and radius value). Working range 1.0 - 5.0";
            iParam.MutableNickName = false ;
            iParam.Access = GH_ParamAccess.item;
            iParam.SetPersistentData(new GH_Interval(new Interval(1.5, 1.5)));
            return iParam;
        }


        /// <summary>
        /// Same shape as the sensitivity radius input, but identified by the nickname "Dr".
        /// </summary>
        private static Param_Interval addDensRadiusParam()
        {
            Param_Interval iParam = new Param_Interval();
            iParam.Name = "Density Filter Radius";
            iParam.NickName = "Dr";
            iParam.Description = "Radius for density filtering. This value is element size depend (real size is multiplication of element size and radius value). Working range 1.0 - 5.0";
            iParam.MutableNickName = false;
            iParam.Access = GH_ParamAccess.item;
            iParam.SetPersistentData(new GH_Interval(new Interval(1.5, 1.5)));
            return iParam;
        }


        /// <summary>
        /// Default step is 10. The input is only placed while a Heaviside projection is selected.
        /// </summary>
        private static Param_Number addHeavisideStepParam()
        {
            Param_Number nParam = new Param_Number();
            nParam.Name = "Heaviside Projection Step";
            nParam.NickName = "Hs";
            nParam.Description = "";
            nParam.Optional = true;
            nParam.MutableNickName = false;
            nParam.Access = GH_ParamAccess.item;
            nParam.SetPersistentData(new GH_Number(10));
            return nParam;
        }

        /// <summary>
        /// Default factor 1.05 lies inside the range named in the description. Created fresh each
        /// time gray scale filtering is switched on.
        /// </summary>
        private static Param_Number addGrayScaleParam()
        {
            Param_Number nParam = new Param_Number();
            nParam.Name = "Gray Scale Filter Factor";
            nParam.NickName = "Gf";
            nParam.Description = "Additional filter to achieve discreet optimisation results. Influence factor. (values between 1.02 to 1.20 are best)";
            nParam.Optional = true;
            nParam.MutableNickName = false;
            nParam.Access = GH_ParamAccess.item;
            nParam.SetPersistentData(new GH_Number(1.05));
            return nParam;
        }

        /// <summary>
        /// Default starting iteration is 15, passed to oParam as a double.
        /// </summary>
        private static Param_Number addGrayScaleStartingParam()
        {
            Param_Number nParam = new Param_Number();
            nParam.Name = "Gray Scale Filter Starting Iteration";
            nParam.NickName = "Gfs";
            nParam.Description = "Filter starting iteration.";
            nParam.Optional = true;
            nParam.MutableNickName = false;
            nParam.Access = GH_ParamAccess.item;
            nParam.SetPersistentData(new GH_Number(15));
            return nParam;
        }
        #endregion

        /// <summary>
        /// These four inputs occupy indices 0 to 3, which SolveInstance reads by position and which
        /// every optional input is placed after.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Optimisation Iteration", "I", "Maximal number of iterations for optimisation.", GH_ParamAccess.item, new Interval(0, 20));
            pManager.AddNumberParameter("Volume Fraction", "V", "Target Volume (values from 0.00 to 1.00 are valid)", GH_ParamAccess.item, 0.20);
            pManager.AddIntervalParameter("Penalty", "P", "Preventing grey scale result. Values 2 or 3 are returning best problem covering.", GH_ParamAccess.item, new Interval(2.0, 3.0));
            pManager.AddNumberParameter("Change", "C", "Difference between next compliances to stop optimisation process", GH_ParamAccess.item, 0.005);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Optimus Parameter", "OP", "", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads the fixed inputs by index, then copies any optional inputs into oParam, then sets
        /// the basic parameters. Values from earlier solves stay in oParam when an optional input
        /// is absent.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Interval I = new Interval();
            DA.GetData<Interval>(0, ref I);
            
            double V = 0;
            DA.GetData<double>(1, ref V);
            
            Interval P = new Interval();
            DA.GetData<Interval>(2, ref P);
            
            double C = 0;
            DA.GetData<double>(3, ref C);
            
            Interval sensRadius = new Interval();
            Interval densRadius = new Interval();
            double Gfactor = 0;
            double Gstart = 0;
            double Hstep = 0;

            // Optional inputs start at index 4. Their positions vary with the menu state, so each
            // one is matched by nickname and read by name, not by index.
            for (int i = 4; i < Params.Input.Count; i++)
            {

                // Sr and Dr are assigned even when GetData returns false, in which case the empty
                // interval declared above is stored. Gf, Gfs and Hs only overwrite oParam when a
                // value was actually retrieved.
                if (Params.Input[i].NickName == "Sr")
                {
                    DA.GetData<Interval>("Sensitivity Filter Radius", ref sensRadius);
                    oParam.SensitivityFilterRadiusRange = sensRadius;
                }
                if (Params.Input[i].NickName == "Dr")
                {
                    DA.GetData<Interval>("Density Filter Radius", ref densRadius);
                    oParam.DensityFilterRadiusRange = densRadius;
                }
                else if (Params.Input[i].NickName == "Gf" && DA.GetData<double>("Gray Scale Filter Factor", ref Gfactor))
                    oParam.GrayScaleFactor = Gfactor;
                else if (Params.Input[i].NickName == "Gfs" && DA.GetData<double>("Gray Scale Filter Starting Iteration", ref Gstart))
                    oParam.GrayScaleStartingIteration = Gstart;
                else if (Params.Input[i].NickName == "Hs" && DA.GetData<double>("Heaviside Projection Step", ref Hstep))
                    oParam.HeavisideStep = Hstep;
            }

            oParam.SetBasicParams(I, P, V);
            oParam.Change = C;             

            // Each solve outputs a copy of oParam, so the output of an earlier iteration keeps its
            // own values. Menu changes modify oParam and expire the solution.
            DA.SetData(0, new tOposCore.Optimus.OptiParameters(oParam));
        }
        /// <summary>
        /// Builds the multi-line text shown under the component: one line per filter type and one
        /// for gray scale state. Menu handlers and Read refresh it after changing modes.
        /// </summary>
        private string MessageCreator(tOposCore.Optimus.OptiParameters oParam)
        {
            string message = "";
             message = "Sensitivity Filter: " + oParam.SensitivityyFilterType;
             message += Environment.NewLine +"Density Filter: " + oParam.DensityFilterType;

            if (oParam.UseGrayScaleFiltering)
                message += Environment.NewLine +"GraySclae Filter: Enabled";
            else
                message += Environment.NewLine +"GraySclae Filter: Disabled";

            return message;
        }
        /// <summary>
        /// The "Sensitivity Filters" and "Density Filters" items are disabled and act only as
        /// headings. The entries under them are check items whose ticks mirror the current state of
        /// oParam, so the menu rebuilt on each opening always shows the live mode.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            ToolStripMenuItem sensFilters = Menu_AppendItem(menu, "Sensitivity Filters");
            sensFilters.Checked = false;
            sensFilters.Enabled = false;
            Menu_AppendItem(menu, "Linear", new EventHandler(MenuLinearSensitivityFilter), true, oParam.IsLinearSensitivityFilter);
            Menu_AppendItem(menu, "Gaussian", new EventHandler(MenuGaussianSensitivityFilter), true, oParam.IsGaussianSensitivityFilter);
            Menu_AppendSeparator(menu);

            ToolStripMenuItem densFilters = Menu_AppendItem(menu, "Density Filters");
            densFilters.Checked = false;
            densFilters.Enabled = false;
            Menu_AppendItem(menu, "Linear", new EventHandler(MenuLinearDensityFilter), true, oParam.IsLinearDensityFilter);
            Menu_AppendItem(menu, "Gaussian", new EventHandler(MenuGaussianDensityFilter), true, oParam.IsGaussianDensityFilter);

            Menu_AppendSeparator(menu);

            Menu_AppendItem(menu, "GrayScale Filter", new EventHandler(MenuGrayScaleFilter), true, oParam.UseGrayScaleFiltering);

            Menu_AppendSeparator(menu);

            Menu_AppendItem(menu, "Heaviside Up", new EventHandler(MenuHeavisideUpFilter), true, oParam.IsHeavisideUp);
            Menu_AppendItem(menu, "Heaviside Down", new EventHandler(MenuHeavisideDownFilter), true, oParam.IsHeavisideDown);
        }

        /// <summary>
        /// Clicking the ticked mode switches the filter off: the radius range is cleared, and the
        /// Sr input is disconnected and removed. Clicking it from None adds a fresh Sr input.
        /// Clicking it from Gaussian only changes the type, because the input already exists.
        /// </summary>
        private void MenuLinearSensitivityFilter(Object Sender, EventArgs e)
        {
            if (oParam.IsLinearSensitivityFilter)
            {
                oParam.SensitivityyFilterType = tOposCore.FilteringType.None;
                oParam.SensitivityFilterRadiusRange = new Interval();
                sensRadiusParam.RemoveAllSources();
                Params.UnregisterInputParameter(sensRadiusParam, true);
            }
            else
            {
                // This check must run before the type is set, since afterwards the filter is no
                // longer None and a missing input would never be added.
                if (oParam.IsNoneSensitivityFilter)
                {
                    sensRadiusParam = addSensRadiusParam();
                    Params.RegisterInputParam(sensRadiusParam, 4);
                }
                oParam.SensitivityyFilterType = tOposCore.FilteringType.Linear;
            }
            
            // OnParametersChanged refreshes the component layout after inputs change, and
            // ExpireSolution(true) reruns SolveInstance so the output reflects the new mode.
            Params.OnParametersChanged();
            Message = MessageCreator(oParam);
            ExpireSolution(true);
        }

        /// <summary>
        /// Mirror of the linear handler. Switching between Linear and Gaussian keeps the existing
        /// Sr input and its connections.
        /// </summary>
        private void MenuGaussianSensitivityFilter(Object Sender, EventArgs e)
        {
            if (oParam.IsGaussianSensitivityFilter)
            {
                oParam.SensitivityyFilterType = tOposCore.FilteringType.None;
                oParam.SensitivityFilterRadiusRange = new Interval();
                sensRadiusParam.RemoveAllSources();
                Params.UnregisterInputParameter(sensRadiusParam, true);
            }
            else
            {
                if (oParam.IsNoneSensitivityFilter)
                {
                    sensRadiusParam = addSensRadiusParam();
                    Params.RegisterInputParam(sensRadiusParam, 4);
                }
                oParam.SensitivityyFilterType = tOposCore.FilteringType.Gaussian;
            }

            Params.OnParametersChanged();
            Message = MessageCreator(oParam);
            ExpireSolution(true);
        }

        /// <summary>
        /// Same toggle pattern as the sensitivity handlers, applied to the density filter, the Dr
        /// input and slot 5.
        /// </summary>
        private void MenuLinearDensityFilter(Object Sender, EventArgs e)
        {
            if (oParam.IsLinearDensityFilter)
            {
                oParam.DensityFilterType = tOposCore.FilteringType.None;
                oParam.DensityFilterRadiusRange = new Interval();
                densRadiusParam.RemoveAllSources();
                Params.UnregisterInputParameter(densRadiusParam, true);
            }
            else
            {
                if (oParam.IsNoneDensityFilter)
                {
                    densRadiusParam = addDensRadiusParam();
                    Params.RegisterInputParam(densRadiusParam, 5);
                }
                oParam.DensityFilterType = tOposCore.FilteringType.Linear;
            }
            Params.OnParametersChanged();
            Message = MessageCreator(oParam);
            ExpireSolution(true);
        }

        /// <summary>
        /// Gaussian counterpart of the density handler. It only creates a Dr input when the density
        /// filter was None.
        /// </summary>
        private void MenuGaussianDensityFilter(Object Sender, EventArgs e)
        {
            if (oParam.IsGaussianDensityFilter)
            {
                oParam.DensityFilterType = tOposCore.FilteringType.None;
                oParam.DensityFilterRadiusRange = new Interval();
                densRadiusParam.RemoveAllSources();
                Params.UnregisterInputParameter(densRadiusParam, true);
            }
            else
            {
                if (oParam.IsNoneDensityFilter)
                {
                    densRadiusParam = addDensRadiusParam();
                    Params.RegisterInputParam(densRadiusParam, 5);
                }
                oParam.DensityFilterType = tOposCore.FilteringType.Gaussian;
            }
            Params.OnParametersChanged();
            Message = MessageCreator(oParam);
            ExpireSolution(true);
        }

        /// <summary>
        /// A single toggle: enabling adds Gf at slot 6 and Gfs at slot 7, and disabling removes
        /// both. Both inputs always appear and disappear together.
        /// </summary>
        private void MenuGrayScaleFilter(Object Sender, EventArgs e)
        {
            oParam.UseGrayScaleFiltering = !oParam.UseGrayScaleFiltering;

            if (oParam.UseGrayScaleFiltering)
            {
                grayScaleParam = addGrayScaleParam();
                // Factor and start are zeroed here. The new inputs carry defaults of 1.05 and 15,
                // so the next solve, triggered below, overwrites these zeros when those reads
                // succeed.
                oParam.GrayScaleFactor = 0;
                oParam.GrayScaleStartingIteration = 0;

                Params.RegisterInputParam(grayScaleParam, 6);

                grayScaleStartingParam = addGrayScaleStartingParam();
                Params.RegisterInputParam(grayScaleStartingParam, 7);
            }
            else
            {
                // Connections are dropped before unregistering so no wire stays attached to a
                // removed input.
                grayScaleParam.RemoveAllSources();
                grayScaleStartingParam.RemoveAllSources();

                Params.UnregisterInputParameter(grayScaleParam, true);
                Params.UnregisterInputParameter(grayScaleStartingParam, true);

            }
            Params.OnParametersChanged();
            Message = MessageCreator(oParam);
            ExpireSolution(true);
        }

        /// <summary>
        /// Up and Down share one Hs input at slot 8. Clicking the active mode turns projection off
        /// and removes Hs. Switching from Down to Up keeps the input, because isHeavisideParamAdded
        /// is already true.
        /// </summary>
        private void MenuHeavisideUpFilter(Object Sender, EventArgs e)
        {
            if (oParam.IsHeavisideUp)
            {
                if (isHeavisideParamAdded)
                {
                    heavisideStepParam.RemoveAllSources();
                    Params.UnregisterInputParameter(heavisideStepParam, true);
                    isHeavisideParamAdded = false;
                }
                oParam.HeavisideType = tOposCore.HeavisideProjection.None;
            }
            else
            {
                if (!isHeavisideParamAdded)
                {
                    heavisideStepParam = addHeavisideStepParam();
                    Params.RegisterInputParam(heavisideStepParam, 8);
                    isHeavisideParamAdded = true;
                }
                oParam.HeavisideType = tOposCore.HeavisideProjection.Up;
            }
            Params.OnParametersChanged();
            ExpireSolution(true);
        }

        /// <summary>
        /// Mirror of the Up handler, ending with the Down projection. These two handlers do not
        /// refresh Message.
        /// </summary>
        private void MenuHeavisideDownFilter(Object Sender, EventArgs e)
        {
            if (oParam.IsHeavisideDown)
            {
                if (isHeavisideParamAdded)
                {
                    heavisideStepParam.RemoveAllSources();
                    Params.UnregisterInputParameter(heavisideStepParam, true);
                    isHeavisideParamAdded = false;
                }
                oParam.HeavisideType = tOposCore.HeavisideProjection.None;
            }
            else
            {
                if (!isHeavisideParamAdded)
                {
                    heavisideStepParam = addHeavisideStepParam();
                    Params.RegisterInputParam(heavisideStepParam, 8);
                    isHeavisideParamAdded = true;
                }
                oParam.HeavisideType = tOposCore.HeavisideProjection.Down;
            }
            Params.OnParametersChanged();
            ExpireSolution(true);
        }

        #region Save/Load Options
        /// <summary>
        /// Stores only the menu-driven modes, with enums saved as integers. The input list itself
        /// is written by base.Write. Key names must match those read in Read.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetInt32("SensitivityFilterType", (int)oParam.SensitivityyFilterType);
            writer.SetInt32("DensityFilterType", (int)oParam.DensityFilterType);
            writer.SetBoolean("GrayScaleFilter", oParam.UseGrayScaleFiltering);
            writer.SetInt32("HeavisideProjection", (int)oParam.HeavisideType);
            return base.Write(writer);
        }

        /// <summary>
        /// Restores the modes into oParam before base.Read restores the saved inputs. This way the
        /// menu ticks, Message and the Heaviside flag agree with the inputs that come back from the
        /// file.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            oParam.SensitivityyFilterType = (tOposCore.FilteringType)reader.GetInt32("SensitivityFilterType");
            oParam.DensityFilterType = (tOposCore.FilteringType)reader.GetInt32("DensityFilterType");
            oParam.UseGrayScaleFiltering = reader.GetBoolean("GrayScaleFilter");
            oParam.HeavisideType = (tOposCore.HeavisideProjection)reader.GetInt32("HeavisideProjection");
            // Any saved projection means an Hs input was saved too. Setting the flag stops a later
            // Up or Down click from adding a second one.
            if (oParam.HeavisideType != tOposCore.HeavisideProjection.None)
                isHeavisideParamAdded = true;
            Message = MessageCreator(oParam);
            return base.Read(reader);
        }

        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return tOpos.Properties.Resources.tOposOptiParam;
            }
        }

        /// <summary>
        /// Identifies this component type in saved files. Changing it would stop existing documents
        /// from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{30a92849-8387-4fdc-afab-4c0081e5cffe}"); }
        }


        #region IGH_VariableParameterComponent Interface

        /// <summary>
        /// Users cannot add inputs by zooming into the component. Inputs change only through the
        /// menu handlers above.
        /// </summary>
        bool IGH_VariableParameterComponent.CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        /// <summary>
        /// Removal through the zoomable interface is also refused, so the cached handles and the
        /// mode flags in oParam cannot drift out of step with the visible inputs.
        /// </summary>
        bool IGH_VariableParameterComponent.CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        bool IGH_VariableParameterComponent.DestroyParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        /// <summary>
        /// Rebinds each cached handle to the input that actually carries its nickname. After Read,
        /// the fields then point at the restored inputs, not at the instances built in the
        /// constructor, so the menu handlers unregister the right objects.
        /// </summary>
        void IGH_VariableParameterComponent.VariableParameterMaintenance()
        {
            for (int i = 4; i < Params.Input.Count; i++)
            {

                if (Params.Input[i].NickName == "Sr")
                    sensRadiusParam = Params.Input[i];
                if (Params.Input[i].NickName == "Dr")
                    densRadiusParam = Params.Input[i];
                if (Params.Input[i].NickName == "Gf")
                    grayScaleParam = Params.Input[i];
                if (Params.Input[i].NickName == "Gfs")
                    grayScaleStartingParam = Params.Input[i];
                if (Params.Input[i].NickName == "Hs")
                    heavisideStepParam = Params.Input[i];
            }
        }

        /// <summary>
        /// Never called in practice, since CanInsertParameter always returns false.
        /// </summary>
        IGH_Param IGH_VariableParameterComponent.CreateParameter(GH_ParameterSide side, int index)
        {
            return null;
        }

        #endregion
    }
}

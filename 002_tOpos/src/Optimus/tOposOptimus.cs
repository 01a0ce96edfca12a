/*
 * Drives an iterative density optimisation of a model through a small state machine held in the
 * state field. Each solution reads the model and creates an engine if none exists or the model was
 * refined. It moves to Reseting when Reset is true and applies solver and optimiser parameters. It
 * runs Setup for Initiating or Reseting, then optimises while Run is true. In live preview a
 * solution does one step and schedules the next; in final preview one call runs the whole
 * optimisation. Menu handlers change preview mode or solver type and force a reset, or smooth or
 * subdivide the model. switchRunToggle turns the Run toggle off when a run ends.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;

using tOposCore;
using tOposCore.Model;
using tOposCore.Solver;
using tOposCore.Optimus;
using tOpos.Properties;

namespace tOpos.Optimus
{
    public class tOposOptimus : GH_Component
    {
        /// <summary>
        /// True means live preview, with one step per solution; false means final preview. It is
        /// persisted with the document.
        /// </summary>
        private bool PreviewModeToggle;

        /// <summary>
        /// Solver choice passed to every Setup call. Changing it through the menu forces a reset.
        /// </summary>
        private SolverType sType;
        /// <summary>
        /// Menu handlers write this between solutions and SolveInstance reads it. A Reseting value
        /// set by a menu therefore survives until the reset step.
        /// </summary>
        private OptimusState state;

        /// <summary>
        /// Last values read from the Reset and Run inputs.
        /// </summary>
        private bool reset;
        private bool run;

        /// <summary>
        /// Filled from input 3, whose default is 0.5; MenuSubdivide uses it as its threshold.
        /// </summary>
        private double subThreshold;

        private ModelBase model;
        /// <summary>
        /// Engine tied to the current model. It is disposed and replaced whenever the model is
        /// refined or subdivided.
        /// </summary>
        private OptimusBase optimus;
        /// <summary>
        /// Both parameter sets are kept so menu handlers can call Setup and read VolumeFraction
        /// outside a solution.
        /// </summary>
        private OptiParameters oParam;
        private SolverParameters sParam;

        public tOposOptimus()
            : base("Optimus", "Optimus", "3D Topology Optimisation engine based on Bendsoe and Sigmund theorem using Optimality Criteria algorithm to update densities.", "tOpos", "Solvers")
        {
            this.sType = SolverType.Auto;
            this.state = OptimusState.Created;
            this.reset = true;
            this.run = false;
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model to optimise", GH_ParamAccess.item);
            pManager.AddGenericParameter("Analyser Parameters", "AP", "Parameters for analyser. Input is optional. If nothing is supplied, default parameters will be used.", GH_ParamAccess.item);
            pManager.AddGenericParameter("Optimus Parameters", "OP", "Parameters for optimiser. Input is optional. If nothing is supplied, default parameters will be used.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Subdivision Threshold", "St", "Subdivision Threshold for model refinement. All elements which densities are below this value will be deleted, rest will be subdivided.", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Reset", "Rs", "Reset optimisation. (Triggering this option will reset analysing engine, filtering values, density and deflection).", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Run", "R", "Stop/Run optimisation process.", GH_ParamAccess.item);
            // Model, Reset and Run must be supplied. The two parameter sets fall back to defaults,
            // and the threshold falls back to 0.5.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "", GH_ParamAccess.item);
            pManager.AddNumberParameter("Compliance", "C", "", GH_ParamAccess.list);
            pManager.AddGenericParameter("Performance", "P", "", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //getting input and changing state
            if (!DA.GetData<ModelBase>(0, ref this.model)) return;

            // A Refined model has a new element layout, so the old engine is disposed to free its
            // resources and a new one is created. Status is set to Subdivided so this rebuild
            // happens only once per refinement. A component without an engine yet builds one for
            // whatever model it gets.
            if (this.model.Status == ModelStatus.Refined || this.optimus == null)
            {
                if (this.optimus != null)
                {
                    this.optimus.Dispose();
                }
                this.optimus = OptimusBase.Create(this.model);
                this.model.Status = ModelStatus.Subdivided;
                this.model.IsReadyForOptimisation = false;
                this.state = OptimusState.Initiating;
            }

            DA.GetData<bool>(4, ref this.reset);
            // Reset only moves the state into Reseting from other states; a newly created engine
            // is set up anyway. While Reset stays true, every solution resets again, because each
            // solution ends in Ready or Running.
            if (this.state != OptimusState.Initiating && this.state != OptimusState.Reseting && this.reset)
            {
                this.state = OptimusState.Reseting;
            }

            // Solver parameters are applied only through Setup, so changes reach the engine at the
            // next initiation or reset.
            if (!DA.GetData<SolverParameters>(1, ref this.sParam))
            {
                this.sParam = new SolverParameters();
            }
            if (DA.GetData<OptiParameters>(2, ref this.oParam))
            {
                // During Initiating or Reseting the new values reach the engine through Setup
                // below, so they are not pushed here as well.
                if (this.state != OptimusState.Initiating && this.state != OptimusState.Reseting)
                {
                    this.optimus.UpdateParameters(this.oParam);
                }
            }
            else
            {
                this.oParam = new OptiParameters();
            }

            DA.GetData<double>(3, ref this.subThreshold);

            // A new engine is set up and node densities are computed once. The engine then waits
            // in Ready until Run is true.
            if (this.state == OptimusState.Initiating)
            {
                this.optimus.Setup(this.sType, this.sParam, this.oParam);
                this.model.ComputeNodeDensitiesWithBC(true);
                this.state = OptimusState.Ready;
                this.Message = this.MessageCreator(this.PreviewModeToggle);
            }

            if (this.state == OptimusState.Reseting)
            {
                this.optimus.Setup(this.sType, this.sParam, this.oParam);
                // Unlike the Initiating branch, this also resets the model's variables, so the
                // optimisation starts over on the same element layout.
                this.model.ResetVariables(true, true);
                this.model.ComputeNodeDensitiesWithBC(true);
                this.state = OptimusState.Ready;
            }

            DA.GetData<bool>(5, ref this.run);
            // Run overrides the state reached above: true means this solution optimises, false
            // leaves the engine in Ready.
            if (this.run)
            {
                this.state = OptimusState.Running;
            }
            else
            {
                this.state = OptimusState.Ready;
            }

            if (this.state == OptimusState.Running)
            {
                if (this.PreviewModeToggle)
                {
                    // In live preview each solution does one step. While that step returns true,
                    // the next solution is scheduled and expires the component, so the canvas
                    // redraws between iterations. When it returns false, the Run toggle is
                    // switched off.
                    if (this.optimus.OptimiseWithPreview())
                    {
                        // ExpireSolution(false) only marks the component as expired. The solution
                        // scheduled 1 ms later recomputes it and performs the next step.
                        this.OnPingDocument().ScheduleSolution(1, doc => this.ExpireSolution(false));
                    }
                    else
                    {
                        this.state = OptimusState.Ready;
                        this.switchRunToggle(false);
                    }
                }
                else
                {
                    // Optimise runs without redraws between steps. Run is then switched off so the
                    // next solution does not start the run again.
                    this.optimus.Optimise();
                    this.state = OptimusState.Ready;
                    this.switchRunToggle(false);
                }
                // Node densities are recomputed after any optimising so the output model reflects
                // the updated densities.
                this.model.ComputeNodeDensitiesWithBC(true);
            }
            // Refreshes the iteration count and mode shown under the component on every solution.
            this.Message = this.MessageCreator(this.PreviewModeToggle);

            //Output
            DA.SetData(0, this.model);
            // The model is output after the in-place updates above; compliance history and
            // performance come from the engine.
            DA.SetDataList(1,this.optimus.GetComplianceHistory());
            DA.SetData(2, this.optimus.Perf);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            this.PreviewModeToggle = reader.GetBoolean("optimisationPreviewMode");
            // The solver type is saved as its integer value and cast back, so saved documents
            // depend on the enum's numbering staying the same.
            this.sType = (SolverType)reader.GetInt32("solverType");
            return base.Read(reader);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("optimisationPreviewMode", this.PreviewModeToggle);
            writer.SetInt32("solverType", (Int32)this.sType);
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // Each pair of items is checked according to the current setting, so they read as
            // mutually exclusive choices.
            Menu_AppendItem(menu, "Final Preview",MenuFinalPreviewMode, true, !PreviewModeToggle);
            Menu_AppendItem(menu, "Live Preview", MenuIterPreviewMode, true, PreviewModeToggle);
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Auto", MenuAutoMode, true, SolverTypeExtension.IsAutoSolver(this.sType));
            Menu_AppendItem(menu, "PreAssemble Solver", MenuPreAssembleMode, true, SolverTypeExtension.IsPreAssembleSolver(this.sType));
            Menu_AppendItem(menu, "MatrixFree Solver", MenuMatrixFreeMode, true, SolverTypeExtension.IsMatrixFreeSolver(this.sType));
            Menu_AppendSeparator(menu);
            // Smooth and Subdivide use both the model and the engine, which exist only after a
            // solution has created the engine.
            Menu_AppendItem(menu, "Smooth", MenuSmooth, this.optimus != null);
            Menu_AppendItem(menu, "Subdivide", MenuSubdivide, this.optimus != null);
        }
        private void MenuSmooth(Object Sender, EventArgs e)
        {
            // Filters the stored model's densities in place and then re-solves. The state is not
            // changed, so this by itself triggers no reset.
            this.model.FilterDensities(tOposCore.FilteringType.Linear, 2f);
            this.model.CopyDataToHost(false, true, false);
            this.ExpireSolution(true);
        }
        private void MenuSubdivide(Object Sender, EventArgs e)
        {
            // Subdivides with the last threshold and the optimiser's volume fraction. The engine
            // is then replaced and set up because the element layout changed. There is no
            // ExpireSolution here: switchRunToggle expires any wired Run toggle, which recomputes
            // this component downstream.
            this.model.Subdivide(subThreshold, this.oParam.VolumeFraction);
            this.optimus.Dispose();
            this.optimus = OptimusBase.Create(this.model);
            this.optimus.Setup(this.sType, this.sParam, this.oParam);
            this.switchRunToggle(false);
        }
        private void MenuFinalPreviewMode(Object Sender, EventArgs e)
        {
            this.PreviewModeToggle = false;
            // Changing the preview mode forces a reset, so the optimisation restarts under the new
            // mode.
            this.state = OptimusState.Reseting;
            this.ExpireSolution(true);
        }
        private void MenuIterPreviewMode(Object Sender, EventArgs e)
        {
            this.PreviewModeToggle = true;
            this.state = OptimusState.Reseting;
            this.ExpireSolution(true);
        }

        private void MenuAutoMode(Object Sender, EventArgs e)
        {
            // Each solver choice forces a reset so that Setup runs again with the new solver type.
            this.state = OptimusState.Reseting;
            this.sType = SolverType.Auto;
            this.ExpireSolution(true);
        }
        private void MenuPreAssembleMode(Object Sender, EventArgs e)
        {
            this.state = OptimusState.Reseting;
            this.sType = SolverType.PreAssembly;
            this.ExpireSolution(true);
        }
        private void MenuMatrixFreeMode(Object Sender, EventArgs e)
        {
            this.state = OptimusState.Reseting;
            this.sType = SolverType.MatrixFree;
            this.ExpireSolution(true);
        }

        private void switchRunToggle(bool toggleState)
        {
            // Only GH_BooleanToggle sources on the Run input are changed; other sources are
            // skipped and keep their value.
            foreach (IGH_Param source in this.Params.Input[5].Sources)
            {
                Grasshopper.Kernel.Special.GH_BooleanToggle toggle = source as Grasshopper.Kernel.Special.GH_BooleanToggle;
                if (toggle == null)
                {
                    continue;
                }
                toggle.Value = toggleState;
                // Expiring the toggle recomputes it and everything downstream of it, including
                // this component.
                toggle.ExpireSolution(true);
            }

            // The state mirrors the toggle value so the code that follows sees the same choice.
            if (toggleState)
            { 
                this.state = OptimusState.Running;
            }
            else
            {
                this.state = OptimusState.Ready;
            }
        }
        /// <summary>
        /// Builds a three-line message: the iteration count, the preview mode and the solver type
        /// name. prevMode only selects the middle line, "Live Preview" or "Final Preview".
        /// </summary>
        private String MessageCreator(bool prevMode)
        {
            if (prevMode)
            {
                return "Iteration: " + this.optimus.OptIter + Environment.NewLine + "Live Preview" + Environment.NewLine + this.optimus.GetSolverType().ToString() + " Solver";
            }
            else
            {
                return "Iteration: " + this.optimus.OptIter + Environment.NewLine + "Final Preview" + Environment.NewLine + this.optimus.GetSolverType().ToString() + " Solver";
            }
        }

        /// <summary>
        /// Releases the engine's resources when the component is deleted. It is null if the
        /// component never solved a model.
        /// </summary>
        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            if (this.optimus != null)
            {
                this.optimus.Dispose();
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.tOposOpti;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{7252bec6-68cf-4a13-9990-e1cb16d4c8ce}"); }
        }
    }
}

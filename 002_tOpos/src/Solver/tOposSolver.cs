/*
 * Runs a structural analysis on a model inside a Grasshopper component. Each solve takes the model
 * and optional parameters, builds a solver for that model, configures it with the solver type
 * picked from the right-click menu and runs it. The same model object that came in is sent out,
 * along with the solver's performance data. The chosen solver type is kept in a field, shown as
 * menu checkmarks, and saved and restored with the document. The solver instance lives between
 * solves and is disposed when it is replaced or when the component leaves the document.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using tOpos.Solver;
using tOposCore.Solver;
using tOposCore.Model;

namespace tOpos.Solver
{
    public class tOposSolver : GH_Component
    {
        /// <summary>
        /// Set only from the menu handlers and Read; it starts as Auto and is stored in the file as
        /// an int.
        /// </summary>
        SolverType solverType;
        ModelBase model;
        /// <summary>
        /// Kept across solves so it can be disposed at the next solve or on removal.
        /// </summary>
        SolverBase solver;
        /// <summary>
        /// Starts as default parameters and is overwritten from the optional input on each solve.
        /// </summary>
        SolverParameters sParam;

        public tOposSolver()
            : base("Analyser", "Analyser",
                "Calculating model deflection based on acting Boundary Conditions",
                "tOpos", "Solvers")
        {
            solverType = SolverType.Auto;
            sParam = new SolverParameters();
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "Model to analyse (calculate deflection)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Analyser Parameters", "AP", "Parameters for analyser. Input is optional. If nothing is supplied, default parameters will be used.", GH_ParamAccess.item);
            // Marking the parameters input optional lets the component run with only a model wired
            // in.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "M", "", GH_ParamAccess.item);
            pManager.AddGenericParameter("Performance", "P", "", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a model nothing is output and no solver is created.
            if (!DA.GetData(0, ref model)) return;
            // When the optional parameters are missing, the default parameters are used.
            if (!DA.GetData(1, ref sParam)) sParam = new SolverParameters();
            model.ResetVariables(true, false);
            // The previous solver is disposed before it is replaced; the last one is disposed
            // when the component is removed.
            if (solver != null) solver.Dispose();
            solver = SolverBase.Create(model);
            solver.Setup(solverType, sParam);
            solver.Solve();
            // Shows under the component the type that the solver reports after setup.
            this.Message = solver.GetSolverType.ToString();
            DA.SetData(0, model);
            // A single Perf object is set on this list output; the Performance component reads it
            // as one item.
            DA.SetData(1, solver.Perf);
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The last argument ticks each entry whose check on the current solverType holds.
            Menu_AppendItem(menu, "Auto", MenuAutoMode, true, solverType.IsAutoSolver());
            Menu_AppendItem(menu, "PreAssemble Solver", MenuPreAssembleMode, true, solverType.IsPreAssembleSolver());
            Menu_AppendItem(menu, "MatrixFree Solver", MenuMatrixFreeMode, true, solverType.IsMatrixFreeSolver());
        }

        /// <summary>
        /// Each handler stores its type and expires the solution, so SolveInstance builds a new
        /// solver with that type straight away.
        /// </summary>
        protected void MenuAutoMode(Object Sender, EventArgs e)
        {
            solverType = SolverType.Auto;
            this.ExpireSolution(true);
        }

        protected void MenuPreAssembleMode(Object Sender, EventArgs e)
        {
            solverType = SolverType.PreAssembly;
            this.ExpireSolution(true);
        }

        protected void MenuMatrixFreeMode(Object Sender, EventArgs e)
        {
            solverType = SolverType.MatrixFree;
            this.ExpireSolution(true);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Read and Write use the same key and an int cast, so the enum's numeric values must
            // stay stable for saved files to reopen with the same choice.
            solverType = (SolverType)reader.GetInt32("solverType");
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetInt32("solverType", (int)solverType);
            return base.Write(writer);
        }

        public override void RemovedFromDocument(GH_Document document)
        {
            base.RemovedFromDocument(document);
            if (solver != null)
            {
                solver.Dispose();
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return tOpos.Properties.Resources.tOposAnal; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{c710b59a-4bcc-4d97-80f4-74271ab49d12}"); }
        }
    }
}

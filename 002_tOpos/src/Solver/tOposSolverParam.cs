/*
 * Packs an iteration limit and a tolerance into a SolverParameters object for the Analyser
 * component's optional parameters input.
 */
using System;
using Grasshopper.Kernel;
using tOposCore.Solver;

namespace tOpos.Solver
{
    public class tOposSolverParam : GH_Component
    {
        public tOposSolverParam()
            : base("Analyser Parameters", "AParam",
                "Advance parameters for Analyser engine.",
                "tOpos", "Solvers")
        {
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
            // The registered defaults, 4000 iterations and tolerance 0.001, are used when the
            // inputs are left unwired.
            pManager.AddIntegerParameter("Iterations", "I", "Maximal number of iterations to estimate solution (Number depends on problem size. 2000-5000 iterations will cover most problems)", GH_ParamAccess.item, 4000);
            pManager.AddNumberParameter("Tolerance", "T", "If particular tolerance will be reached, calculation will be terminated. If model size is in meter, tolerance 0.001 will return deflection values accurate to millimetres.", GH_ParamAccess.item, 0.001);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Analyser Parameters", "AP", "Parameters for Analyser.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These starting values stay only if GetData finds nothing, for example on an empty
            // wire; otherwise the input or its registered default replaces them.
            int maxIter = 0;
            double tol = 0.01;
            DA.GetData(0, ref maxIter);
            DA.GetData(1, ref tol);
            // A new SolverParameters is built from the two values on every solve.
            DA.SetData(0, new SolverParameters(maxIter, tol));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return tOpos.Properties.Resources.tOposAnalParam; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{f5fcfdc9-d2dd-42cd-9e90-579e7c5b3497}"); }
        }
    }
}

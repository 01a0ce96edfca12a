/*
 * Unpacks a Performance object into Grasshopper outputs. The main events and each sub-performance
 * are written as parallel trees of printed lines, event names and times. The main data goes in
 * branch {0} and sub-performance i in branch {i+1}. Memory estimates are printed in a unit cycled
 * from the right-click menu, and solver statistics become one branch per entry. With no input an
 * error is shown and nothing is output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Windows.Forms;
using tOposCore.Utilities;
using tOposCore.Solver;

namespace tOpos
{
    public class tOposPerformance : GH_Component
    {
        /// <summary>
        /// Starts at megabytes and is passed to PrintMemory; memSwitch cycles it.
        /// </summary>
        MemoryUnits units;
        public tOposPerformance()
            : base("Performance", "Perf",
                "Performance and Memory information for tOpos components.",
                "tOpos", "Benchmarking")
        {
            this.units = MemoryUnits.megabytes;
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Item access, so there is one Performance object per solve, such as the Perf set by
            // the Analyser component.
            pManager.AddGenericParameter("Performance", "P", "Data from tOpos system", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Total Data", "TD", "Performance result (times) with description", GH_ParamAccess.tree);
            pManager.AddTextParameter("Events Names", "E", "Performance result description", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Times", "T", "Performance result (times) without description", GH_ParamAccess.tree);
            pManager.AddTextParameter("Memory", "M", "Memory estimation for tOpos system. Units can be switched in context menu", GH_ParamAccess.list);
            pManager.AddTextParameter("Solver", "S", "IF component connected to Solver or Optimus, detail information about solver will be generated", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Performance performance = null;
            DA.GetData(0, ref performance);
            // A missing input leaves performance null and leads to the error branch.
            if (performance != null)
            {
                GH_Structure<GH_String> perfTree = new GH_Structure<GH_String>();
                GH_Structure<GH_String> perfString = new GH_Structure<GH_String>();
                GH_Structure<GH_Number> perfTime = new GH_Structure<GH_Number>();

                // PrintAll, EventNames and Times are read by the same index, so all three must
                // hold one entry per event.
                List<string> printSingle = performance.PrintAll();
                List<string> descSingle = performance.EventNames;
                List<double> timeSingle = performance.Times;

                //Append all data to main branch
                for (int i = 0; i < performance.EventNames.Count; i++)
                {
                    // Append without a path puts these items in the first branch, {0}, of each
                    // empty structure.
                    perfTree.Append(new GH_String(printSingle[i]));
                    perfString.Append(new GH_String(performance.EventNames[i]));
                    perfTime.Append(new GH_Number(performance.Times[i]));
                }
                if (performance.IsSubPerfUsed) //If there is data, save it. It's meant to be one level, but i can be many level in future.
                {
                    for (int i = 0; i < performance.SubPerf.Count; i++)
                    {
                        // Sub-performances start at branch {1}, so branch {0} stays the main list;
                        // for example, two sub-performances land in {1} and {2}.
                        GH_Path path = new GH_Path(i + 1);
                        printSingle = performance.SubPerf[i].PrintAll();
                        descSingle = performance.SubPerf[i].EventNames;
                        timeSingle = performance.SubPerf[i].Times;
                        // Here descSingle sets the count, and printSingle and timeSingle are read
                        // by the same j.
                        for (int j = 0; j < descSingle.Count; j++)
                        {
                            perfTree.Insert(new GH_String(printSingle[j]), path, j);
                            perfString.Insert(new GH_String(descSingle[j]), path, j);
                            perfTime.Insert(new GH_Number(timeSingle[j]), path, j);
                        }
                    }
                }

                DA.SetDataTree(0, perfTree);
                DA.SetDataTree(1, perfString);
                DA.SetDataTree(2, perfTime);
                // Memory is output only when the Performance carries a memory record; otherwise M
                // stays empty.
                if (performance.Memory != null)
                    DA.SetDataList(3, performance.Memory.PrintMemory(units));
                // The Solver output is filled only when at least one statistic exists, and each
                // PrintResult list goes to branch {i}.
                if (performance.SolverStat.Count > 0)
                {
                    GH_Structure<GH_String> perfs = new GH_Structure<GH_String>();
                    for (int i = 0; i < performance.SolverStat.Count; i++)
                    {
                        GH_Path path = new GH_Path(i);
                        List<string> perfData = performance.SolverStat[i].PrintResult();
                        for (int j = 0; j < perfData.Count; j++)
                        {
                            perfs.Insert(new GH_String(perfData[j]), path, j);
                        }
                    }
                    DA.SetDataTree(4, perfs);
                } //End of IF (SolverStat)
            } //End of IF (performance)
            else
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No performance Data...");
            }
        } //End of SolveInstance

        #region MenuSubroutines

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendItem(menu, "Memory B=>kB=>MB", memSwitch, true);
        }

        void memSwitch(object sender, EventArgs e)
        {
            // Steps through MemoryUnits in enum order and wraps to 0 after megabytes, then expires
            // so the memory lines are printed again in the new unit.
            units++;
            if (units > MemoryUnits.megabytes) units = 0;
            this.ExpireSolution(true);
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get { return tOpos.Properties.Resources.tOposPerf; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{d3bb176b-137e-46c3-bc2f-6f90b9fb9b8f}"); }
        }
    }
}

/*
 * Times the GPU reduction across thread and block settings. For each array length it fills a host
 * array and copies it into a device buffer. Then, for each Threads entry paired with the Blocks
 * entry at the same index, it runs the reduction, waits for the device and records the sum and
 * elapsed time. Each level adds a header line plus one line per pair to the text output, and one
 * sum and one time per pair. CoreGPU is initialised on the highest-GFLOPS device only when no
 * context exists yet.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using ManagedCuda;
using System.Diagnostics;
using tOposCore;

namespace tOpos
{
    public class tOposReductionTestGPU : GH_Component
    {
        public tOposReductionTestGPU()
            : base("GPUReductionTest", "GPUReduTest",
                "Testing best setup for GPU based reduction: Threads and Block sizes",
                "tOpos", "Benchmarking")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Levels", "L", "Length of summation array per test", GH_ParamAccess.list);
            // Unlike the general reduction test, Num has no registered default here.
            pManager.AddNumberParameter("Num", "N", "Number to add. If 0, numbers in array will be add in sequence 0+1+2+3...+N, where N i length of array based on Level param.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Threads", "T", "Number of threads per block for kernel", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Blocks", "B", "Number of blocks per grid for kernel", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Perf", "P", "Performance result (times) with description", GH_ParamAccess.list);
            pManager.AddNumberParameter("Sum", "S", "Summation results", GH_ParamAccess.list);
            pManager.AddNumberParameter("Time", "T", "Performance result (times) without description", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!CoreGPU.IsInitialised)
                CoreGPU.InitCuda(CudaContext.GetMaxGflopsDeviceId());

            List<int> levels = new List<int>();
            List<int> threads = new List<int>();
            List<int> blocks = new List<int>();
            double number = 1.0;
            DA.GetDataList(0, levels);
            DA.GetData(1, ref number);
            // Converted to float to fill the float array that the reduction works on.
            float num = Convert.ToSingle(number);
            DA.GetDataList(2, threads);
            DA.GetDataList(3, blocks);
            
            int vecLength;
            Stopwatch stopwatch = new Stopwatch();

            List<string> perfData = new List<string>();
            List<double> perfTime = new List<double>();
            List<float> sumData = new List<float>();

            stopwatch.Start();
            for (int i = 0; i < levels.Count; i++)
            {
                vecLength = levels[i];
                
                float[] hVec = new float[vecLength];
                // With Num 0 the array is 1, 2, ..., N; for a level of 3 each pair's sum should
                // read 6.
                if (number == 0)
                    for (int j = 0; j < vecLength; j++) hVec[j] = (j + 1);
                else
                    for (int j = 0; j < vecLength; j++) hVec[j] = num;

                // One device buffer per level, shared by every threads and blocks pair.
                CudaDeviceVariable<float> dVec = new CudaDeviceVariable<float>(hVec.Length);
                try
                {
                    dVec.CopyToDevice(hVec);
                
                    perfData.Add("Iteration :" + i + " Array Size :" + vecLength);
                
                    // Threads and Blocks are paired by index. Blocks must be at least as long as
                    // Threads, or blocks[j] throws; the device buffer is freed either way.
                    for (int j = 0; j < threads.Count; j++)
                    {
                        stopwatch.Restart();
                        sumData.Add(CoreGPU.ReductionGPU(dVec, threads[j], blocks[j]));
                        // Synchronize waits for queued device work to finish, so the measured span
                        // ends only after the device is idle.
                        CoreGPU.Ctx.Synchronize();
                        double time = stopwatch.Elapsed.TotalMilliseconds;
                        // Each line names its pair and time, so the text lines after the header
                        // follow the same order as perfTime and sumData.
                        perfData.Add("GPU t:" + threads[j] + " B:" + blocks[j] + " Time:" + time);
                        perfTime.Add(time);
                    } //end of for

                    stopwatch.Stop();
                    stopwatch.Reset();
                }
                finally
                {
                    dVec.Dispose();
                }
            } //end of for

            // Outputs are set once after all levels, so an exception in any level leaves all three
            // unset.
            DA.SetDataList(0, perfData);
            DA.SetDataList(1, sumData);
            DA.SetDataList(2, perfTime);
        } //end of solve

        protected override System.Drawing.Bitmap Icon
        {
            get { return tOpos.Properties.Resources.tOposReductionGPU; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{ce477bea-7a6b-416e-8ac6-e5a1aeefff24}"); }
        }
    }
}

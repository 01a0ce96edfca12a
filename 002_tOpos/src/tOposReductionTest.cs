/*
 * Benchmarks summing a float array. For each requested length it fills a host array and copies it
 * into a device buffer. It then times serial, Kahan, LINQ and PLINQ sums on the CPU and a GPU
 * reduction with 256 threads and 128 blocks. Each level adds one header line and five timed lines
 * to the text output, plus five sums and five times. CoreGPU is initialised on the highest-GFLOPS
 * device when no context exists yet.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using ManagedCuda;
using System.Diagnostics;
using tOposCore;

namespace tOpos
{
    public class tOposReductionTest : GH_Component
    {
        public tOposReductionTest()
            : base("General Reduction Test", "ReduTest",
                "Comparison between different reduction algorithms including CPU serial, parallel and GPU implementation",
                "tOpos", "Benchmarking")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Levels", "L", "Length of summation array per test", GH_ParamAccess.list);
            pManager.AddNumberParameter("Num", "N", "Number to add. If 0, numbers in array will be add in sequence 0+1+2+3...+N, where N i length of array based on Level param.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Perf", "P", "Performance result (times) with description" ,GH_ParamAccess.list);
            pManager.AddNumberParameter("Sum", "S", "Summation results" , GH_ParamAccess.list);
            pManager.AddNumberParameter("Time", "T", "Performance result (times) without description", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If a context was already created elsewhere, its device is used instead.
            if (!CoreGPU.IsInitialised)
                CoreGPU.InitCuda(CudaContext.GetMaxGflopsDeviceId());

            List<int> levels = new List<int>();
            // The registered default for Num is 0, so an unwired input gives the sequence mode;
            // this 1.0 stays only when GetData finds nothing.
            double number = 1.0;
            DA.GetDataList(0, levels);
            DA.GetData(1, ref number);
            // Converted to float to fill the float array that every reduction works on.
            float num = Convert.ToSingle(number);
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
                // The zero test uses the double input. With zero the array holds 1, 2, ..., N; for
                // a level of 4 that is 1+2+3+4, so each of the five sums should read 10.
                if (number == 0)
                    for (int j = 0; j < vecLength; j++) hVec[j] = (j + 1);
                else
                    for (int j = 0; j < vecLength; j++) hVec[j] = num;

                // The buffer is sized to the host array and filled once per level, before any
                // measured span starts.
                CudaDeviceVariable<float> dVec = new CudaDeviceVariable<float>(hVec.Length);
                dVec.CopyToDevice(hVec);

                perfData.Add("Iteration :" + i + " Array Size :" + vecLength);
                
                //CPU-Serial
                stopwatch.Restart();
                // Each measurement restarts the stopwatch right before its call and reads Elapsed
                // right after, so one span covers one reduction.
                sumData.Add(CoreCPU.Reduction(ReductionMode.Serial, hVec)); //Measure time for specific case manually
                double time = stopwatch.Elapsed.TotalMilliseconds;
                perfData.Add("CPU SERIAL: " + time);
                perfTime.Add(time);
                
                //CPU-Kahan
                stopwatch.Restart();
                sumData.Add(CoreCPU.Reduction(ReductionMode.Kahan, hVec));
                time = stopwatch.Elapsed.TotalMilliseconds;
                perfData.Add("CPU KAHAN: " + time);
                perfTime.Add(time);

                //CPU-LINQ
                stopwatch.Restart();
                sumData.Add(CoreCPU.Reduction(ReductionMode.LINQ, hVec));
                time = stopwatch.Elapsed.TotalMilliseconds;
                perfData.Add("CPU LINQ: " + time);
                perfTime.Add(time);

                //CPU-PLINQ
                stopwatch.Restart();
                sumData.Add(CoreCPU.Reduction(ReductionMode.PLINQ, hVec));
                time = stopwatch.Elapsed.TotalMilliseconds;
                perfData.Add("CPU PLINQ: " + time);
                perfTime.Add(time);
                
                //GPU
                stopwatch.Restart();
                // The GPU sum reads dVec, so it runs on data already copied to the device.
                sumData.Add(CoreGPU.ReductionGPU(dVec, 256, 128));
                time = stopwatch.Elapsed.TotalMilliseconds;
                perfData.Add("GPU (t:256; B:128): " + time);
                perfTime.Add(time);

                stopwatch.Restart();

                stopwatch.Stop();
                stopwatch.Reset();
                // Disposed per level, so each level's device memory is released before the next
                // level allocates.
                dVec.Dispose();
            } //end of for

            DA.SetDataList(0, perfData);
            // sumData holds five values per level in the order serial, Kahan, LINQ, PLINQ, GPU,
            // matching the order of perfTime.
            DA.SetDataList(1, sumData);
            DA.SetDataList(2, perfTime);
        } //End of SolveInstance

        protected override System.Drawing.Bitmap Icon
        {
            get { return tOpos.Properties.Resources.tOposReduction; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{48f507dc-98e2-4785-808e-d31395545661}"); }
        }
    }
}

using System;
using System.Collections.Generic;
using ManagedCuda;
using ManagedCuda.VectorTypes;
using ManagedCuda.CudaBlas;
using ManagedCuda.CudaSparse;
using ManagedCuda.BasicTypes;
using tOposCore.Utilities;

using System.Reflection;


using System.Management;

namespace tOposCore
{
    /// <summary>
    /// GPU Core of tOpos library. Provide all necessary CUDA functionality for program like GPU context, GPU memory management, initialization of specific kernels, launching kernels and other.
    /// </summary>
    public static class CoreGPU
    {
        #region Fields

        public static Dictionary<int, CudaDeviceProperties> DeviceProperties;
        /// <summary>
        /// Information about current using device.
        /// </summary>
        public static CudaDeviceProperties CurrentDevice;
        /// <summary>
        /// Context of current device. Contain basic information about currnetly used GPU. Necessary for most of kernels works.
        /// </summary>
        public static CudaContext Ctx;
        public static CudaBlas Blas;
        public static CudaSparseContext Sparse;
        public static Performance Perf;
        /// <summary>
        /// Indicates if core is inicialised.
        /// </summary>
        static bool isInisialised = false;
        static bool popUpWindowsShown = false;

        /// <summary>
        /// List of all GPUs form the system.  Each element is array of string where first data is manifacurrer, second is model, trird is driver version.
        /// Information searching from WMI is faster, than using CUDA drivers.
        /// </summary>
        private static List<string[]> systemDeviceData;

        /// <summary>
        /// Matrix-vector product combine with nonlinear filtering.
        /// </summary>
        static CudaKernel matVecProduct = null;
        static CudaKernel stiffnessAssembly = null;
        static CudaKernel stiffnessUpdate = null;

        static CudaKernel elementCompliance = null;
        static CudaKernel reductionKernel = null;
        static CudaKernel optimalCriteriaKernel = null;
        static CudaKernel optimalCriteriaKernelwithGrayScaleFilter = null;
        static CudaKernel vecVecSubKernel = null;
        static CudaKernel vecVecMultKernel = null;
        static CudaKernel fixedDensitiesKernel = null;

        static CudaKernel stressElementCenter = null;
        static CudaKernel stressNodes = null;
        static CudaKernel principalStress = null;

        //Filter
        static CudaKernel linearFilterKernel = null;
        static CudaKernel gaussianFilterKernel = null;
        static CudaKernel weightedLinearFilterKernel = null;
        static CudaKernel weightedGaussianFilterKernel = null;
        static CudaKernel heavisideUpStepKernel = null;
        static CudaKernel heavisideDownStepKernel = null;

        /// <summary>
        /// Block size used by solver kernels.
        /// </summary>
        static dim3 cgBlockSize = new dim3(256);
        static dim3 compilanceBlockSize = new dim3(256);
        static dim3 ocBlockSize = new dim3(512);
        static dim3 vecVevBlockSize = new dim3(512);
        static dim3 filtersBlockSize;




        static string kernelsNamespace = "tOposCore.Kernels";

        public static bool IsInitialised
        {
            get { return isInisialised; }
        }
        /// <summary>
        /// Return number of CUDA compatible device
        /// </summary>
        public static int DeviceCount
        {
            // This counts only compatible devices collected by the static constructor, not every
            // CUDA device.
            get { return DeviceProperties.Count; }
        }

        #endregion Fields

        #region Constructors
        static CoreGPU()
        {
            DeviceProperties = new Dictionary<int, CudaDeviceProperties>();

            // CUDA is queried only if WMI reports an NVIDIA adapter, so machines without one never
            // touch the CUDA driver here. In that case DeviceProperties stays empty and
            // DeviceCount is 0.
            if (queryGpuDevices())
            {
                for (int i = 0; i < CudaContext.GetDeviceCount(); i++)
                {
                    // Keys are CUDA device ordinals. Devices below compute capability 3 are left
                    // out, so the keys may skip numbers.
                    if (isDeviceCompatible(i)){ DeviceProperties.Add(i, CudaContext.GetDeviceInfo(i));   }
                }
            }
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Initialize and context and basic CUDA library and kernels.
        /// </summary>
        /// <param name="deviceId"></param>
        public static void InitCuda(int deviceId)
        {
            // With no compatible device, this call shows the explanatory pop-up once and InitCuda
            // returns without creating anything.
            if (IsAnyDeviceCompatible())
            {
                Perf = new Performance("CUDA CONTEXT");
                Perf.StartMeasuring();
                // If the requested device is incompatible, nothing is created and IsInitialised
                // stays false, with no message and no exception.
                if (isDeviceCompatible(deviceId))
                {
                    Perf.AddSeparator("Initializing CUDA");
                    CurrentDevice = CudaContext.GetDeviceInfo(deviceId);

                    // The context must exist before any kernel is loaded, because every loadKernel
                    // overload calls Ctx.LoadKernelPTX.
                    Ctx = new CudaContext(deviceId);
                    Perf.AddEvent("Creating CudaContext");
                    // BLAS and sparse handles are created after the context, so they bind to it.
                    Blas = new CudaBlas();
                    Perf.AddEvent("Creating BLAS");
                    Sparse = new CudaSparseContext();
                    Perf.AddEvent("Creating SPARSE");

                    #region Solver Kernels
                    matVecProduct = loadKernel("SolverKernels_x64.ptx", "MVPv2", cgBlockSize);
                    stiffnessAssembly = loadKernel("SolverKernels_x64.ptx", "AssemblerV2", cgBlockSize);
                    stiffnessUpdate = loadKernel("SolverKernels_x64.ptx", "UpdaterV2", cgBlockSize);
                    Perf.AddEvent("Loading Solver Kernels");
                    #endregion

                    #region OptimizationKernels
                    elementCompliance = loadKernel("ElementCompliance_x64.ptx", "ElementCompliance", compilanceBlockSize);

                    optimalCriteriaKernel = loadKernel("OC_x64.ptx", "OC", ocBlockSize);
                    optimalCriteriaKernelwithGrayScaleFilter = loadKernel("OC_x64.ptx", "OCwithGrayScaleFitler", ocBlockSize);

                    fixedDensitiesKernel = loadKernel("OC_x64.ptx", "FixedDensities", compilanceBlockSize);
                    Perf.AddEvent("Loading Optimization Kernels");
                    #endregion

                    #region Vector-Vector Operation
                    vecVecSubKernel = loadKernel("VecVecSub_x64.ptx", "VecVecSub", vecVevBlockSize);
                    vecVecMultKernel = loadKernel("VecVecSub_x64.ptx", "VecVecMult", vecVevBlockSize);
                    #endregion

                    #region Stress Analysis
                    stressElementCenter = loadKernel("Stress_x64.ptx", "StressAtElementCenters", compilanceBlockSize);
                    stressNodes = loadKernel("Stress_x64.ptx", "StressAtNodes", compilanceBlockSize);
                    principalStress = loadKernel("Stress_x64.ptx", "eigenVectorEngine", compilanceBlockSize);
                    #endregion

                    #region Filtering
                    // The filter kernels are stored in CoreGPU fields and loaded through the same
                    // context, so this must stay after Ctx is created.
                    Filter.InitiliseFilterKernels();
                    Perf.AddEvent("Loading Filter Kernels");
                    #endregion

                    #region General Pourpose Kernels

                    // No block size is set here. ReductionGPU sets block, grid and shared memory
                    // on every call.
                    reductionKernel = loadKernel("Reduction_x64.ptx", "Reduce");

                    Perf.AddEvent("Loading General Purpose Kernels");
                    #endregion
                    
                    Perf.StopAll();
                    // This flag is set only after every kernel has loaded. An exception from a
                    // missing resource leaves it false.
                    isInisialised = true;
                }
            }
        }

        #region Windows Messages
        /// <summary>
        /// Check System to find a CUDA-capable GPU.
        /// This function doesn't use CUDA API.
        /// </summary>
        /// <returns></returns>
        public static bool IsAnyDeviceCompatible()
        {
            // The pop-up is suppressed after the first time, but false is still returned on every
            // call.
            if (DeviceCount > 0) { return true; }
            else {
                if (!popUpWindowsShown) popUpWindow();                     
                return false;
            }
        }

        /// <summary>
        /// Generate pop-up windows with information in case of CUDA-capable GPU is not detected.
        /// </summary>
        private static void popUpWindow()
        {
            string commonMessage = "Due to tOpos cannot detect any compatible CUDA device, it will switch to work on CPU only. " +
                "All GPU functionality will be disabled.";

            
            // Each adapter gets exactly one explanation, checked in the order manufacturer, model,
            // driver. Only the first problem found is reported.
            if(systemDeviceData.Count > 1)
            {
                string message = "tOpos detect on your system multiple GPUs, but none of it meets tOpos requirements" + Environment.NewLine + Environment.NewLine;
                int gpuCounter = 0;
                foreach(var d in systemDeviceData)
                {
                    message += "GPU_" + gpuCounter + " : " + d[1] + Environment.NewLine;

                    if (isManufacurereProblem(d))
                    { message += manufacurereProblem(d) + Environment.NewLine; }                    
                    else if(isModelProblem(d))
                    { message += modelProblem(d) + Environment.NewLine; }                    
                    else if(isDriverProblem(d))
                    { message += driverProblem(d) + Environment.NewLine; }
                    else { message += "I dont know why tOpos is not working. Sorry :)"; }

                    message += Environment.NewLine+ Environment.NewLine;
                    gpuCounter++;
                }

                message = message + Environment.NewLine + commonMessage;
                System.Windows.Forms.MessageBox.Show(message, "Multiple GPU detected. None is compatible device!", System.Windows.Forms.MessageBoxButtons.OK);
            }
            else if (systemDeviceData.Count == 1)
            {
                string message = "tOpos detect on your system one GPU, but it not fulfil tOpos requirements" + Environment.NewLine + Environment.NewLine;
                 message += "GPU_1 : " + systemDeviceData[0][1] + Environment.NewLine;
                if (isManufacurereProblem(systemDeviceData[0]))
                { message += manufacurereProblem(systemDeviceData[0]) + Environment.NewLine; }
                else if (isModelProblem(systemDeviceData[0]))
                { message += modelProblem(systemDeviceData[0]) + Environment.NewLine; }
                else if (isDriverProblem(systemDeviceData[0]))
                { message += driverProblem(systemDeviceData[0]) + Environment.NewLine;}
                else { message += "I dont know why tOpos is not working. Sorry :)"; }

                message = message + Environment.NewLine + commonMessage;
                System.Windows.Forms.MessageBox.Show(message, "Single GPU detected. But is not compatible device!", System.Windows.Forms.MessageBoxButtons.OK);
            }
            else
            {
                // An empty systemDeviceData means WMI returned no video controller at all.
                System.Windows.Forms.MessageBox.Show("TOTAL ERROR. NO GPU DETECTED" + Environment.NewLine + commonMessage, "TOTAL ERROR!", System.Windows.Forms.MessageBoxButtons.OK);
            }

            // The flag is set after any of the three branches, so the user sees at most one
            // message per process.
            popUpWindowsShown = true;

        }

        /// <summary>
        /// Return true if a problem with the GPU manufacturer is found.
        /// </summary>
        /// <param name="currentDeviceData"></param>
        /// <returns></returns>
        private static bool isManufacurereProblem(string[] currentDeviceData)
        {
            if(currentDeviceData[0] != "NVIDIA")
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// Return information why tOpos not able to use GPU in case of problem with GPU manufacurer.
        /// </summary>
        /// <param name="currentDeviceData"></param>
        /// <returns></returns>
        private static string manufacurereProblem(string[] currentDeviceData)
        {
            return "Your graphic card need to be NVIDIA based GPU. Currently your GPU is made by " + currentDeviceData[0] + " and is not fully compatible with tOpos";
        }

        /// <summary>
        /// Return true in case of GPU is older than basic CUDA disign.
        /// </summary>
        /// <param name="currentDeviceData"></param>
        /// <returns></returns>
        private static bool isModelProblem(string[] currentDeviceData)
        {
            // getDeviceComputeCapabaility returns 0.0 when no CUDA device has this name. An
            // unmatched adapter is therefore reported as too old.
            if (getDeviceComputeCapabaility(currentDeviceData[1]).Major < 3)
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// Return information why GPU is incompatible with tOpos. Standard problem is a lower CUDA Compute Capability than 3.0.
        /// </summary>
        /// <param name="currentDeviceData"></param>
        /// <returns></returns>
        private static string modelProblem(string[] currentDeviceData)
        {
            return "Great! You have NVIDIA graphic card, but this model is too old :)" + Environment.NewLine +
                "tOpos require GPU with CUDA Compute Capability at least " +  "3.0." + Environment.NewLine +
                "Currently this GPU is " + getDeviceComputeCapabaility(currentDeviceData[1]).ToString() + "cc only. Upgrade your graphic card.";
        }

        /// <summary>
        /// Return true in case of problem with driver detection (usually too old drivers).
        /// </summary>
        /// <param name="currentDeviceData"></param>
        /// <returns></returns>
        private static bool isDriverProblem(string[] currentDeviceData)
        {
            // Parsing uses the invariant culture so that "388.13" reads the same under a
            // decimal-comma locale. A non-numeric string throws FormatException from inside the
            // pop-up.
            if (float.Parse(currentDeviceData[2], System.Globalization.CultureInfo.InvariantCulture) < 375.61)
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// Return information why GPU is incompatible with tOpos. Standard problem is a older driver version. 
        /// </summary>
        /// <param name="currentDeviceData"></param>
        /// <returns></returns>
        private static string driverProblem(string[] currentDeviceData)
        {
            return "Great! You have NVIDIA graphic card, but it's look like your drivers are too old." + Environment.NewLine +
                "tOpos require drivers at least " + "375.61" + Environment.NewLine +
                "Currently your drivers version is " + currentDeviceData[2] + ". Please upgrde drivers" +
                " from NVIDIA website and try one more time lunching tOpos";
        }
        #endregion Windows Messages

        /// <summary>
        /// Dispose any existing GPU object and free GPU memory.
        /// </summary>
        public static void Dispose()
        {
            // The BLAS and sparse handles are released before the context they were created in.
            // Each field is tested for null, so this also works when InitCuda never ran.
            if (Blas != null) { Blas.Dispose(); }
            if (Sparse != null) { Sparse.Dispose(); }
            if (Ctx != null) { Ctx.Dispose(); }
        }

        /// <summary>
        /// Reloading all CUDA context and dump all alocated existing memory.
        /// </summary>
        /// <param name="deviceId"></param>
        public static void Reset(int deviceId)
        {
            // After the context is disposed, every loaded kernel and every device buffer from it
            // is invalid. InitCuda reloads all kernels into the new context.
            Dispose();
            InitCuda(deviceId);
        }

        /// <summary>
        /// Track availability of 3.0 or higher compute capability of certain device.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        private static bool isDeviceCompatible(int deviceId)
        {
            // The threshold of major version 3 must match the text in modelProblem and the Major <
            // 3 test in isModelProblem.
            if (CudaContext.GetDeviceComputeCapability(deviceId).Major >= 3) { return true; }
            else { return false; }
        }

        /// <summary>
        /// Return device compuet compability by using with Device Name as arguments.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        private static Version getDeviceComputeCapabaility(string deviceName)
        {
            // 0.0 is the result when no CUDA device name equals deviceName. The comparison is
            // exact string equality with the WMI VideoProcessor name.
            Version cc = new Version(0, 0);

            int cudaDeviceCount = CudaContext.GetDeviceCount();
            for (int i = 0; i < cudaDeviceCount; i++)
            {
                // The first device with a matching name wins. Identical cards share one answer.
                if(CudaContext.GetDeviceName(i) == deviceName)
                {
                    cc = CudaContext.GetDeviceComputeCapability(i);
                    break;
                }
            }

            return cc;
        }

        /// <summary>
        /// Return Id of certain device won if its CUDA compatible and is highest GFLOPS value on list of all devices on system.
        /// </summary>
        /// <returns></returns>
        public static int GetBestCompatibleDeviceId()
        {
            if (DeviceCount > 0)
            {
                // The fastest CUDA device is checked for compatibility. If it fails, -1 is
                // returned even when a slower compatible device exists.
                if (isDeviceCompatible(CudaContext.GetMaxGflopsDeviceId()))
                {
                    return CudaContext.GetMaxGflopsDeviceId();
                }
                else { return -1; }
            }
            else { return -1; }
        }

        /// <summary>
        /// Search the system for all GPU and put the necessary data it graphic card list.
        /// This function using WMI, WQL and ManagementObjectSearcher from System.Management.
        /// </summary>
        /// <returns>True if minimum one NVIDIA GPU was detected on system.</returns>
        private static bool queryGpuDevices()
        {
            bool deviceFound = false;

            System.Management.ManagementObjectSearcher searcher = 
                new System.Management.ManagementObjectSearcher("select * from Win32_VideoController");

            if (searcher != null)
            {
                // Every video controller is recorded, NVIDIA or not, so the pop-up can explain
                // each adapter.
                systemDeviceData = new List<string[]>();

                foreach (ManagementObject obj in searcher.Get())
                {
                    string[] data = new string[3];

                    // Only this exact "NVIDIA" string counts as a match here and in
                    // isManufacurereProblem.
                    // A property the adapter leaves unset reads as an empty string.
                    data[0] = Convert.ToString(obj.GetPropertyValue("AdapterCompatibility"));
                    data[1] = Convert.ToString(obj.GetPropertyValue("VideoProcessor"));
                    // WMI reports the driver as a four-part Windows version. The last five digits
                    // become the familiar NVIDIA number. Example: "23.21.13.8813" gives the
                    // digits "2321138813", whose last five "38813" read "388.13". A version of
                    // fewer than five digits, as on a basic or virtual adapter, is kept as it is.
                    string driver = Convert.ToString(obj.GetPropertyValue("DriverVersion")).Replace(".", "");
                    data[2] = driver.Length >= 5 ? driver.Substring(driver.Length - 5).Insert(3, ".") : driver;

                    systemDeviceData.Add(data);
                    
                    // The result only reports whether an NVIDIA adapter exists. Compute capability
                    // is checked separately through CUDA.
                    if(data[0] == "NVIDIA") { deviceFound = true; }
                }
            }
            return deviceFound;
        }

        /// <summary>
        /// Initialize all kernels responsible for solving state. 
        /// This process include inicialization of constant variable Ke matrix and loading PTX codes with CUDA kernels.
        /// </summary>
        /// <param name="model"></param>
        public static void InitalizeSolverKernels(Model.ModelGPU model)
        {

            // "Ke" is a constant symbol in each loaded module, so it is set separately on every
            // kernel that reads it. Call this after InitCuda and before the first solver or
            // compliance run. After Reset it must be called again.
            matVecProduct.SetConstantVariable("Ke", model.ElementStiffnessMatrix.KeReSingle);
            stiffnessAssembly.SetConstantVariable("Ke", model.ElementStiffnessMatrix.KeReSingle);
            stiffnessUpdate.SetConstantVariable("Ke", model.ElementStiffnessMatrix.KeReSingle);

            // The compliance kernel takes KeSingle, while the three solver kernels take
            // KeReSingle.
            elementCompliance.SetConstantVariable("Ke", model.ElementStiffnessMatrix.KeSingle);
        }

        #region Kernels LOAD
        /// <summary>
        /// Load kernel from PTX compiled .DLL source file.
        /// </summary>
        /// <param name="kernelFileName"></param>
        /// <param name="kernelName"></param>
        /// <returns></returns>
        private static CudaKernel loadKernel(string kernelFileName, string kernelName)
        {
            // Example resource name: "tOposCore.Kernels.Filters_x64.ptx". The PTX must be embedded
            // in this assembly under that exact name.
            var resourceName = kernelsNamespace + "." + kernelFileName;
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            // A missing resource aborts the whole InitCuda sequence partway through.
            if (stream == null) throw new ArgumentException("Kernel not found in resources.");

            return Ctx.LoadKernelPTX(stream, kernelName);
        }

        /// <summary>
        /// Load kernel from PTX compiled .DLL source file with specific Block Size.
        /// </summary>
        /// <param name="kernelFileName"></param>
        /// <param name="kernelName"></param>
        /// <param name="blockSize"></param>
        /// <returns></returns>
        private static CudaKernel loadKernel(string kernelFileName, string kernelName, dim3 blockSize)
        {
            var resourceName = kernelsNamespace + "." + kernelFileName;
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            if (stream == null) throw new ArgumentException("Kernel not found in resources.");

            var ker = Ctx.LoadKernelPTX(stream, kernelName);
            // The block size is fixed at load time. Each launch later adapts only the grid through
            // setLinearGridSize.
            ker.BlockDimensions = blockSize;
            
            return ker;
        }

        /// <summary>
        /// Load kernel from PTX compiled .DLL source file with specific Block Size and predict lenght of kernel Grid.
        /// The lenght of the grid (number of block) it is important in case of work where a part of calculation 
        /// realize on local Shared memory.
        /// </summary>
        /// <param name="kernelFileName"></param>
        /// <param name="kernelName"></param>
        /// <param name="blockSize"></param>
        /// <param name="gridLenght"></param>
        /// <returns></returns>
        private static CudaKernel loadKernel(string kernelFileName, string kernelName, dim3 blockSize, int gridLenght)
        { 
            var resourceName = kernelsNamespace + "." + kernelFileName;           
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
           
            if (stream == null) throw new ArgumentException("Kernel not found in resources.");

            var ker = Ctx.LoadKernelPTX(stream, kernelName);
            ker.BlockDimensions = blockSize;

            uint blockTotalDim = blockSize.x * blockSize.y;
            // Ceiling division so the last partial block is still launched. Example: gridLenght
            // 1000 with 256 threads gives 4 blocks.
            dim3 blks = new dim3((uint)(gridLenght + blockTotalDim - 1) / blockTotalDim);
            ker.GridDimensions = blks;

            return ker;
        }

        /// <summary>
        /// Change grid and block size of kernel to match certain data size. Block size is not changed and refers to
        /// the block size assigned to a kernel during loading. If Block size is NULL the kernel block size remain unchanged,
        /// therefore this method is responsible only for changng grid size to manach our data size.
        /// </summary>
        /// <param name="kernel"></param>
        /// <param name="N"></param>
        private static void setLinearGridSize(CudaKernel kernel, int N)
        {
            // Only x and y of the block are counted, and z is ignored. Example: N = 1000 with a
            // 256-wide block gives (1000 + 255) / 256 = 4 blocks, 1024 threads, and the last 24
            // threads fall past N. N = 0 gives a grid of 0 blocks.
            uint blockTotalDim = kernel.BlockDimensions.x * kernel.BlockDimensions.y;
            dim3 blks = new dim3((uint)(N + blockTotalDim - 1) / blockTotalDim);
            kernel.GridDimensions = blks;
        }

        /// <summary>
        /// Change grid and block size of kernel to match certain data size and certain block size.
        /// </summary>
        /// <param name="kernel"></param>
        /// <param name="N"></param>
        private static void setThreadBlockSize(CudaKernel kernel, dim3 blockSize, int N)
        {
            // This overwrites the block size chosen at load time for every later launch of this
            // kernel.
            kernel.BlockDimensions = blockSize;

            uint blockTotalDim = kernel.BlockDimensions.x * kernel.BlockDimensions.y;
            dim3 blks = new dim3((uint)(N + blockTotalDim - 1) / blockTotalDim);
            kernel.GridDimensions = blks;
        }

        #endregion Kernels LOAD

        /// <summary>
        /// Return List of all loaded CUDA kernels with basic information about grid size, block size, used registers and so on.
        /// 
        /// </summary>
        /// <returns></returns>
        public static List<string[]> GenerateAllKernelStatisticData()
        {
            // The list must name every kernel field. A kernel that is still null, as before
            // InitCuda, makes generateKernelStatisticData throw.
            return new List<string[]>(20){
                generateKernelStatisticData(matVecProduct),
                generateKernelStatisticData(stiffnessAssembly),
                generateKernelStatisticData(stiffnessUpdate),

                generateKernelStatisticData(elementCompliance),
                generateKernelStatisticData(reductionKernel),
                generateKernelStatisticData(optimalCriteriaKernel),
                generateKernelStatisticData(optimalCriteriaKernelwithGrayScaleFilter),
                generateKernelStatisticData(vecVecSubKernel),
                generateKernelStatisticData(vecVecMultKernel),
                generateKernelStatisticData(fixedDensitiesKernel),

                generateKernelStatisticData(stressElementCenter),
                generateKernelStatisticData(stressNodes),
                generateKernelStatisticData(principalStress),

                generateKernelStatisticData(linearFilterKernel),
                generateKernelStatisticData(gaussianFilterKernel),
                generateKernelStatisticData(weightedLinearFilterKernel),
                generateKernelStatisticData(weightedGaussianFilterKernel),
                generateKernelStatisticData(heavisideUpStepKernel),
                generateKernelStatisticData(heavisideDownStepKernel),
            };

        }

        /// <summary>
        /// Return a string data array with detail information about certain kernel.
        /// </summary>
        /// <param name="kernel"></param>
        /// <returns></returns>
        private static string[] generateKernelStatisticData(CudaKernel kernel)
        {
            // The occupancy queries go to the driver, so this needs a live context.
            return new string[]
            {
                string.Format("Name: {0}", kernel.KernelName),
                string.Format("Grid Size: {0};Block Size: {1}", kernel.GridDimensions, kernel.BlockDimensions),
                string.Format("Registers: {0}", kernel.Registers),
                string.Format("Local: {0}", kernel.LocalMemory),
                string.Format("Shared Memory: {0}", kernel.SharedMemory),
                string.Format("Constant Memory: {0}", kernel.ConstMemory),
                string.Format("Max Potential BlockSize: {0}", kernel.GetOccupancyMaxPotentialBlockSize().blockSize),
                string.Format("Max Active Blocks Per Multiprocessor: {0}", kernel.GetOccupancyMaxActiveBlocksPerMultiprocessor()),
            };
        }

        /// <summary>
        /// Reduction operation to calculated sum of all value inside vector. Reduction will be launched on the CPU if number of vector element is lower than 40 000.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static float Reduction(CudaDeviceVariable<float> vector)
        {
            if(vector.Size > 40000)
            { return ReductionGPU(vector, 256, 128); }
            else
            { return CoreCPU.Reduction((float[])vector); }
        }

        /// <summary>
        /// Reduction operation to calculated sum of all value inside vector. Reduction will be launched on the CPU if number of vector element is lower than 40 000.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static float Reduction(float[] vector)
        {
            // The host array is copied to the device before the size test, so both branches must
            // dispose the copy before returning.
            var devVector = (CudaDeviceVariable<float>)vector;
            if (vector.Length > 40000)
            {
                float result = ReductionGPU(devVector, 256, 128);
                devVector.Dispose();
                return result;
            }
            else
            { devVector.Dispose(); return CoreCPU.Reduction(vector); }
        }

        /// <summary>
        /// This following reduction algorithm is from CUDA Reduction SDK. 
        /// It used a coalescing based algorithm that take advatnages of reduction on GPU memory.
        /// This memory type like all GPU memory structure has much higher bandwidth than standard RAM memory.
        /// 
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="maxThread"></param>
        /// <param name="maxBlock"></param>
        /// <returns></returns>
        public static float ReductionGPU(CudaDeviceVariable<float> vector, int maxThread, int maxBlock)
        {
            // threads is fixed at maxThread. Only the block count adapts to the vector length.
            int blocks = 0;
            int threads = maxThread;

            // Example: 100000 elements with 256 threads gives (100000 + 511) / 512 = 196 blocks,
            // capped at maxBlock = 128.
            getReductionBlockThread((int)vector.Size, maxThread, maxBlock, ref blocks);

            reductionKernel.BlockDimensions = new dim3(threads);
            reductionKernel.GridDimensions = new dim3(blocks);
            // One float of shared memory per thread, e.g. 256 * 4 = 1024 bytes, holds the in-block
            // partial sums.
            reductionKernel.DynamicSharedMemory = reductionKernel.BlockDimensions.x * sizeof(float);

            // The kernel writes one partial sum per block. The final sum over those `blocks`
            // values is done on the host below.
            var tempRes = new CudaDeviceVariable<float>(blocks);

            reductionKernel.Run(vector.DevicePointer, tempRes.DevicePointer, (uint)vector.Size);

            float[] sums = new float[blocks];
            tempRes.CopyToHost(sums);
            tempRes.Dispose();

            float allSums = 0;
            for(int i =0; i < blocks; i++)
            { allSums = allSums + sums[i];}

            return allSums;
        }

        /// <summary>
        /// Adaptation rule for reduction algorithm on GPU where work with array with to many element and there is
        /// need for a grid with lot of blocks.
        /// </summary>
        /// <param name="N"></param>
        /// <param name="thread"></param>
        /// <param name="maxBlock"></param>
        /// <param name="block"></param>
        private static void getReductionBlockThread(int N, int thread, int maxBlock, ref int block)
        {
            // Ceiling division by twice the block width, so each thread covers two elements.
            // Example: N = 1000 and thread = 256 gives (1000 + 511) / 512 = 2 blocks.
            int blocks = (N + (thread * 2 - 1)) / (thread * 2);
            block = Math.Min(maxBlock, blocks);
        }

        /// <summary>
        /// Matrix free Matrix-vector product combine with necessary filtering.
        /// </summary>
        /// <param name="sparse"></param>
        /// <param name="model"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="pExp"></param>
        public static float SmvMatrixFreev2(this CudaSparseContext sparse, Model.ModelGPU model, CudaDeviceVariable<float> x, CudaDeviceVariable<float> y, float pExp)
        {
            // One thread per node, because the matrix-free product gathers each node's row from
            // adjacent nodes and elements.
            setLinearGridSize(matVecProduct, model.Nodes.Count);
            return matVecProduct.Run(
                model.Nodes.Geometry.d_AdjacentNodeId.DevicePointer,
                model.Nodes.Geometry.d_AdjacentElementId.DevicePointer,
                model.Elements.d_PhysicalDensity.DevicePointer,
                y.DevicePointer, x.DevicePointer, model.Nodes.Count, pExp, Model.Parameters.Material.YoungUnitSingle, Model.Parameters.Material.EminSingle);
        }
        
        /// <summary>
        /// Assembly Global stiffness matrix.
        /// There are many global stiffness matrices with different penalty exponents.
        /// </summary>
        /// <param name="sparse"></param>
        /// <param name="model"></param>
        /// <param name="globalStiffnessMatrix"></param>
        /// <param name="pExp"></param>
        /// <returns></returns>
        public static float CsrAssemblerV2(this CudaSparseContext sparse, Model.ModelGPU model, SparseMatrixGPU<float> globalStiffnessMatrix, float pExp)
        {
            // One thread per node, writing into a CSR structure that must already match the node
            // adjacency.
            setLinearGridSize(stiffnessAssembly, model.Nodes.Count);
            return stiffnessAssembly.Run(globalStiffnessMatrix.Val.DevicePointer, globalStiffnessMatrix.RowPtr.DevicePointer, globalStiffnessMatrix.ColInd.DevicePointer,
                model.Nodes.Geometry.d_AdjacentNodeId.DevicePointer,
                model.Nodes.Geometry.d_AdjacentElementId.DevicePointer,
                model.Elements.d_PhysicalDensity.DevicePointer,
                model.Nodes.Count, pExp, Model.Parameters.Material.YoungUnitSingle, Model.Parameters.Material.EminSingle);
        }
        
        /// <summary>
        /// Update value of sparse Global stiffness matrix.
        /// </summary>
        /// <param name="sparse"></param>
        /// <param name="model"></param>
        /// <param name="globalStiffnessMatrix"></param>
        /// <param name="pExp"></param>
        /// <returns></returns>
        public static float CsrUpdaterV2(this CudaSparseContext sparse, Model.ModelGPU model, SparseMatrixGPU<float> globalStiffnessMatrix, float pExp)
        {
            // Only values are rewritten. RowPtr is passed, but no column indices, so the sparsity
            // pattern from assembly must be unchanged.
            setLinearGridSize(stiffnessUpdate, model.Nodes.Count);
            return stiffnessUpdate.Run(globalStiffnessMatrix.Val.DevicePointer, globalStiffnessMatrix.RowPtr.DevicePointer,
                model.Nodes.Geometry.d_AdjacentNodeId.DevicePointer,
                model.Nodes.Geometry.d_AdjacentElementId.DevicePointer,
                model.Elements.d_PhysicalDensity.DevicePointer,
                model.Nodes.Count, pExp, Model.Parameters.Material.YoungUnitSingle, Model.Parameters.Material.EminSingle); ;
        }








        /// <summary>
        /// axpy subtract operation between two vector where vector x = {a1, a2, ...}, vector y = {b1, b2, ...} 
        /// is (a1 - b1) o (a2 - b2) o ...
        /// </summary>
        /// <param name="blas"></param>
        /// <param name="alpha"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static float Axsy(this CudaBlas blas, float alpha, CudaDeviceVariable<float> x, CudaDeviceVariable<float> y)
        {
            // Equal lengths are required. Otherwise an exception is thrown before any launch.
            if (x.Size == y.Size)
            {
                setLinearGridSize(vecVecSubKernel, (int)y.Size);
                return vecVecSubKernel.Run(alpha, x.DevicePointer, y.DevicePointer, y.Size);
            }
            else { throw new InvalidOperationException("Vectors not Equal"); }
        }

        /// <summary>
        /// axpy multiplication operation between two vector where vector x = {a1, a2, ...}, vector y = {b1, b2, ...} 
        /// is (a1 * b1) o (a2 * b2) o ...
        /// </summary>
        /// <param name="blas"></param>
        /// <param name="alpha"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static float Axmy(this CudaBlas blas, float alpha, CudaDeviceVariable<float> x, CudaDeviceVariable<float> y)
        {
            // Same length rule as Axsy, with the grid sized from x.
            if (x.Size == y.Size)
            {
                setLinearGridSize(vecVecMultKernel, (int)x.Size);
                return vecVecMultKernel.Run(alpha, x.DevicePointer, y.DevicePointer, y.Size);
            }
            else { throw new InvalidOperationException("Vectors not Equal"); }
        }

        /// <summary>
        /// Update current element densities based on Optimalizaition Criteria and values of element sensitivities.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="newDensities"></param>
        /// <param name="minDensity"></param>
        /// <param name="midLimit"></param>
        /// <param name="move"></param>
        /// <param name="q"></param>
        public static void OptimalityCriteriaUpdate(Model.ModelGPU model, CudaDeviceVariable<float> newDensities, float minDensity, float midLimit, float move, float q)
        {
            // One thread per element. Only the gray-scale variant of the OC kernel is launched
            // here.
            setLinearGridSize(optimalCriteriaKernelwithGrayScaleFilter, model.Elements.Count);            
            optimalCriteriaKernelwithGrayScaleFilter.Run(model.Elements.d_Sensitivity.DevicePointer, model.Elements.d_Density.DevicePointer,
               newDensities.DevicePointer, minDensity, move, midLimit, model.Elements.Geometry.VolumeSingle, q, model.Elements.Count);
        }

        /// <summary>
        /// Update values of fixed elemental densities on each iteration.
        /// </summary>
        /// <param name="model"></param>
        public static void FixedDensityUpdate(Model.ModelGPU model)
        {
            // The grid is sized by the number of fixed entries, not by the element count. The
            // kernel writes fixed values into d_Density at the indices in d_FixedId.
            setLinearGridSize(fixedDensitiesKernel, model.BoundaryProperties.FixedDensities.Length);
            fixedDensitiesKernel.Run(model.Elements.d_Density.DevicePointer,
                model.BoundaryProperties.d_FixedDensities.DevicePointer, model.BoundaryProperties.d_FixedId.DevicePointer,
                model.BoundaryProperties.FixedDensities.Length);
        }

        /// <summary>
        /// Calculate compliance and element sensitivies.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="penalityExponent"></param>
        public static void Compliance(Model.ModelGPU model, double penalityExponent)
        {
            // One thread per element. This fills both the per-element compliance and the
            // sensitivity buffers.
            setLinearGridSize(elementCompliance, model.Elements.Count);
            elementCompliance.Run(model.Elements.d_Compliance.DevicePointer, model.Elements.d_Sensitivity.DevicePointer, model.Nodes.d_Deflection.DevicePointer,
                model.Elements.d_PhysicalDensity.DevicePointer, model.Elements.Geometry.d_NodeIdPerElement.DevicePointer,
                model.Elements.Count, (float)penalityExponent, Model.Parameters.Material.Emin, model.Mat.YoungSingle);
        }

        /// <summary>
        /// Return stress components (6 x ElementCount) calculated in every element center.
        /// Values are stored continously as a single array.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static float[] VectorsAtAllElementCenter(Model.ModelGPU model)
        {
            // 6 stress components per element. Example: 1000 elements need 6000 floats.
            var stress = new CudaDeviceVariable<float>(model.Elements.Count * 6);

            // The constitutive matrix is set on every call, so a change to the material is picked
            // up without reinitialising.
            stressElementCenter.SetConstantVariable("constitutivMatrix", model.Mat.ConstitutiveMatrixElementsSingle);

            setLinearGridSize(stressElementCenter, model.Elements.Count);

            stressElementCenter.Run(stress.DevicePointer, model.Nodes.d_Deflection.DevicePointer, model.Elements.Geometry.d_NodeIdPerElement.DevicePointer,
                model.Elements.d_Density.DevicePointer, model.Elements.Count);

            // The cast copies to the host before the device buffer is released.
            var ret = (float[])stress;
            stress.Dispose();
            return ret;
        }

        /// <summary>
        /// Calculate principal values and directions based on eigenvalue decomposition of stress tensor in certain element center.
        /// Eigenvectors are continously store in device memory as (ElementCount x 3 x 3) elements array eg.
        /// eigenVector for element 1 y component values = eigenVector_array[0], eigenVector_array[3], eigenVector_array[6] etc.
        /// EigenValues are stored as (ElementCount x 3) element vector eg. eigenvalue_array[0], eigenvalue_array[1].
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static void PrincipalStress(Model.ModelGPU model, ref float[] eigenVectors, ref float[] eigenValues)
        {
            // Buffer sizes: 6 per element for stress, 3 for eigenvalues, and 9 for the 3x3
            // eigenvectors.
            var stress = new CudaDeviceVariable<float>(model.Elements.Count * 6);
            var eigenval = new CudaDeviceVariable<float>(model.Elements.Count * 3);
            var eigenvec = new CudaDeviceVariable<float>(model.Elements.Count * 3 * 3);

            stressElementCenter.SetConstantVariable("constitutivMatrix", model.Mat.ConstitutiveMatrixElementsSingle);

            setLinearGridSize(stressElementCenter, model.Elements.Count);
            stressElementCenter.Run(stress.DevicePointer, model.Nodes.d_Deflection.DevicePointer, model.Elements.Geometry.d_NodeIdPerElement.DevicePointer, model.Elements.d_Density.DevicePointer, model.Elements.Count);
            setLinearGridSize(principalStress, model.Elements.Count);
            principalStress.Run(stress.DevicePointer, eigenvec.DevicePointer, eigenval.DevicePointer, model.Elements.Count);

            // Eigenvectors and eigenvalues are returned through the ref arrays. The stress values
            // are copied back but not returned.
            var tmp = (float[])stress; stress.Dispose();
            eigenVectors = (float[])eigenvec;
            eigenValues = (float[])eigenval;

            eigenvec.Dispose(); eigenval.Dispose();

        }

        /// <summary>
        /// Calculate stress tensor values in all nodes and return all stress component as (6 x NodeCount) vector. 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static float[] AvarageVectorsAtNodes(Model.ModelGPU model)
        {
           // 6 components per node. The per-node kernel gathers from adjacent elements, so it
           // needs both counts.
           var stress = new CudaDeviceVariable<float>(model.Nodes.Count * 6);
           
            // Shape function derivatives and the constitutive matrix are uploaded before each
            // launch.
            stressNodes.SetConstantVariable("perNodedSf", Model.Parameters.Hex.DerivedShapeFunction.Local(false));
            stressNodes.SetConstantVariable("constitutivMatrix", model.Mat.ConstitutiveMatrixElementsSingle);

            setLinearGridSize(stressNodes, model.Nodes.Count);

            stressNodes.Run(stress.DevicePointer, model.Nodes.d_Deflection.DevicePointer, model.Elements.Geometry.d_NodeIdPerElement.DevicePointer,
                model.Nodes.Geometry.d_AdjacentElementId.DevicePointer, model.Nodes.Count, model.Elements.Count);

            var ret = (float[])stress;
            stress.Dispose();
            return ret;
        }

        /// <summary>
        /// GPU nonlinear filtering.
        /// Kernel block size is constant equal 256 and grid size is adapeted to number of element in certain model.
        /// </summary>
        public static class Filter
        {

            /// <summary>
            /// Static constructor.
            /// </summary>
            static Filter()
            {

            }

            /// <summary>
            /// Initialisze all filtering kernel, called during CUDA initialization.
            /// </summary>
            internal static void InitiliseFilterKernels()
            {
                // Every filter kernel shares a 256-thread block.
                filtersBlockSize = new dim3(256);
                linearFilterKernel = loadKernel("Filters_x64.ptx", "LinearFilter", filtersBlockSize);
                gaussianFilterKernel = loadKernel("Filters_x64.ptx", "GaussianFilter", filtersBlockSize);
                weightedLinearFilterKernel = loadKernel("Filters_x64.ptx", "WeightedLinearFilter", filtersBlockSize);
                weightedGaussianFilterKernel = loadKernel("Filters_x64.ptx", "WeightedGaussianFilter", filtersBlockSize);

                heavisideUpStepKernel = loadKernel("Filters_x64.ptx", "HeavisideUpStep", filtersBlockSize);
                heavisideDownStepKernel = loadKernel("Filters_x64.ptx", "HeavisideDownStep", filtersBlockSize);
            }

            /// <summary>
            /// Weighted self nonlinear filtering specified by type.
            /// </summary>
            public static void WeightedSelf(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, float radius)
            {

                // A new neighbourhood matrix is built on every call. The precalculated overloads
                // avoid this cost.
                var H = new SparseMatrixGPU<float>(model.Elements.Geometry.RelationMatrix(radius));
                var intermediateValues = new CudaDeviceVariable<float>(model.Elements.Count);

                // radius is given in element sizes. Example: radius 1.5 and element size 2 give
                // rmin = 3.
                float rmin = radius * model.Elements.Geometry.SizeFloat;

                switch (filterType)
                {
                    case FilteringType.Linear:
                        setLinearGridSize(linearFilterKernel, model.Elements.Count);

                        // A snapshot of the input is kept, so the kernel reads unmodified values
                        // while it overwrites targetVector in place.
                        intermediateValues.CopyToDevice(targetVector);
                        linearFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, rmin,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        setLinearGridSize(gaussianFilterKernel, model.Elements.Count);

                        intermediateValues.CopyToDevice(targetVector);
                        // The Gaussian kernel receives rmin / 3. Example: rmin 3 gives 1.
                        gaussianFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, rmin / 3f,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        // Temporary device buffers are released before the throw, so an unknown
                        // type does not leak them.
                        H.Dispose(); intermediateValues.Dispose();
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");

                }
                H.Dispose(); intermediateValues.Dispose();
            }

            /// <summary>
            /// Precalculated Weighted self nonlinear filtering specified by type.
            /// </summary>
            public static void WeightedSelf(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, SparseMatrixGPU<float> H, float radius)
            {
                // A null matrix means no filtering, and the vector is left untouched.
                if (H == null) return;
                var intermediateValues = new CudaDeviceVariable<float>(model.Elements.Count);
                // A snapshot is taken before the switch, so an unknown type still copies and then
                // throws.
                intermediateValues.CopyToDevice(targetVector);

                float rmin = radius * model.Elements.Geometry.SizeFloat;

                switch (filterType)
                {
                    case FilteringType.Linear:
                        setLinearGridSize(linearFilterKernel, model.Elements.Count);

                        linearFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, rmin,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        setLinearGridSize(gaussianFilterKernel, model.Elements.Count);

                        gaussianFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, rmin / 3f,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        intermediateValues.Dispose();
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");


                }
                intermediateValues.Dispose();
            }

            /// <summary>
            /// Weighted nonlinear filtering specified by type.
            /// </summary>
            public static void Weighted(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, CudaDeviceVariable<float> baseVector, float radius)
            {

                // Input and output are separate vectors, so no snapshot is needed.
                var H = new SparseMatrixGPU<float>(model.Elements.Geometry.RelationMatrix(radius));
                float rmin = radius * model.Elements.Geometry.SizeFloat;

                switch (filterType)
                {
                    case FilteringType.Linear:
                        setLinearGridSize(linearFilterKernel, model.Elements.Count);

                        linearFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, rmin,
                                   H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        setLinearGridSize(gaussianFilterKernel, model.Elements.Count);

                        gaussianFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, rmin / 3f,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        H.Dispose();
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");


                }
                H.Dispose();
            }

            /// <summary>
            /// Precalculated Weighted nonlinear filtering specified by type.
            /// </summary>
            public static void Weighted(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, CudaDeviceVariable<float> baseVector, SparseMatrixGPU<float> H, float radius)
            {
                // This returns silently on null H, without filtering.
                if (H == null) return;
                float rmin = radius * model.Elements.Geometry.SizeFloat;

                switch (filterType)
                {
                    case FilteringType.Linear:
                        CoreGPU.setLinearGridSize(linearFilterKernel, model.Elements.Count);

                        linearFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, rmin,
                                   H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        CoreGPU.setLinearGridSize(gaussianFilterKernel, model.Elements.Count);

                        gaussianFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, rmin / 3f,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");
                }
            }




            /// <summary>
            /// Weighted self nonlinear filtering specified by type with an additional vector to use in element weitghts of calculation.
            /// </summary>
            public static void AdditionalyWeightedSelf(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, CudaDeviceVariable<float> additionalVector, float radius)
            {
                // The additional vector only weights the neighbours. targetVector is still
                // snapshotted before being overwritten.
                var H = new SparseMatrixGPU<float>(model.Elements.Geometry.RelationMatrix(radius));
                var intermediateValues = new CudaDeviceVariable<float>(model.Elements.Count);

                intermediateValues.CopyToDevice(targetVector);
                float rmin = radius * model.Elements.Geometry.SizeFloat;

                switch (filterType)
                {
                    case FilteringType.Linear:
                        setLinearGridSize(weightedLinearFilterKernel, model.Elements.Count);

                        weightedLinearFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, additionalVector.DevicePointer, rmin,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        setLinearGridSize(weightedGaussianFilterKernel, model.Elements.Count);

                        weightedGaussianFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, additionalVector.DevicePointer, rmin / 3f,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        H.Dispose(); intermediateValues.Dispose();
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");

                }
                H.Dispose(); intermediateValues.Dispose();
            }

            /// <summary>
            /// Precalculated Weighted self nonlinear filtering specified by type with an additional vector to use in element weitghts of calculation.
            /// </summary>
            public static void AdditionalyWeightedSelf(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, CudaDeviceVariable<float> additionalVector, SparseMatrixGPU<float> H, float radius)
            {
                // This returns silently on null H.
                if (H == null) return;
                var intermediateValues = new CudaDeviceVariable<float>(model.Elements.Count);
                float rmin = radius * model.Elements.Geometry.SizeFloat;

                intermediateValues.CopyToDevice(targetVector);
                switch (filterType)
                {
                    case FilteringType.Linear:
                        setLinearGridSize(weightedLinearFilterKernel, model.Elements.Count);

                        weightedLinearFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, additionalVector.DevicePointer, rmin,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        setLinearGridSize(weightedGaussianFilterKernel, model.Elements.Count);

                        weightedGaussianFilterKernel.Run(targetVector.DevicePointer, intermediateValues.DevicePointer, additionalVector.DevicePointer, rmin / 3f,
                            H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        intermediateValues.Dispose();
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");
                }
                intermediateValues.Dispose();
            }

            /// <summary>
            /// Weighted nonlinear filtering specified by type with an additional vector to use in element weitghts of calculation.
            /// </summary>
            public static void AdditionalyWeighted(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, CudaDeviceVariable<float> baseVector, CudaDeviceVariable<float> additionalVector, float radius)
            {
                // This variant builds and releases its own neighbourhood matrix for each call.
                var H = new SparseMatrixGPU<float>(model.Elements.Geometry.RelationMatrix(radius));
                float rmin = radius * model.Elements.Geometry.SizeFloat;

                switch (filterType)
                {
                    case FilteringType.Linear:
                        setLinearGridSize(weightedLinearFilterKernel, model.Elements.Count);

                        weightedLinearFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, additionalVector.DevicePointer, rmin,
                                  H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        setLinearGridSize(weightedGaussianFilterKernel, model.Elements.Count);

                        weightedGaussianFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, additionalVector.DevicePointer, rmin / 3f,
                         H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        H.Dispose();
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");


                }
                H.Dispose();
            }

            /// <summary>
            /// Precalculated Weighted nonlinear filtering specified by type with an additional vector to use in element weitghts of calculation.
            /// </summary>
            public static void AdditionalyWeighted(FilteringType filterType, Model.ModelGPU model, CudaDeviceVariable<float> targetVector, CudaDeviceVariable<float> baseVector, CudaDeviceVariable<float> additionalVector, SparseMatrixGPU<float> H, float radius)
            {
                // This returns silently on null H.
                if (H == null) return;
                float rmin = radius * model.Elements.Geometry.SizeFloat;

                switch (filterType)
                {
                    case FilteringType.Linear:
                        CoreGPU.setLinearGridSize(weightedLinearFilterKernel, model.Elements.Count);

                        weightedLinearFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, additionalVector.DevicePointer, rmin,
                                  H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        CoreGPU.setLinearGridSize(weightedGaussianFilterKernel, model.Elements.Count);

                        weightedGaussianFilterKernel.Run(targetVector.DevicePointer, baseVector.DevicePointer, additionalVector.DevicePointer, rmin / 3f,
                         H.Val.DevicePointer, H.ColInd.DevicePointer, H.RowPtr.DevicePointer, model.Elements.Count);
                        break;
                    default:
                        throw new System.NotImplementedException("Wrong Filter Type or Type doesn't exist.");
                }
            }
























            /// <summary>
            /// Density Heaviside Fitler Series. Step value motify the sharpness of falling curve how the densities are generated
            /// </summary>
            /// <param name="model"></param>
            /// <param name="step"></param>
            public static void DensityHeavisideUpFilter(Model.ModelGPU model, int step)
            {
                setLinearGridSize(heavisideUpStepKernel, model.Elements.Count);
                // This reads d_Density and writes d_PhysicalDensity. The count comes from the host
                // Density array, which must match Elements.Count.
                heavisideUpStepKernel.Run(model.Elements.d_PhysicalDensity.DevicePointer, model.Elements.d_Density.DevicePointer, (float)step, model.Elements.Density.Length);
            }

            /// <summary>
            /// Self variant of Heaviside Fitler Series. Step value motify the sharpness of falling curve how the densities are generated
            /// </summary>
            /// <param name="model"></param>
            /// <param name="step"></param>
            public static void DensityHeavisideUpSelfFilter(Model.ModelGPU model, int step)
            {
                setLinearGridSize(heavisideUpStepKernel, model.Elements.Count);
                // The same buffer is both input and output, so each element is transformed in
                // place from its current physical density.
                heavisideUpStepKernel.Run(model.Elements.d_PhysicalDensity.DevicePointer, model.Elements.d_PhysicalDensity.DevicePointer, (float)step, model.Elements.Density.Length);
            }

            /// <summary>
            /// This mirrors DensityHeavisideUpFilter with the down-step kernel, from d_Density into
            /// d_PhysicalDensity.
            /// </summary>
            public static void DensityHeavisideDownFilter(Model.ModelGPU model, int step)
            {
                setLinearGridSize(heavisideDownStepKernel, model.Elements.Count);
                heavisideDownStepKernel.Run(model.Elements.d_PhysicalDensity.DevicePointer, model.Elements.d_Density.DevicePointer, (float)step, model.Elements.Density.Length);
            }
        }
        #endregion Methods
    }
}

/*
 * Estimates how many bytes a model, its linear solver, the optimisation step and the filters need,
 * and picks a solver type that fits the free RAM or CUDA device memory. The abstract base sizes
 * the model arrays from grid active counts, adjacency index arrays and fixed boundary ids, using
 * 8-byte doubles on the CPU platform and 4-byte floats on the GPU platform. The two subclasses add
 * the solver vectors and sparse-matrix storage, and they report free memory. Create picks the
 * subclass from the model's platform. Filter sizes are supplied from outside and only summed into
 * totals. Every public getter converts the internal byte count to B, kB or megabytes with a base
 * of 1024.
 */
using System;
using System.Collections.Generic;
using tOposCore.Model;
using Microsoft.VisualBasic.Devices;
using ManagedCuda.BasicTypes;
using ManagedCuda;
using ManagedCuda.CudaBlas;
using ManagedCuda.CudaSparse;
using tOposCore.Solver;

namespace tOposCore.Utilities
{
  public abstract class MemoryManager
  {
    /// <summary>
    /// Kept so that modelMemory reads the grid and boundary data at each call, so an estimate
    /// reflects the model's state at the time it is asked.
    /// </summary>
    ModelBase baseModel;
    /// <summary>
    /// Bytes per floating-point value, fixed once in the constructor from the platform: 8 on CPU, 4
    /// on GPU.
    /// </summary>
    protected uint numberSize;

    protected uint densityFilterMemory;
    /// <summary>
    /// Desity Filter memory in Bytes
    /// </summary>
    public uint DensityFilterMemory
    {
      get { return densityFilterMemory; }
      set { densityFilterMemory= value; }
    }

    protected uint sensitivityFilterMemory;
    /// <summary>
    /// Sensitivity Filter memory in Bytes
    /// </summary>
    public uint SensitivityFilterMemory
    {
      get { return sensitivityFilterMemory; }
      set { sensitivityFilterMemory = value; }
    }

    /// <summary>
    /// Bytes per index entry; index arrays use this size on both platforms.
    /// </summary>
    protected uint intSize = sizeof(int);

    public MemoryManager(ModelBase model)
    {
      baseModel = model;

      switch(baseModel.Platform)
      {
        case ModelPlatform.CPU:
          numberSize = sizeof(double);
          break;
        case ModelPlatform.GPU:
          numberSize = sizeof(float);
          break;
      }

      densityFilterMemory = 0;
      sensitivityFilterMemory = 0;
    }

    /// <summary>
    /// Platform values other than CPU and GPU throw NotImplementedException.
    /// </summary>
    public static MemoryManager Create(ModelBase model)
    {
      switch ( model.Platform )
      {
        case ModelPlatform.CPU:
          return new MemoryManagerCPU(model as ModelCPU);
        case ModelPlatform.GPU:
          return new MemoryManagerGPU(model as ModelGPU);
        default:
          throw new NotImplementedException();
      }
    }

    public double ModelMemory(MemoryUnits units)
    {
      return memoryUnitConverter(modelMemory(), units);
    }


    /// <summary>
    /// Example on CPU (numberSize 8) with 1000 active elements and 1331 active nodes: 2*1000*8 +
    /// 1331*8 = 26648, plus 2*8*1000 = 16000, giving 42648 bytes before the index arrays are added
    /// at 4 bytes per entry.
    /// </summary>
    protected uint modelMemory()
    {
      // Elements grid + Nodes grid
      uint memory = (uint) (2 * baseModel.Grid.ElementGrid.ActiveCount) * numberSize +
                    (uint) baseModel.Grid.NodeGrid.ActiveCount * numberSize;

      // External Load + Element Density + filtered Element Density
      memory += 2 * numberSize * (uint)baseModel.Grid.ElementGrid.ActiveCount;

      uint memIdx = (uint) (baseModel.Grid.NodeGrid.AdjacentElementId.Length +
                                    baseModel.Grid.NodeGrid.AdjacentNodeId.Length) * intSize;


      // Fixed ids are counted only once the boundary reports them ready; each one adds 4 bytes of
      // index and numberSize bytes of nodal force.
      if ( baseModel.BoundaryProp.IsFixedReady )
      {
        memIdx += (uint)baseModel.BoundaryProp.FixedId.Length*intSize;
        memory += (uint) baseModel.BoundaryProp.FixedId.Length * numberSize; // Nodal Force
      }

      return memory + memIdx;
    }

    public double PredictSolverMemory(SolverType sType, MemoryUnits units)
    {
       return memoryUnitConverter(predictSolverMemory(sType), units);
    }

    protected abstract uint predictSolverMemory(SolverType sType);

    public double TotalMemoryForSolver(SolverType sType, MemoryUnits units)
    {
      return memoryUnitConverter(totalMemoryForSolver(sType), units);
    }

    /// <summary>
    /// Model plus solver only; optimisation and filter memory are left out here, unlike
    /// totalMemoryForOptimisation.
    /// </summary>
    uint totalMemoryForSolver(SolverType sType)
    {
      return modelMemory() + predictSolverMemory(sType);
    }

    public double PredictOptimisationMemory(MemoryUnits units)
    {
      return memoryUnitConverter(predictOptimisationMemory(), units);
    }

    /// <summary>
    /// One floating-point value per active element.
    /// </summary>
    protected uint predictOptimisationMemory()
    {
      // Struct dU, Struct UvL
      return numberSize*(uint) baseModel.Grid.ElementGrid.ActiveCount;
    }

    public double TotalMemoryForOptimisation(SolverType sType, MemoryUnits units)
    {
      return memoryUnitConverter(totalMemoryForOptimisation(sType), units);
    }

    uint totalMemoryForOptimisation(SolverType sType)
    {
      return modelMemory() + predictOptimisationMemory() + predictSolverMemory(sType) + getTotalFilterMemory();
    }

    /// <summary>
    /// Both sizes are byte counts computed by the caller; this class stores them and never derives
    /// them.
    /// </summary>
    public void SetFilterMemory(uint densMemory, uint sensMemory)
    {
      densityFilterMemory = densMemory;
      sensitivityFilterMemory = sensMemory;
    }

    public double GetDensityFilterMemory(MemoryUnits units)
    {
      return memoryUnitConverter(densityFilterMemory, units);
    }

    public double GetSensitivityFilterMemory(MemoryUnits units)
    {
      return memoryUnitConverter(sensitivityFilterMemory, units);
    }

    public double GetTotalFilterMemory(MemoryUnits units)
    {
      return memoryUnitConverter(getTotalFilterMemory(), units);
    }

    uint getTotalFilterMemory()
    {
      return densityFilterMemory + sensitivityFilterMemory;
    }

    /// <summary>
    /// (B)
    /// </summary>
    /// <returns>Free Memory</returns>
    /// 
    public double GetFreeMemory(MemoryUnits units)
    {
      return memoryUnitConverter(getFreeMemory(), units);
    }

    protected abstract ulong getFreeMemory();

    /// <summary>
    /// Each line shows the value to two decimals followed by the unit name and a label; the filter
    /// lines are added only when their byte counts are nonzero.
    /// </summary>
    public List<string> PrintMemory(MemoryUnits units)
    {
      List<string> output = new List<string>();

      output.Add("GPU Memory estimation for tOpos system");

      output.Add(string.Format("{0:0.00} {1} - Model", ModelMemory(units), units));

      output.Add(string.Format("{0:0.00} {1} - MatrixFree Solver", PredictSolverMemory(SolverType.MatrixFree, units), units));
      output.Add(string.Format("{0:0.00} {1} - PreAssemble Solver", PredictSolverMemory(SolverType.PreAssembly, units), units));

      output.Add(string.Format("{0:0.00} {1} - Total for MatrixFree Solver", TotalMemoryForSolver(SolverType.MatrixFree, units), units));
      output.Add(string.Format("{0:0.00} {1} - Total for PreAssemble Solver", TotalMemoryForSolver(SolverType.PreAssembly, units), units));

      output.Add(string.Format("{0:0.00} {1} - Optimality Criteria", PredictOptimisationMemory(units), units));
      
      if(densityFilterMemory!=0)
      {
        output.Add(string.Format("{0:0.00} {1} - Density Filter", GetDensityFilterMemory(units), units));
      }

      if(sensitivityFilterMemory !=0 )
      {
        output.Add(string.Format("{0:0.00} {1} - Sensitivity Filter", GetSensitivityFilterMemory(units), units));        
      }

      if(densityFilterMemory + sensitivityFilterMemory != 0 )
      {
        output.Add(string.Format("{0:0.00} {1} - Total Filter", GetTotalFilterMemory(units), units));
      }
      

      output.Add(string.Format("{0:0.00} {1} - Total for Optimisation by MatrixFree Solver", TotalMemoryForOptimisation(SolverType.MatrixFree, units), units));
      output.Add(string.Format("{0:0.00} {1} - Total for Optimisation by PreAssemble Solver", TotalMemoryForOptimisation(SolverType.PreAssembly, units), units));

      return output;
    }

    public static double MemoryUnitConverter(ulong memorySize, MemoryUnits units)
    {
      return memoryUnitConverter(memorySize, units);
    }

    /// <summary>
    /// Example: 3145728 bytes gives 3072.0 in kB and 3.0 in megabytes; any other unit value returns
    /// 0.0.
    /// </summary>
    protected static double memoryUnitConverter(ulong memorySize, MemoryUnits units)
    {
      switch ( units )
      {
        case MemoryUnits.B:
          return memorySize;
        case MemoryUnits.kB:
          return memorySize/1024.0;
        case MemoryUnits.megabytes:
          return memorySize/(1024.0*1024);
        default:
          return 0.0;
      }
    }

    /// <summary>
    /// The subclasses try PreAssembly first, then MatrixFree, and throw InvalidOperationException
    /// when neither estimate is below the free memory.
    /// </summary>
    public abstract SolverType SolverChoise();
  }

  public class MemoryManagerCPU : MemoryManager
  {
    ModelCPU model;
    ComputerInfo info = new ComputerInfo();

    public MemoryManagerCPU(ModelCPU _model)
      : base(_model)
    {
      model = _model;
    }

    /// <summary>
    /// Three vectors of Dofs values, plus numberSize*(2*Nnz + SparsePattern.Length) for
    /// PreAssembly. Example with Dofs 3000, Nnz 50000 and a pattern length of 3001: 8*3*3000 =
    /// 72000, plus 8*103001 = 824008, for 896008 bytes. Other solver types return 0.
    /// </summary>
    protected override uint predictSolverMemory(SolverType sType)
    {
      uint mem = numberSize * 3 * (uint)model.Nodes.Dofs;
      switch(sType)
      {
        case SolverType.MatrixFree:
          return mem;
        case SolverType.PreAssembly:
          return mem +
                 //values
              numberSize * (uint)(2 * model.Nodes.Nnz + model.Nodes.SparsePattern.Length);
        //row & col
        default:
          return 0; // no memory for assemble NoAssemble1D etc..
      }
    }

    public override SolverType SolverChoise()
    {
      // Only the solver estimate is compared with free RAM, and free memory is queried again for
      // each check. PreAssembly has the larger estimate, so it is tried first.
      if ( getFreeMemory() > predictSolverMemory(SolverType.PreAssembly) )
        return SolverType.PreAssembly;
                         
      if ( getFreeMemory() > predictSolverMemory(SolverType.MatrixFree) )
        return SolverType.MatrixFree;
      
      throw new InvalidOperationException("Not enough RAM memory for Solving system");
    }

    protected override ulong getFreeMemory()
    {
      // ComputerInfo from the Visual Basic runtime reports available physical memory in bytes.
      return info.AvailablePhysicalMemory; // (B)
    }
  }

  public class MemoryManagerGPU : MemoryManager
  {
    ModelGPU model;

    public MemoryManagerGPU(ModelGPU _model)
      : base(_model)
    {
      model = _model;
    }
    
    /// <summary>
    /// Uses the same formula as the CPU manager, but with 4-byte floats.
    /// </summary>
    protected override uint predictSolverMemory(SolverType sType)
    {
      // vX, vB, vR
      uint mem = numberSize * 3 * (uint)model.Nodes.Dofs;

      switch ( sType )
      {
        case SolverType.MatrixFree:
          return mem;
        case SolverType.PreAssembly:
          return mem +
            //values == numberSize
            numberSize * (uint) (2*model.Nodes.Nnz + model.Nodes.SparsePattern.Length); //row & col == sizeof(int)
        default:
          return 0; // no memory for assemble NoAssemble1D etc..
        }
    }

    protected override ulong getFreeMemory()
    {
      // Reads free memory on the current CUDA context, so CoreGPU.Ctx must already exist.
      return (ulong) CoreGPU.Ctx.GetFreeDeviceMemorySize() ;
    }

    /// <summary>
    /// Uses the same order as the CPU choice, but checks against free device memory on the current
    /// CUDA context.
    /// </summary>
    public override SolverType SolverChoise()
    {
      if ( getFreeMemory() > predictSolverMemory(SolverType.PreAssembly) )
        return SolverType.PreAssembly;

      if ( getFreeMemory() > predictSolverMemory(SolverType.MatrixFree) )
        return SolverType.MatrixFree;
      
      throw new InvalidOperationException("Not enough CUDA Device memory for Solving system");
    }
  }
}

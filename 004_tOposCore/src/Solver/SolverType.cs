/*
 * Declares SolverType, whose values are Auto, MatrixFree and PreAssembly.
 */
namespace tOposCore.Solver
{
    public enum SolverType
    {
        Auto,
        MatrixFree,
        PreAssembly
    }
}

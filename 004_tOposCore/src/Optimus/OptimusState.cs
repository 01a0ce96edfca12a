/*
 * Declares OptimusState, which lists the run states from Created through ModeSwitching.
 */
namespace tOposCore.Optimus
{
    public enum OptimusState
    {
        Created,
        Initiating,
        Reseting,
        Ready,
        Running,
        Stopped,
        ModeSwitching
    }
}

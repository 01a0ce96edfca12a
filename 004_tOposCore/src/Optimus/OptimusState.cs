namespace tOposCore.Optimus
{
    /// <summary>
    /// States of the optimisation run.
    /// </summary>
    public enum OptimusState
    {
        FirstUse,
        Initialised,
        Reset,
        Running,
        Stopped,
        ModeSwitching
    }
}

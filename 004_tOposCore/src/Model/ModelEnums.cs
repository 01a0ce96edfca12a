/*
 * Declares enums for the model subtype, the stages of a model's status, and CPU or GPU platform.
 */
namespace tOposCore.Model
{
    public enum ModelSubtype
    {
        Element,
        Node
    }
    public enum ModelStatus
    {
        Initialised,
        AnalysingReady,
        Analysed,
        OptimisationReady,
        Optimised,
        Refined,
        Subdivided
    }
    public enum ModelPlatform
    {
        CPU,
        GPU
    }
}

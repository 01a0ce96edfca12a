/*
 * Declares the option enums for reduction strategy, density filtering type and Heaviside
 * projection direction.
 */
namespace tOposCore
{
    public enum ReductionMode
    {
        Serial,
        Kahan,
        LINQ,
        PLINQ
    }

    public enum FilteringType
    {
        None,
        Linear,
        Gaussian
    }

    public enum HeavisideProjection
    {
        None,
        Up,
        Down
    }
}

/*
 * Declares MemoryUnits, which names bytes, kilobytes and megabytes for memory sizes.
 */
namespace tOposCore.Utilities
{
    public enum MemoryUnits
    {
        B,
        kB,
        megabytes
    }
}

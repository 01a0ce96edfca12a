/*
 * Declares enums for voxel kind, local or global ids, and active, boundary or all subsets.
 */
namespace tOposCore.Model.VoxelGrid
{
    public enum VoxelType
    {
        Voxel,
        SubVoxel
    }
    public enum VoxelId
    {
        Local,
        Global
    }
    public enum VoxelSubType
    {
        Active,
        Boundary,
        All
    }
}

namespace tOposCore.Model.VoxelGrid
{
    /// <summary>
    /// Integer coordinates of a cell or a node on a voxel grid.
    /// </summary>
    public struct Vector3i
    {
        public int X { get; }
        public int Y { get; }
        public int Z { get; }

        public Vector3i(int x, int y, int z)
        {
            X = x; Y = y; Z = z;
        }

        public static Vector3i operator +(Vector3i a, Vector3i b) { return new Vector3i(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3i operator -(Vector3i a, Vector3i b) { return new Vector3i(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3i operator *(Vector3i a, int f) { return new Vector3i(a.X * f, a.Y * f, a.Z * f); }
    }
}

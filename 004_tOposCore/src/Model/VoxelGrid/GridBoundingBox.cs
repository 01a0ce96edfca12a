using System;
using Rhino.Geometry;

namespace tOposCore.Model.VoxelGrid
{
    /// <summary>
    /// Clase de apoyo para la generacion de los elementos cuadridulares.
    /// 
    /// Calcula las posiciones de cada elemento dentro de la caja de
    /// contensión proporcionada. 
    /// 
    /// Cada elemento recuerda la posicion númerica con respecto a la caja
    /// de contención y el vertice (0,0,0).
    /// </summary>
    public class GridBoundingBox
    {
        #region Atributos
        //Bandera del cual indica si allocated los elementos son voxeles o un punto calculado
        private bool isVoxel;

        private OcT2.BBox bBox;

        private double size;
        private double halfSize;

        private Vector3i min;
        private Vector3i max;

        private Vector3i resolution;
        private Vector3i extendedResolution;

        private int layerSize;
        private int totalCount;
        #endregion

        #region Propiedades
        public Vector3i Min
        {
            get { return min; }
        }
        public Vector3i Max
        {
            get { return max; }
        }
        public Vector3i MinExtended
        {
            get { return min - new Vector3i(1, 1, 1); }
        }
        public Vector3i MaxExtended
        {
            get { return max + new Vector3i(1, 1, 1); }
        }
        public Vector3i Resolution
        {
            get { return resolution; }
        }
        public Vector3i ExtendedResolution
        {
            get { return extendedResolution; }
        }
        public double SizeDouble
        {
            get { return size; }
        }
        public float SizeFloat
        {
            get { return (float)size; }
        }
        public double HalfSize
        {
            get { return halfSize; }
        }
        public int LayerSize
        {
            get { return layerSize; }
        }
        public int TotalCount
        {
            get { return totalCount; }
        }
        public OcT2.BBox Box
        {
            get { return bBox; }
        }
        #endregion

        #region constructores
        public GridBoundingBox(Parameters.BoundaryDomain domain, Parameters.Resolution modelRes)
        {
            bBox = domain.GetDomainBoundingBox();
            int xR = 0;

            if (modelRes.IsSize)
            {
                size = modelRes.Size;
                // halfSize is set only after the branch, so the half cell is taken from size here.
                xR = Convert.ToInt32(Math.Truncate((bBox.Max.X - bBox.Min.X - size / 2) / size));
            }
            else
            {
                // ResX cells, so the last X index is ResX - 1.
                xR = modelRes.ResX - 1;
                // In the resolution path, size comes from X alone; Y and Z are cut to whole cells
                // of that same size.
                size = (bBox.Max.X - bBox.Min.X) / modelRes.ResX;
            }

            halfSize = size / 2;

            // Example: a 10-wide box with size 1 gives truncate(9.5 / 1) = 9, so max is 9 and the
            // resolution is 10.
            int yR = Convert.ToInt32(Math.Truncate((bBox.Max.Y - bBox.Min.Y - halfSize) / size));
            int zR = Convert.ToInt32(Math.Truncate((bBox.Max.Z - bBox.Min.Z - halfSize) / size));

            min = new Vector3i(0, 0, 0);
            max = new Vector3i(xR, yR, zR);

            resolution = this.max + new Vector3i(1, 1, 1);
            // One padding cell on each side means the extended resolution adds 2 per axis.
            extendedResolution = resolution + new Vector3i(2, 2, 2);

            layerSize = extendedResolution.X * extendedResolution.Y;
            // Example: a resolution of 10x10x10 extends to 12x12x12, giving a layer of 144 and a
            // total of 1728.
            totalCount = layerSize * extendedResolution.Z;

            isVoxel = true;
        }

        /// <summary>
        /// Subdividing divides the cell size by subFactor and multiplies the resolution by it.
        /// Example: a resolution of 10 with a factor of 2 gives 20 and a max of 19.
        /// </summary>
        protected GridBoundingBox(GridBoundingBox gBBox, int subFactor)
        {
            bBox = gBBox.Box;
            size = gBBox.SizeDouble / subFactor;
            halfSize = gBBox.HalfSize / subFactor;

            min = gBBox.Min;
            resolution = gBBox.resolution * subFactor;
            max = resolution - new Vector3i(1, 1, 1);
            extendedResolution = resolution + new Vector3i(2, 2, 2);

            layerSize = extendedResolution.X * extendedResolution.Y;
            totalCount = layerSize * extendedResolution.Z;
            isVoxel = true;
        }

        /// <summary>
        /// A node grid has one more point per axis than its element grid, and isVoxel is false, so
        /// no half-cell offset is applied.
        /// </summary>
        protected GridBoundingBox(GridBoundingBox gBBox)
        {
            bBox = gBBox.Box;
            size = gBBox.SizeDouble;
            halfSize = gBBox.HalfSize;

            min = gBBox.Min;
            max = gBBox.Max + new Vector3i(1, 1, 1);
            resolution = this.max - min + new Vector3i(1, 1, 1);
            extendedResolution = resolution + new Vector3i(2, 2, 2);

            layerSize = extendedResolution.X * extendedResolution.Y;
            totalCount = layerSize * extendedResolution.Z;
            isVoxel = false;
        }

        /// <summary>
        /// Box is the parent's box, so indices stay relative to the parent grid; isVoxel is the
        /// parent's.
        /// </summary>
        private GridBoundingBox(Vector3i Min, Vector3i Max, OcT2.BBox Box, double Size, bool IsVoxel)
        {
            bBox = Box;
            isVoxel = IsVoxel;
            size = Size;
            halfSize = size / 2;

            min = Min;
            max = Max;

            resolution = this.max - min + new Vector3i(1, 1, 1);
            extendedResolution = resolution + new Vector3i(2, 2, 2);

            layerSize = extendedResolution.X * extendedResolution.Y;
            totalCount = layerSize * extendedResolution.Z;
        }
        #endregion

        #region metodos
        public GridBoundingBox GetNewBoundary(OcT2.BBox IncomingBox)
        {
            double toSub = 0.0;

            // Voxel grids place their cell centres half a cell from the box minimum, so that half
            // cell is removed before dividing.
            if (isVoxel) toSub = halfSize;

            // If there is no overlap, genericNewBoundary returns null.
            OcT2.BBox box = OcT2.BBox.CommonBox(IncomingBox, bBox);

            return genericNewBoundary(box, toSub);
        }

        public GridBoundingBox GetNewBoundary(Mesh IncomingMesh)
        {
            double toSub = 0.0;

            if (isVoxel) toSub = halfSize;

            BoundingBox bbox = IncomingMesh.GetBoundingBox(false);
            OcT2.BBox box = new OcT2.BBox(bbox);
            box = OcT2.BBox.CommonBox(box, bBox);

            return genericNewBoundary(box, toSub);

        }

        /// <summary>
        /// Encuentra la posición relativa del punto dado con respecto a la caja de contención.
        /// </summary>
        /// <param name="pointToEvaluate">Punto para evaluar al cual se le calculará su posición relativa.</param>
        /// <returns>La posición tridimensional de la caja de contención, a la cual le pertenece el punto.</returns>
        public Vector3i GetClosestCoordinates(Point3d pointToEvaluate)
        {
            // Points outside the box map to (-1,-1,-1).
            if (bBox.Contain(pointToEvaluate))
            {
                double toSub = 0.0;
                if (isVoxel) toSub = halfSize;

                // Casting to int truncates towards zero, so points within half a cell of the
                // minimum also map to index 0.
                int i = (int)((pointToEvaluate.X - bBox.Min.X - toSub) / size);
                int j = (int)((pointToEvaluate.Y - bBox.Min.Y - toSub) / size);
                int k = (int)((pointToEvaluate.Z - bBox.Min.Z - toSub) / size);

                return new Vector3i(i, j, k);
            }
            else
                return new Vector3i(-1, -1, -1);

        }
        #endregion

        #region private Methods
        /// <summary>
        /// Returns null when there is no common box; the new box keeps the parent's box, cell size
        /// and isVoxel, so its indices line up with the parent grid.
        /// </summary>
        private GridBoundingBox genericNewBoundary(OcT2.BBox CommonBox, double toSub)
        {
            if (CommonBox != null)
            {
                Vector3i min = new Vector3i((int)((CommonBox.Min.X - bBox.Min.X - toSub) / size),
                                        (int)((CommonBox.Min.Y - bBox.Min.Y - toSub) / size),
                                        (int)((CommonBox.Min.Z - bBox.Min.Z - toSub) / size));

                Vector3i max = new Vector3i((int)((CommonBox.Max.X - bBox.Min.X - toSub) / size),
                                        (int)((CommonBox.Max.Y - bBox.Min.Y - toSub) / size),
                                        (int)((CommonBox.Max.Z - bBox.Min.Z - toSub) / size));

                return new GridBoundingBox(min, max, bBox, size, isVoxel);
            }
            else
                return null;
        }
        #endregion

    }
}

/*
 * Describes a voxel grid of hexahedral elements, each tied to eight corner nodes in a separate
 * NodesGrid. The constructors set the element volume as the cube of the grid's edge size. After
 * SetNodeGrid supplies the node grid, RelationToNodes fills an 8-by-ActiveCount table of node
 * local ids for the active elements. RelationToBoundaryNodes fills an 8-by-boundaryCount table for
 * the boundary elements. The location and id getters read these tables, so the matching Relation
 * method must run first.
 */
using System;
using System.Linq;
using tOposCore.Model.Data;
using Rhino.Geometry;
using ManagedCuda;
using System.Threading.Tasks;
using ManagedCuda.BasicTypes;
using tOposCore.Model.Parameters;

namespace tOposCore.Model.VoxelGrid
{
    /// <summary>
    /// A Grid class which provides element informations.
    /// </summary>
    public class ElementsGrid : Grid
    {

        /// <summary>
        /// Grid of the nodes the elements refer to
        /// </summary>
        protected NodesGrid nodes;
        private LinearMatrix<int> nodeIdPerElement;
        private LinearMatrix<int> nodeIdPerBoundaryElement;
        /// <summary>
        /// Volume of a single element, not of the whole domain.
        /// </summary>
        private double volume;

        /// <summary>
        /// Full Element Volume in double
        /// </summary>
        public double Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        /// <summary>
        /// Full Element Volume in float
        /// </summary>
        public float VolumeSingle
        {
            get { return (float)volume; }
            // The float is widened and stored in the same double field, so both properties share
            // one value.
            set { volume = value; }
        }

        /// <summary>
        /// Total volume of the created domain in double
        /// </summary>
        public double TotalVolume
        {
            // Example: an edge size of 0.5 gives a Volume of 0.125, and 1000 active elements give
            // 125.
            get { return Volume * ActiveCount; }
        }

        /// <summary>
        /// Total volume of the created domain in float
        /// </summary>
        public float TotalVolumeSingle
        {
            get { return VolumeSingle * ActiveCount; }
        }

        public int[] NodeIdPerElement
        {
            // Copies the whole 8-row table into a flat array; its layout is whatever
            // LinearMatrix.ToArray produces.
            get { return nodeIdPerElement.ToArray(); }
        }

        public int[] NodeIdPerBoundaryElement
        {
            get { return nodeIdPerBoundaryElement.ToArray(); }
        }

        public CudaDeviceVariable<int> d_NodeIdPerElement { get; set; }


        /// <summary>
        /// initializes the class from a BoundaryDomain and BoundaryPropertiesBase Class
        /// </summary>
        /// <param name="domain">BoundaryDomain Parameters</param>
        /// <param name="voids">BoundaryPropertiesBase Parameters (its void meshes)</param>
        /// <param name="resolution">Resolution Parameters</param>
        public ElementsGrid(BoundaryDomain domain, BoundaryPropertiesBase voids, Resolution resolution)
            : base(domain, voids, resolution)
        {
            // Each element is a cube with edge SizeDouble, so its volume is the edge size cubed;
            // an edge of 2.0 gives 8.0.
            volume = Math.Pow(SizeDouble, 3);
        }

        public ElementsGrid(Grid grid) : base(grid)
        {
            volume = Math.Pow(SizeDouble, 3);
        }

        public void SetNodeGrid(NodesGrid nodesGrid) { this.nodes = nodesGrid; }

        public float[] Subdivide(ElementsGPU elements, double threshold)
        {
            // The GPU overload returns float densities, while the CPU overload below returns
            // doubles; both pass the threshold straight through.
            return Subdivid(elements, threshold);
        }

        public void SubdivideWoDens(ElementsGPU elements, double threshold)
        {
            SubdividWoDens(elements, threshold);
        }

        public double[] Subdivide(ElementsCPU elements, double threshold)
        {
            return Subdivid(elements, threshold);
        }

        public void SubdivideWoDens(ElementsCPU elements, double threshold)
        {
            SubdividWoDens(elements, threshold);
        }

        public Point3d[] GetNodesLocation(int elementId)
        {
            // Points come back in the same row order as the node table, which GetElementPlace
            // fixes for the corner offsets.
            Point3d[] ptsOut = new Point3d[8];
            for (int nodeId = 0; nodeId < 8; nodeId++)
            {
                ptsOut[nodeId] = nodes.GetLocation(GetNodeIdPerElement(elementId, nodeId), VoxelId.Local);
            }
            return ptsOut;
        }

        public Point3d[] GetBoundaryNodesLocation(int boundaryElementId)
        {
            Point3d[] ptsOut = new Point3d[8];
            for (int nodeId = 0; nodeId < 8; nodeId++)
            {
                ptsOut[nodeId] = nodes.GetLocation(GetNodeIdPerBoundaryElement(boundaryElementId, nodeId), VoxelId.Local);
            }
            return ptsOut;
        }

        public void RelationToNodes()
        {
            // The table is allocated only on the first call, so later calls reuse that first size.
            if (nodeIdPerElement == null)
                nodeIdPerElement = new LinearMatrix<int>(8, ActiveCount);

            // Each parallel iteration handles one active element and writes only that element's
            // column, so iterations do not share table cells.
            Parallel.For(0, ActiveCount, eleLocalId =>
            {
                Vector3i eleCoord = GetCoordinates(eleLocalId, VoxelId.Local);
                int eleGlobalId = GetGlobalId(eleCoord);
                for (int z = 0; z <= 1; z++)
                {
                    for (int y = 0; y <= 1; y++)
                    {
                        for (int x = 0; x <= 1; x++)
                        {
                            // Corner nodes sit at offsets of 0 or 1 along each axis from the
                            // element's coordinates. The node grid's global id is then mapped to
                            // its local (active) id, so the table holds ids local to the node
                            // grid.
                            int nodeGlobalId = nodes.GetGlobalId(eleCoord.X + x, eleCoord.Y + y, eleCoord.Z + z);
                            int nodeLocalId = nodes.GetLocalId(nodeGlobalId);
                            // The element's global id is mapped back to its local id to choose the
                            // column.
                            int localId = GetLocalId(eleGlobalId);
                            nodeIdPerElement[GetElementPlace(x,y,z),localId] = nodeLocalId;
                        }
                    }
                }
            });
        }

        public void RelationToBoundaryNodes()
        {
            if (nodeIdPerBoundaryElement == null)
                nodeIdPerBoundaryElement = new LinearMatrix<int>(8, boundaryCount);

            // Runs in parallel over z layers of the extended grid, using zero-based global ids so
            // that padding cells are included.
            Parallel.For(0, ExtendedResolution.Z, i =>
            {
                // Counts boundary elements within the current layer only; each layer starts again
                // at zero.
                int boundaryId = 0;
                for (int k = 0; k < ExtendedResolution.Y; k++)
                {
                    for (int j = 0; j < ExtendedResolution.X; j++)
                    {
                        if (isBoundary.Get(GetGlobalZeroId(j, k, i)))
                        {
                            for (int z = 0; z <= 1; z++)
                            {
                                for (int y = 0; y <= 1; y++)
                                {
                                    for (int x = 0; x <= 1; x++)
                                    {
                                        int nodeGlobalId = nodes.GetGlobalZeroId(j + x, k + y, i + z);
                                        // The column is the running count in this layer plus
                                        // boundaryPerLayer for the layer. For example, if
                                        // boundaryPerLayer[i] is 10, the third boundary element
                                        // found in layer i (with x varying fastest, then y) goes
                                        // to column 12.
                                        int localId = boundaryId + boundaryPerLayer[i];
                                        nodeIdPerBoundaryElement[GetElementPlace(x, y, z), localId] = nodes.GetLocalId(nodeGlobalId);
                                    }
                                }
                            }
                            // Advanced only after all eight corners are written, so the eight
                            // corners of an element share one column.
                            boundaryId++;
                        }
                    }
                }
            });
        }

        public int[] GetNodesIdPerElement(int elementId)
        {
            try
            {
                int[] nodeId = new int[8];

                for (int i = 0; i < 8; i++)
                {
                    nodeId[i] = nodeIdPerElement[i, elementId];
                }
                return nodeId;
            }
            catch (IndexOutOfRangeException)
            {
                throw new IndexOutOfRangeException("Probably you are trying to get none existing Element ID");
            }
        }

        public int GetNodeIdPerElement(int elementId, int nodePlace)
        {
            try
            {
                // nodePlace selects the row (0 to 7) and elementId the column, which is the
                // reverse of the parameter order.
                return nodeIdPerElement[nodePlace, elementId];
            }
            catch (IndexOutOfRangeException)
            {
                throw new IndexOutOfRangeException("Probably you are trying to get none existing Element ID");
            }
        }

        private void SetNodeIdPerElement(int elementId, int nodePlace, int nodeId)
        {
            nodeIdPerElement[nodePlace, elementId] = nodeId;
        }

        public int GetNodeIdPerBoundaryElement(int elementId, int nodePlace)
        {
            try
            {
                return nodeIdPerBoundaryElement[nodePlace, elementId];
            }
            catch (IndexOutOfRangeException)
            {
                throw new IndexOutOfRangeException("Probably you are trying to get none existing Element ID");
            }
        }

        private void SetNodeIdPerBoundaryElement(int elementId, int nodePlace, int nodeId)
        {
            nodeIdPerBoundaryElement[nodePlace, elementId] = nodeId;
        }

    }
}

/*
 * Grid of mesh nodes built over an ElementsGrid, with per-node neighbour tables. RelationsToNodes
 * fills, for each active node that is not supported, up to 8 adjacent element ids and up to 27
 * adjacent node ids, leaving -1 in the unused slots. The getters read those tables by slot and
 * local node id. The d_ properties only hold device-side copies set from outside.
 */
using System.Linq;
using System.Threading.Tasks;

using Rhino.Geometry;

using ManagedCuda;
using ManagedCuda.BasicTypes;

namespace tOposCore.Model.VoxelGrid
{
    /// <summary>
    /// Clase que define la cuadricula en donde se pondran los nodos que conforman la maya.
    /// La cual estara asociado en la posicion (0,0,0) a la posicion (0.5, 0.5, 0.5) de la cuadrícula de elementos.
    /// </summary>    
    public class NodesGrid : Grid
    {
        #region atributos
        private ElementsGrid elements;

        /// <summary>
        /// 27 node slots per node cover the 3x3x3 block of nodes spanned by its 8 surrounding
        /// elements; 8 element slots follow in the next table.
        /// </summary>
        private LinearMatrix<int> adjacentNodeId;
        private LinearMatrix<int> adjacentElementId;

        #endregion
        #region propiedades

        public int[] AdjacentNodeId
        {
            get { return adjacentNodeId.ToArray(); }
        }

        public int[] AdjacentElementId
        {
            get { return adjacentElementId.ToArray(); }
        }
        public CudaDeviceVariable<int> d_AdjacentNodeId
        {
            get;
            set;
        }
        public CudaDeviceVariable<int> d_AdjacentElementId
        {
            get;
            set;
        }

        #endregion
        #region constructor
        public NodesGrid(ElementsGrid _elements)
            : base(_elements)
        {
            elements = _elements;
        }
        #endregion
        #region metodos

        #region Relaciones
        public void RelationsToNodes(bool[] support)
        {
            // Both tables are allocated on the first call, sized by ActiveCount at that time, and
            // reused on later calls.
            if (adjacentNodeId == null) adjacentNodeId = new LinearMatrix<int>(27, ActiveCount);
            if (adjacentElementId == null) adjacentElementId = new LinearMatrix<int>(8, ActiveCount);

            // Reset so that any slot with no active element or no unsupported neighbour reads -1.
            adjacentNodeId.SetAll(-1);
            adjacentElementId.SetAll(-1);

            // Each iteration writes only its own node's column in both tables.
            Parallel.For(0, ActiveCount, nodeLocalId =>
            {
                Vector3i nodeCoord = GetCoordinates(nodeLocalId, VoxelId.Local);
                int nodeGlobalId = GetGlobalId(nodeCoord);

                #region En caso de no ser un nodo para el sostén
                // Supported nodes are skipped, so all their slots stay -1; support is indexed by
                // local node id and must cover every active node.
                if (!support[nodeLocalId])
                {
                    // j y k son nulos debido a que el nodo (0,0,0) corresponde al elemento (-1,-1,-1) -> el cual esta fuera del rango
                    for (int i = 1; i >= 0; i--)
                        for (int j = 1; j >= 0; j--)
                            for (int k = 1; k >= 0; k--)
                            {
                                // Offsets of 0 or 1 are subtracted from X, Y and Z, visiting the 8
                                // elements that share this node.
                                int elementGlobalId = elements.GetGlobalId(nodeCoord.X - k, nodeCoord.Y - j, nodeCoord.Z - i);

                                // convertir la tripleta i, j, k en un numero de 0 a 7 -> donde 0 es el mas lejano y 7 es el mas cercano
                                int elementPlace = Grid.GetElementNegativePlace(k, j, i);

                                if (elements.IsActive(elementGlobalId))
                                {
                                    int elementLocalId = elements.GetLocalId(elementGlobalId);
                                    adjacentElementId[elementPlace, nodeLocalId] = elements.GetLocalId(elementGlobalId);
                                    for (int nodePerElement = 0; nodePerElement < 8; nodePerElement++)
                                    {
                                        // NodeElePtr maps the element's slot and its corner to one
                                        // of the 27 node slots.
                                        int nodeIDPlace = Constants.NodeElePtr[elementPlace * 8 + nodePerElement];
                                        int secondNodeId = elements.NodeIdPerElement[nodePerElement * elements.ActiveCount + elementLocalId];
                                        // Supported neighbours are left at -1, so they drop out of
                                        // this node's neighbour list.
                                        if (!support[secondNodeId])
                                            adjacentNodeId[nodeIDPlace, nodeLocalId] = secondNodeId;
                                    }
                                }
                            }
                }
                #endregion
            });
        }

        /// <summary>
        /// nodePlace runs from 0 to 26, and -1 marks an empty slot.
        /// </summary>
        public int GetAdjacentNodeId(int nodeId, int nodePlace)
        {
            return adjacentNodeId[nodePlace, nodeId];
        }

        private void SetAdjacentNodeId(int currentNodeId, int nodePlace, int nodeId)
        {
            adjacentNodeId[nodePlace, currentNodeId] = nodeId;
        }

        /// <summary>
        /// elementPlace runs from 0 to 7, and -1 marks no active element there; the volume-load
        /// count in BoundaryConditions relies on that.
        /// </summary>
        public int GetAdjacentElementId(int nodeId, int elementPlace)
        {
            return adjacentElementId[elementPlace, nodeId];
        }

        private void SetAdjacentElementId(int nodeId, int elementPlace, int elementId)
        {
            adjacentElementId[elementPlace, nodeId] = elementId;
        }

        #endregion

        #endregion
    }
}

/*
 * Owns the element grid and the node grid built from it and keeps the two matched. Construction
 * and every subdivision follow the same order: build an ElementsGrid, build a NodesGrid from it,
 * link that node grid back to the elements, then compute the element-to-node and boundary-node
 * relations. Subdivision replaces both grids with new objects, so references to the old grids held
 * elsewhere no longer match this model. The mapping methods turn a point into a local element id,
 * or -1.
 */
using Rhino.Geometry;

using ManagedCuda;
using ManagedCuda.BasicTypes;
using tOposCore.Model.Data;
using tOposCore.Model.Parameters;

namespace tOposCore.Model.VoxelGrid
{
    /// <summary>
    /// Clase que genera los elementos dentro de la caja proporcionada.
    /// Cada elemento recuerda los nodos que lo conforman. Y cada nodo recuerda 
    /// los elementos que lo conforman.
    /// </summary>
    public class ModelGrid
    {
        #region atributos
        private ElementsGrid elementGrid;
        private NodesGrid nodeGrid;
        #endregion
        #region propiedades
        public ElementsGrid ElementGrid
        {
            get { return elementGrid; }
        }

        public NodesGrid NodeGrid
        {
            get { return nodeGrid; }
        }
        #endregion

        #region constructor
        public ModelGrid(BoundaryDomain domain, BoundaryPropertiesBase voids, Resolution resolution)
        {
            elementGrid = new ElementsGrid(domain, voids, resolution);
            nodeGrid = new NodesGrid(elementGrid);

            // The relation steps run only after both grids exist and are linked, the same order
            // every Subdivide method repeats.
            elementGrid.SetNodeGrid(nodeGrid);
            elementGrid.RelationToNodes();
            elementGrid.RelationToBoundaryNodes();
        }
        #endregion
        
        #region metodos
        
        /// <summary>
        /// Returns the float densities that ElementsGrid.Subdivide produces from the GPU elements
        /// and the threshold.
        /// </summary>
        public float[] Subdivide(ElementsGPU elements, double threshold)
        {
            // The work happens on a new grid made from the current one, and the fields are
            // replaced only after it finishes, together with a fresh node grid for the new
            // elements.
            ElementsGrid newGrid = new ElementsGrid(elementGrid);
            float[] dens = newGrid.Subdivide(elements, threshold);

            elementGrid = newGrid;
            nodeGrid = new NodesGrid(elementGrid);
            elementGrid.SetNodeGrid(nodeGrid);

            elementGrid.RelationToNodes();
            elementGrid.RelationToBoundaryNodes();

            return dens;
        }

        /// <summary>
        /// Same rebuild as Subdivide, but the densities are not returned.
        /// </summary>
        public void SubdivideWoDens(ElementsGPU elements, double threshold)
        {
            ElementsGrid newGrid = new ElementsGrid(elementGrid);
            newGrid.SubdivideWoDens(elements, threshold);

            elementGrid = newGrid;
            nodeGrid = new NodesGrid(elementGrid);
            elementGrid.SetNodeGrid(nodeGrid);

            elementGrid.RelationToNodes();
            elementGrid.RelationToBoundaryNodes();
        }        

        /// <summary>
        /// CPU counterpart of the GPU Subdivide, returning double densities.
        /// </summary>
        public double[] Subdivide(ElementsCPU elements, double threshold)
        {
            ElementsGrid newGrid = new ElementsGrid(elementGrid);
            double[] dens = newGrid.Subdivide(elements, threshold);

            elementGrid = newGrid;
            nodeGrid = new NodesGrid(elementGrid);
            elementGrid.SetNodeGrid(nodeGrid);

            elementGrid.RelationToNodes();
            elementGrid.RelationToBoundaryNodes();

            return dens;
        }

        public void SubdivideWoDens(ElementsCPU elements, double threshold)
        {
            ElementsGrid newGrid = new ElementsGrid(elementGrid);
            newGrid.SubdivideWoDens(elements, threshold);

            elementGrid = newGrid;
            nodeGrid = new NodesGrid(elementGrid);
            elementGrid.SetNodeGrid(nodeGrid);

            elementGrid.RelationToNodes();
            elementGrid.RelationToBoundaryNodes();
        }
        
        #endregion

        #region Mapping Methods

        public int GetClosestLocalElementId(Point3d pointToEvaluate)
        {
            // The point's coordinates come from the node grid and are read as an element position;
            // a point in no active element yields -1.
            int global = elementGrid.GetGlobalId(nodeGrid.GetClosestCoordinates(pointToEvaluate));
            if (elementGrid.IsActive(global))
                return elementGrid.GetLocalId(global);
            else
                return -1;
        }

        public int GetClosestBoundaryElementId(Point3d pointToEvaluate)
        {
            // Same lookup, accepting only boundary elements.
            int global = elementGrid.GetGlobalId(nodeGrid.GetClosestCoordinates(pointToEvaluate));
            if (elementGrid.IsBoundary(global))
                return elementGrid.GetLocalId(global);
            else
                return -1;
        }

        #endregion
    }
}

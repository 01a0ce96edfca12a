/*
 * Holds the per-element host arrays for the active elements of a voxel grid and moves density
 * values into them. The constructor sizes every array from the element grid's active count. When
 * the boundary properties mark fixed elements, it also has them compute their fixed ids against
 * this geometry. Node densities are read through the shared node data: each call looks up the
 * eight corner nodes of one element. For boundary elements, any corner whose id lies past the
 * active node count takes a supplied value instead. New densities go to both Density and
 * PhysicalDensity, while fixed densities overwrite Density alone at the fixed ids.
 */
using tOposCore.Model.Parameters;
using tOposCore.Model.VoxelGrid;
using System.Threading.Tasks;
using System;

namespace tOposCore.Model.Data
{
    /// <summary>
    /// Per-element host arrays sized to the active element count (Deflection three values per
    /// element), with Density and PhysicalDensity kept as separate arrays.
    /// </summary>
    public class ElementsData<T> where T : struct
    {
        /// <summary>
        /// The node-density lookups read Density and Geometry from this object, and they return
        /// null when its Density is null.
        /// </summary>
        protected NodesData<T> nodeData;
        protected ModelGrid grid;
        private int count;
        public int Count
        {
            get { return count; }
        }
        public ElementsGrid Geometry
        {
            get { return grid.ElementGrid; }
        }
        public T[] Density { get; set; }
        public T[] PhysicalDensity { get; set; }
        public T[] Compliance { get; set; }
        public T[] Sensitivity { get; set; }
        public T[] Deflection { get; set; }

        public ElementsData(ModelGrid baseGrid, BoundaryProperties<T> properties)
        {
            grid = baseGrid;
            count = Geometry.ActiveCount;
            Density = new T[count];
            PhysicalDensity = new T[count];
            Deflection = new T[3 * count];
            Compliance = new T[count];
            Sensitivity = new T[count];
            // ComputeFixedId has to run before ApplyFixedDensities, because that method indexes
            // Density through FixedId.
            if (properties.IsFixed)
            {
                properties.ComputeFixedId(Geometry);
            }
        }
        public T[] GetNodesDenisty(int localId)
        {
            if (nodeData.Density != null)
            {
                T[] output = new T[8];
                for (int i = 0; i < 8; i++)
                {
                    output[i] = nodeData.Density[Geometry.GetNodeIdPerElement(localId, i)];
                }
                return output;
            }
            else
            {
                return null;
            }
        }
        public T[] GetBoundaryNodesDenisty(int localId, T boundaryDensityValue)
        {
            if (nodeData.Density != null)
            {
                T[] output = new T[8];
                for (int i = 0; i < 8; i++)
                {
                    int nodeId = Geometry.GetNodeIdPerBoundaryElement(localId, i);
                    // Node ids at or past the active node count have no stored density, so they
                    // take boundaryDensityValue; with 100 active nodes, id 104 gets the supplied
                    // value.
                    if (nodeId < nodeData.Geometry.ActiveCount)
                    {
                        output[i] = nodeData.Density[nodeId];
                    }
                    else
                    {
                        output[i] = boundaryDensityValue;
                    }
                }
                return output;
            }
            else
            {
                return null;
            }
        }
        public virtual void ApplyNewDensities(T[] newDensities)
        {
            // CopyTo throws when newDensities is longer than Count, and a shorter array overwrites
            // only the leading entries.
            newDensities.CopyTo(Density, 0);
            newDensities.CopyTo(PhysicalDensity, 0);
        }
        public virtual void ApplyNewDensities(T newDensities)
        {
            Parallel.For(0, Density.Length, i =>
            {
                Density[i] = newDensities;
                PhysicalDensity[i] = newDensities;
            });
        }
        /// <summary>
        /// Only Density is overwritten, and PhysicalDensity keeps its earlier values;
        /// FixedDensities[i] goes to element FixedId[i].
        /// </summary>
        public void ApplyFixedDensities(BoundaryProperties<T> properties)
        {
            if (properties.FixedDensities != null)
            {
                Parallel.For(0, properties.FixedId.Length, i =>
                {
                    Density[properties.FixedId[i]] = properties.FixedDensities[i];
                });
            }
        }
    }
}

/*
 * Stores volume loads as two parallel lists, a closed mesh and a load vector per entry, where item
 * i of each list belongs together.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace tOposCore.Model.Parameters
{    
    /// <summary>
    /// Clase para designar una carga en un nodo. 
    /// El nodo seran todos los que se encuentren dentro del volumen proporcionado.
    /// </summary>
    public class VolumeLoad
    {
        #region atributos
        List<Mesh> loadData;
        List<Vector3d> loadValue;
        #endregion
        #region propiedades
        public List<Mesh> LoadData
        {
            get { return loadData; }
        }

        public List<Vector3d> LoadValue
        {
            get { return loadValue; }
        }
        #endregion
        #region constructores
        public VolumeLoad()
        {
            loadData = new List<Mesh>();
            loadValue = new List<Vector3d>();
        }
        #endregion
        #region métodos
        public bool AddLoad(Mesh volume, Vector3d vector)
        {
            // An open mesh is rejected with false and nothing is stored, so both lists keep the
            // same length.
            if (volume.IsClosed)
            {
                loadData.Add(volume);
                loadValue.Add(vector);
                return true;
            }
            else
                return false;
        }

        public void Append(VolumeLoad volLoad)
        {
            // Appends the other load's entries; the Mesh objects are shared by reference, not
            // duplicated.
            loadData.AddRange(volLoad.loadData);
            loadValue.AddRange(volLoad.loadValue);
        }

        public int Count
        {
            get { return loadData.Count; }
        }
        #endregion

        public override string ToString()
        {
            return "tOpos VolumeLoad";
        }
    }
}

/*
 * Collects support meshes and four kinds of loads (volume, surface, line and point) and turns them
 * into per-node data on a voxel model. ApplyBoundaryConditionsOnModel stores the model, then
 * applySupport marks the active nodes inside each support mesh, and applyLoad sums every load into
 * one vector per active node. Both steps also record the unique affected node ids and the geometry
 * used for display. generateLoadLines runs at the end of applyLoad. DisplayLoad and DisplaySupport
 * read the lines and points those steps leave, so ApplyBoundaryConditionsOnModel, or the LoadLines
 * and SupportedPoints setters, must run first. The Add methods merge further loads of a kind into
 * the one already stored.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using tOposCore.Model.VoxelGrid;
using tOposCore.Utilities;



namespace tOposCore.Model.Parameters
{
    public class BoundaryConditions
    {
        //Modelo Base que almacenará las condiciones de forma temporal
        ModelBase baseModel;

        //Nodos que se encuentran cargados, y nodos que estan siendo sostenidos por el modelo - soporte
        int[] uniquLoadedNodesIdArray;
        /// <summary>
        /// Both arrays hold local node ids with no repeats and are rebuilt on each apply;
        /// supportedPoints[i] and loadLines[i] belong to the node at the same index of these
        /// arrays.
        /// </summary>
        int[] uniquSupportedNodesIdArray;

        //Distintos tipos de carga
        //Volumetrica - Superficial - Lineal - Puntual
        VolumeLoad vLoad;
        SurfaceLoad sLoad;
        LinearLoad lLoad;
        PointLoad pLoad;

        //Mallas que serán los soportes
        List<Mesh> supportMesh;

        /// <summary>
        /// One line per loaded node, starting at the node and running along its summed load vector,
        /// so each line's length is that load's magnitude.
        /// </summary>
        Line[] loadLines;
        Point3d[] supportedPoints;

        public int[] LoadedNodeId
        {
            get { return uniquLoadedNodesIdArray; }
        }

        public int[] SupportedNodeId
        {
            get { return uniquSupportedNodesIdArray; }
        }

        /// <summary>
        /// Arreglo de líneas de cargas no subobrepuestas.
        /// </summary>
        public Line[] LoadLines
        {
            // Replaces the computed lines, so DisplayLoad then shows these instead.
            set { loadLines = value; }
        }

        /// <summary>
        /// Arreglo de puntos de donde se encuentran los soportes.
        /// </summary>
        public Point3d[] SupportedPoints
        {
            set { supportedPoints = value; }
        }

        #region Constructores
        /// <summary>
        /// All four load kinds start null, and applyLoad skips any kind that is still null until an
        /// Add method supplies it.
        /// </summary>
        public BoundaryConditions(List<Mesh> sMesh)
        {
            supportMesh = sMesh;
        }

        public BoundaryConditions(List<Mesh> sMesh, VolumeLoad volLoad, SurfaceLoad srfload, LinearLoad lnLoad, PointLoad ptLoad)
        {
            supportMesh = sMesh;
            vLoad = volLoad;
            sLoad = srfload;
            lLoad = lnLoad;
            pLoad = ptLoad;
        }
        #endregion
        #region Métodos

        //Métodos para añadir las cargas

        public void AddVolumeLoad(VolumeLoad volLoad)
        {
            // The first object passed is kept by reference, so later calls append into that same
            // caller object rather than into a copy; the other Add methods follow the same rule.
            if (vLoad == null)
            {
                vLoad = volLoad;
            }
            else
            {
                vLoad.Append(volLoad);
            }
        }

        public void AddSurfaceLoad(SurfaceLoad srfLoad)
        {
            if (sLoad == null)
            {
                sLoad = srfLoad;
            }
            else
            {
                sLoad.Append(srfLoad);
            }
        }

        public void AddLinearLoad(LinearLoad lnLoad)
        {
            if (lLoad == null)
            {
                lLoad = lnLoad;
            }
            else
            {
                lLoad.Append(lnLoad);
            }
        }

        public void AddPointLoad(PointLoad ptLoad)
        {
            if (pLoad == null)
            {
                pLoad = ptLoad;
            }
            else
            {
                pLoad.Append(ptLoad);
            }
        }

        /// <summary>
        /// Método que aplica todas las condiciones de frontera al modelo dado.
        /// El modelo cambiará según la plataforma de computo en la que esté corriendo.
        /// </summary>
        /// <param name="model">Modelo base que contendrá las condiciones de frontera.</param>
        public void ApplyBoundaryConditionsOnModel(ModelBase model)
        {
            // Kept in a field because the private helpers read the grid from it rather than taking
            // a parameter.
            baseModel = model;
            // Only the CPU and GPU platforms are handled, and any other value leaves the model
            // unchanged; in each branch the support flags are set and relations rebuilt before the
            // loads are computed and passed to SetLoad.
            switch (baseModel.Platform)
            {
                case ModelPlatform.CPU:
                    ModelCPU modelCPU = model as ModelCPU;

                    modelCPU.Nodes.IsSupported = applySupport();
                    modelCPU.Nodes.RelationsToNodesWithSupport();

                    modelCPU.Nodes.SetLoad(applyLoad());                   
                    break;
                case ModelPlatform.GPU:
                    ModelGPU modelGPU = model as ModelGPU;
                    
                    modelGPU.Nodes.IsSupported = applySupport();
                    modelGPU.Nodes.RelationsToNodesWithSupport();
                
                    modelGPU.Nodes.SetLoad(applyLoad());                   
                    break;
            }

        }
        
        /// <summary>
        /// Método que aplica los soportes en base a la malla de soportes proporcionada.
        /// </summary>
        /// <returns>Un arreglo de estados booleanos de tamaño de los nodos pertenecientes a la caja de contensión</returns>
        private bool[] applySupport()
        {          
            // Indexed by local node id over all active nodes; nodes in no support mesh stay false,
            // so with an empty mesh list every entry is false.
            bool[] isSupported = new bool[baseModel.Grid.NodeGrid.ActiveCount];            

            // Gathers ids across all meshes, so a node inside two overlapping support meshes is
            // listed once.
            HashSet<int> nodesIdData = new HashSet<int>();

            for (int m = 0; m < supportMesh.Count; m++)
            {
                int[] nodesId = baseModel.Grid.NodeGrid.GetLocalIdWithinMesh(supportMesh[m]);

                // A null result means the mesh holds no node, and that mesh is skipped.
                if (nodesId != null)
                {
                    nodesIdData.UnionWith(nodesId);

                    // Iterations only ever write true, so the result does not depend on their
                    // order even when nodes repeat.
                    Parallel.For(0, nodesId.Length, i =>
                        {
                            isSupported[nodesId[i]] = true;
                        });

                }
            }
            this.uniquSupportedNodesIdArray = new int[nodesIdData.Count];
            nodesIdData.CopyTo(this.uniquSupportedNodesIdArray);

            // Filled in the same order as the id array, one node location per supported node.
            this.supportedPoints = new Point3d[nodesIdData.Count];
            Parallel.For(0, this.uniquSupportedNodesIdArray.Length, i =>
                {
                    int nodeLocalId = this.uniquSupportedNodesIdArray[i];
                    this.supportedPoints[i] = new Point3d(this.baseModel.Grid.NodeGrid.GetLocation(nodeLocalId, VoxelId.Local));
                });

            return isSupported;
        }

        /// <summary>
        /// Método que aplica las cargas en base a la carga externa proporcionada.
        ///
        /// Al final de cada cálculo se generan las líneas de los puntos de aplicación de carga.
        /// </summary>
        private Vector3d[] applyLoad()
        {            
            // One accumulated vector per active node; every load kind adds into it, so a node hit
            // by several loads gets their sum, and nodes never hit keep the zero vector.
            Vector3d[] loadVectors = new Vector3d[baseModel.Grid.NodeGrid.ActiveCount];
            // Collects every node that receives any load, without repeats, while the vectors above
            // keep summing.
            HashSet<int> loadNodeSet = new HashSet<int>();

            #region Volume Load
            if (vLoad != null)
            {
                // One eighth of an element's volume, the share of one of its eight corner nodes.
                double elementVolume = baseModel.Grid.ElementGrid.Volume * 0.125;
                Vector3d load = new Vector3d(0, 0, 0);

                if (vLoad.Count > 0)
                {
                    for (int l = 0; l < vLoad.Count; l++)
                    {
                        load = vLoad.LoadValue[l] * elementVolume;

                        int[] loadNodesIdData = baseModel.Grid.NodeGrid.GetLocalIdWithinMesh(vLoad.LoadData[l]);
                        if (loadNodesIdData != null)
                        {
                            for (int j = 0; j < loadNodesIdData.Length; j++)
                            {
                                // Counts neighbouring element slots that hold an id, skipping the
                                // -1 slots. Example: element volume 8 gives a share of 1, so with
                                // load (0,0,-2) an interior node touching 8 elements gets
                                // (0,0,-16), and a node touching one element gets (0,0,-2).
                                int vertexConections = 0;
                                for (int k = 0; k < 8; k++)
                                {
                                    if (baseModel.Grid.NodeGrid.GetAdjacentElementId(loadNodesIdData[j], k) >= 0)
                                        vertexConections++;
                                }

                                loadNodeSet.Add(loadNodesIdData[j]);

                                loadVectors[loadNodesIdData[j]] += load * vertexConections;
                            }
                        }
                    }
                }
            }
            #endregion

            #region Surface Load - 
            if (sLoad != null)
            {
                // Area of one element face; here LoadValue is a scalar pressure rather than a
                // vector.
                double facetArea = Math.Pow(baseModel.Grid.ElementGrid.SizeDouble, 2);
                if (sLoad.Count > 0)
                {
                    double facetLoad;
                    for (int i = 0; i < sLoad.Count; i++)
                    {
                        // Example: element size 2 gives area 4, so a value of 10 puts 40 along the
                        // surface normal at each matched node.
                        facetLoad = sLoad.LoadValue[i] * facetArea;

                        BoundingBox loadBBox = sLoad.LoadData[i].GetBoundingBox(false);
                        // Inflated by half an element so that nodes just outside the mesh's own
                        // box are still tested.
                        loadBBox.Inflate(baseModel.Grid.ElementGrid.HalfSize);

                        int[] loadNodesId = baseModel.Grid.NodeGrid.GetLocalIdWithinBBox(loadBBox);
                        if (loadNodesId != null)
                        {
                            for (int j = 0; j < loadNodesId.Length; j++)
                            {
                                Point3d evaluatePoint = baseModel.Grid.NodeGrid.GetLocation(loadNodesId[j], VoxelId.Local);
                                // Null unless the mesh passes within half an element of the node,
                                // so only nodes next to the surface are loaded.
                                MeshPoint meshClosest = sLoad.LoadData[i].ClosestMeshPoint(evaluatePoint, baseModel.Grid.ElementGrid.HalfSize);
                                if (meshClosest != null)
                                {
                                    Vector3d normal = sLoad.LoadData[i].NormalAt(meshClosest);
                                    // Unitized so that the magnitude comes from facetLoad alone.
                                    normal.Unitize();

                                    loadNodeSet.Add(loadNodesId[j]);
                                    loadVectors[loadNodesId[j]] += normal * facetLoad;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Linear Load
            if (lLoad != null)
            {
                Vector3d load = new Vector3d(0, 0, 0);
                if (lLoad.Count > 0)
                {
                    for (int i = 0; i < lLoad.Count; i++)
                    {
                        // Load value times element length; every node within half an element of
                        // the line receives this whole amount.
                        load = lLoad.LoadValue[i] * baseModel.Grid.ElementGrid.SizeDouble;

                        BoundingBox lineBBox = lLoad.LoadData[i].GetBoundingBox(false);
                        lineBBox.Inflate(baseModel.Grid.ElementGrid.HalfSize);

                        int[] loadNodesId = baseModel.Grid.NodeGrid.GetLocalIdWithinBBox(lineBBox);
                        if (loadNodesId != null)
                        {
                            for (int j = 0; j < loadNodesId.Length; j++)
                            {
                                Point3d evaluatePoint = baseModel.Grid.NodeGrid.GetLocation(loadNodesId[j], VoxelId.Local);

                                double linePointAt;
                                // True only when some point of the line lies within half an
                                // element of the node.
                                if (lLoad.LoadData[i].ClosestPoint(evaluatePoint, out linePointAt, baseModel.Grid.ElementGrid.HalfSize))
                                {
                                    loadNodeSet.Add(loadNodesId[j]);
                                    loadVectors[loadNodesId[j]] += load;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Point Load - 
            if (pLoad != null)
            {
                if (pLoad.Count > 0)
                {
                    for (int i = 0; i < pLoad.Count; i++)
                    {
                        // Each point load goes whole to one node; -1 means no node was found for
                        // it, and that load is dropped.
                        int closestId = baseModel.Grid.NodeGrid.GetClosestLocalId(pLoad.LoadData[i]);
                        if (closestId > -1)
                        {
                            loadNodeSet.Add(closestId);
                            loadVectors[closestId] += pLoad.LoadValue[i];
                        }
                    }
                }
            }
            #endregion
            // Rebuilt on every call, in whatever order the set enumerates.
            this.uniquLoadedNodesIdArray = new int[loadNodeSet.Count];
            loadNodeSet.CopyTo(this.uniquLoadedNodesIdArray);

            // Must follow the id array above, because one line is built per entry of it.
            generateLoadLines(loadVectors);

            return loadVectors;
        }

        private void generateLoadLines(Vector3d[] loadVectors)
        {            
            // Line i starts at node uniquLoadedNodesIdArray[i] and runs along that node's summed
            // vector.
            this.loadLines = new Line[this.uniquLoadedNodesIdArray.Length];
            Parallel.For(0, this.uniquLoadedNodesIdArray.Length, i =>
            {
                int nodeLocalId = this.uniquLoadedNodesIdArray[i];
                this.loadLines[i] = new Line(this.baseModel.Grid.NodeGrid.GetLocation(nodeLocalId, VoxelId.Local), loadVectors[nodeLocalId]);
            });
        }

        public Line[] DisplayLoad(bool relative, double scale)
        {
            // In relative mode each line keeps its start and direction, while its length is passed
            // through Utility.Map from 0 to the longest length onto 0 to element size times scale;
            // on an empty array the LINQ Max call throws.
            if (relative)
            {                
                Line[] lLine = new Line[this.loadLines.Length];

                Interval startDomain = new Interval(0, this.loadLines.Max<Line>(line => line.Length));
                Interval endDomain = new Interval(0, this.baseModel.Grid.ElementGrid.SizeDouble * scale);

                Parallel.For(0, lLine.Length, i =>
                {
                    lLine[i] = new Line(this.loadLines[i].From, this.loadLines[i].Direction, Utility.Map(this.loadLines[i].Length, startDomain, endDomain));
                });

                return lLine;
            }
            else
                return this.loadLines;
        }

        public Line[] DisplaySupport(bool tic, double size)
        {
            // Three lines per support point, at indices 3i, 3i+1 and 3i+2 for X, Y and Z.
            Line[] sLine = new Line[3 * this.supportedPoints.Length];
            if (!tic)
            {
                // Without tic each line starts at the point and runs along the positive axis for
                // half of size element lengths, drawing a corner.
                Parallel.For(0, this.supportedPoints.Length, i =>
                            {
                                sLine[3 * i] = new Line(this.supportedPoints[i], Vector3d.XAxis, this.baseModel.Grid.ElementGrid.SizeDouble * size * 0.5);
                                sLine[3 * i + 1] = new Line(this.supportedPoints[i], Vector3d.YAxis, this.baseModel.Grid.ElementGrid.SizeDouble * size * 0.5);
                                sLine[3 * i + 2] = new Line(this.supportedPoints[i], Vector3d.ZAxis, this.baseModel.Grid.ElementGrid.SizeDouble * size * 0.5);
                            });
            }
            else
            {
                // With tic each line is centred on the point. Example: element size 2 and size 1
                // give moveValue 1, so the X line runs from x-1 to x+1.
                double moveValue = this.baseModel.Grid.ElementGrid.SizeDouble * size * 0.5;
                Parallel.For(0, this.supportedPoints.Length, i =>
                            {
                                sLine[3 * i] = new Line(this.supportedPoints[i] - new Vector3d(moveValue, 0, 0), Vector3d.XAxis, this.baseModel.Grid.ElementGrid.SizeDouble * size);
                                sLine[3 * i + 1] = new Line(this.supportedPoints[i] - new Vector3d(0, moveValue, 0), Vector3d.YAxis, this.baseModel.Grid.ElementGrid.SizeDouble * size);
                                sLine[3 * i + 2] = new Line(this.supportedPoints[i] - new Vector3d(0, 0, moveValue), Vector3d.ZAxis, this.baseModel.Grid.ElementGrid.SizeDouble * size);
                            });
            }

            return sLine;
        }
        #endregion
        public override string ToString()
        {
            return "tOpos BoundaryCondition";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino;
using Rhino.Geometry;
namespace Topos5
{
    /// <summary>
    /// Define a structure to manage design spaces
    /// </summary>
    public struct DesignSpace
    {
        /// <summary>
        /// Nodes of the design space
        /// </summary>
        public List<Point3d> nodes;
        /// <summary>
        /// Finite elements of the design space
        /// </summary>
        public List<Point3d> fe;
        /// <summary>
        /// Information about the physical behaviour
        /// </summary>
        public int[] passive;
        /// <summary>
        /// Original curve
        /// </summary>
        public Curve c;

        /// <summary>
        /// Define a new design space
        /// </summary>
        /// <param name="N">Nodes of the internal discretisation</param>
        /// <param name="F">Finite elements of the design space</param>
        /// <param name="P">Defines the passive or active conditions of finitite elements</param>
        /// <param name="C">Original curve of the design space</param>
        public DesignSpace(List<Point3d> N, List<Point3d> F, int[]P, Curve C)
        {
            // The lists and array are kept by reference, so later changes made by the caller show
            // up through this design space.
            nodes = N;
            fe = F;
            passive = P;
            c = C;

        }

    }
    /// <summary>
    /// Define the discretisation of a design space without recrangular perimeter
    /// </summary>
    public class NonRecDesignSpace
    {
        //Limit of the design space
        private Curve cv;
        private int[] pass;
        private int nx; //Amount of parts in x
        private int ny; //Amount of parts in y
        private Point3d c0;
        private double nex;//Length of dimension 1
        private double ney;//length of dimension 2
        
        public NonRecDesignSpace()
        {
        
        }

        /// <summary>
        /// Voids and Solids are appended to the existing lists, so a second call adds to the curves
        /// from the first call instead of replacing them.
        /// </summary>
        public void Init(Curve C, List<Curve> Voids, List<Curve> Solids)
        {
            cv = C;
            passiveV.AddRange(Voids); 
            passiveS.AddRange(Solids);
        }
        private List<Curve> passiveV = new List<Curve>();
        private List<Curve> passiveS = new List<Curve>();
        private List<Point3d> FE = new List<Point3d>(); //Finite Elements of the design space
        private int ndopt=1; //Extensions to solve problems of adjacency with passive elements
        private List<Point3d> P = new List<Point3d>(); //Control Points
        private List<Point3d> PtRep = new List<Point3d>();

        
        private void Felements()
        {
            double x0 = c0.X;
            double y0 = c0.Y;
            // With ndopt at 1 the spacing is nex/(nx-1), so nx elements span the full width from
            // c0 to the far edge; a single part sits at c0.
            double dx=this.nex/Math.Max(nx*ndopt-1, 1); double dy = this.ney/Math.Max(ny*ndopt-1, 1);
            for(double j = 0; j < nx*ndopt; j ++)
                for(double k = 0; k < ny*ndopt; k ++)
            {
                FE.Add(new Point3d(x0 + (j * dx), y0 + (k * dy), 0)); //Generation of the finite elements outting the perimeter limits
                
            }
        }
        public void designS()
        {
            // Each call starts from new lists, so design spaces handed out before keep theirs.
            P = new List<Point3d>(); FE = new List<Point3d>(); PtRep = new List<Point3d>();
            // Only corners 0 to 2 of the world-XY box of the outline are read, and the minimum and
            // maximum X and Y are taken from them to rebuild the rectangle.
            Rhino.Geometry.Box bx = new Rhino.Geometry.Box(Rhino.Geometry.Plane.WorldXY, this.cv);
            Rhino.Geometry.Point3d[] pxs = bx.GetCorners(); //Necessary to get the bounding box
            Point3d pxs0 = pxs[0]; Point3d pxs1 = pxs[1]; Point3d pxs2 = pxs[2];
            double xts0 = pxs0.X; double yts0 = pxs0.Y;
            double xp = 0, yp = 0;
            if (xts0.CompareTo(pxs1.X) == 0)
            {
                yp = pxs1.Y;
            }
            else
            {
                xp = pxs1.X;
                if (yts0.CompareTo(pxs1.Y) == 0)
                {
                }
                else
                {
                    yp = pxs1.Y;
                }
            }
            if (xts0.CompareTo(pxs2.X) == 0)
            {
                yp = pxs2.Y;
            }
            else
            {
                xp = pxs2.X;
                if (yts0.CompareTo(pxs2.Y) == 0)
                {
                }
                else
                {
                    yp = pxs2.Y;
                }
            }
            Rhino.Geometry.Point3d edgeY = new Rhino.Geometry.Point3d(Math.Min(xts0, xp), Math.Max(yts0, yp), 0);
            this.c0 = new Rhino.Geometry.Point3d(Math.Min(xts0, xp), Math.Min(yts0, yp), 0);
            Rhino.Geometry.Point3d edge = new Rhino.Geometry.Point3d(Math.Max(xts0, xp), Math.Max(yts0, yp), 0);
            Rhino.Geometry.Point3d edgeP = new Rhino.Geometry.Point3d(Math.Max(xts0, xp), Math.Min(yts0, yp), 0);
 
            Rhino.Geometry.LineCurve lcv = new Rhino.Geometry.LineCurve(c0, edgeY);
            Rhino.Geometry.LineCurve lcvxP = new Rhino.Geometry.LineCurve(c0, edgeP);
            Rhino.Geometry.LineCurve lcvxyP = new Rhino.Geometry.LineCurve(edgeP, edge);
            Rhino.Geometry.LineCurve lcvyP = new Rhino.Geometry.LineCurve(edgeY, edge);
            this.nex = c0.DistanceTo(edgeP); this.ney = c0.DistanceTo(edgeY); //Define the dimensions of the design space
            // Cell counts are the rounded widths, for example 10.4 by 6.6 gives 10 by 7; a width
            // below 0.5 gives zero parts and DivideByCount then fails.
            this.nx = Convert.ToInt32(nex); this.ny = Convert.ToInt32(ney);

            List<LineCurve> vlines = new List<LineCurve>();
            // With the ends included this gives nx+1 parameters, so P ends up holding (nx+1)(ny+1)
            // nodes, which is more than FE.Count.
            double [] length=lcvxP.DivideByCount(nx, true);
            for(int i= 0; i < length.Length; i ++)
            {
                Point3d x1= lcvxP.PointAt(length[i]);
                Point3d x2 = lcvyP.PointAt(length[i]);
                vlines.Add(new LineCurve(x1, x2));
            }
            double [] ylen = lcv.DivideByCount(ny, true);
            // Nodes are added column by column: every Y step for the first X column comes before
            // the next column starts, which is the same order Felements uses.
            for(int i=0; i < vlines.Count; i ++)
                for(int j = 0; j < ylen.Length; j ++)
                {
                    P.Add(vlines[i].PointAt(ylen[j]));
                }
            Felements();
            // The array length matches FE.Count only because Felements makes (nx*ndopt)*(ny*ndopt)
            // elements.
            this.pass = new int[nx*ny*ndopt*ndopt]; //Must define the number of states type
            Passive();
        }

        //Define the state of finite elements
        private void Passive()
        {
            Curve cz=null;
            bool inPassive = false;
            for(int i = 0; i < FE.Count; i ++)
            {
                // Code 2 means outside the outline or inside a void, 1 means inside or on a solid,
                // and 0 means active.
                if (cv.Contains(FE[i]) == PointContainment.Outside) pass[i] = 2;
                else
                {
                    inPassive = false;
                    for(int j = 0; j < passiveV.Count; j ++)
                    {
                        cz = passiveV[j];
                        if (cz.IsClosed)
                        {
                            if(cz.Contains(FE[i])==PointContainment.Inside)
                            {
                                pass[i] = 2;
                                inPassive = true;
                            }
                           
                        }
                       

                    }
                    // Solids are checked after voids and overwrite the value, so an element inside
                    // both a void and a solid ends up as 1.
                    for (int j = 0; j < passiveS.Count; j ++)
                    {
                        cz = passiveS[j];
                        if (cz.IsClosed)
                        {
                            // Solids also count points on their boundary, while voids count only
                            // strict interior points.
                            if (cz.Contains(FE[i]) == PointContainment.Inside || cz.Contains(FE[i]) == PointContainment.Coincident)
                            {
                                pass[i] = 1;
                                inPassive = true;
                            }
                        }
                      
                    }
                    if(!inPassive) pass[i] = 0;
                }
                // Nodes that share an index with an element are tested in this loop, and the rest
                // are tested in the loop after it; open void curves are skipped.
                if (cv.Contains(P[i])!= PointContainment.Outside)
                {
                    inPassive = false;
                    for (int j=0; j < passiveV.Count; j ++)
                    {
                        cz = passiveV[j];
                        if (cz.IsClosed)
                        {
                            if (cz.Contains(P[i]) == PointContainment.Inside)
                            {
                                
                                inPassive = true;
                            }
                        }
                        
                    }
                    if (!inPassive) PtRep.Add(P[i]);
                }
                    
            }
            // Starts at FE.Count so that each node is tested only once, because the nodes before
            // that were already handled with the elements.
            for (int i= FE.Count; i < P.Count; i ++) //Exclude passive elements from the design space
            {
                if (cv.Contains(P[i]) != PointContainment.Outside)
                {
                    inPassive = false;
                    for (int j = 0; j < passiveV.Count; j ++ )
                    {
                        cz = passiveV[j];
                        if (cz.IsClosed)
                        {
                            if (cz.Contains(P[i]) == PointContainment.Inside)
                            {
                                inPassive = true;
                            }
                        }
                        
                    }
                    if (!inPassive) PtRep.Add(P[i]);
                }
            }
        }

        //Generate the topos design spaces
        public void GetDesignSpace(List<DesignSpace> Dsg , List<Point3d> prep)
        {
            // PtRep is appended without being cleared, so calling this twice repeats its points.
            prep.AddRange(PtRep);
            Dsg.Add(new DesignSpace(P, FE, pass,cv));

        }



    }
}

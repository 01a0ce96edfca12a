using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;

/*
nelx and nely are the number of elements along the
x and y directions respectively
*/

/// <summary>
/// Single-material general-orthotropic microstructures for topology.
/// </summary>
public class OrthoTopOptKernel1mat
{

    #region topology optimization variables
    /// number of elements in x & y-directions
    private int nex, ney;
    /// number of nodes in x & y-directions
    private int nx, ny;
    /// total number of nodes
    private int nn;
    /// total number of degrees of freedom
    private int ndof;

    /// number of design elements in x direction
    private int nd;
    /// total number of design elements
    private int ndes;
    /// number of active design elements (not passive)
    private int nactive;

    /// status printout of the optimization
    private string S;

    private double volfrac;
    private double rmin;
    private double penal;
    private double g;
    /// density
    private double[] rho;
    /// density of the previous iteration
    private double[] rhoold;
    /// new density
    private double[] rhonew;
    /// scaled design sensitivity
    private double[] df;
    private double[] dfSmooth;

    /// displacement
    private double[] u;
    /// traction/loads
    private double[] F;
    private double[] tmp;
    /// element stiffness
    private double[] KE;

    /// anisotropy ratio: Emax / Emin
    private double ratio;
    /// orthotropy/anisotropy angle
    private double[] theta;
    /// 0 is active, 1 is solid element, 2 is void element
    private int[] passive;

    /// strain-displacement matrix
    private double[,] Bmat;

    #endregion

    #region solver/sensitivity variables
    /// global stiffness
    MatrixCCS KK;
    /// handles the solving of systems of matrices more efficiently than if we solved it in a uniform way
    SparseLDL LDL;
    /// filter matrix
    MatrixCCS H1;
    /// row sums of the filter matrix
    double[] Hs1;
    #endregion

    #region things grasshopper interacts with
    /// external loads; Vector4: .x,.y contain the node "index", .z and .w are the x and y components of the load
    private Vector4[] forces = new Vector4[0];

    /// boundary conditions; Vector4: .x,.y contain the node "index", .z is the dof, whether it constrains in x or y
    private Vector4[] supports = new Vector4[0];

    /// error message IF the optimization  aborts
    private string E = String.Empty;
    #endregion

    #region temporary/DB variables
    double Emax = 1;
    double Emin = 1e-6;
    double nu = 0.2;

    Stopwatch DB_TotalTime = new Stopwatch();
    #endregion
    #region init
    /// <summary>
    /// </summary>
    /// <param name="nelx">number of elements in the x direction</param>
    /// <param name="nely">number of elements in the y direction</param>
    /// <param name="volfracIn">target volume fraction, should be greater than 0 and less than 1</param>
    /// <param name="rminIn">minimum mesh independency length scale</param>
    /// <param name="penalIn">penalization power for SIMP, likely equal to 3</param>
    /// <param name="ratioIn">anisotropy ratio: Emax / Emin</param>
    /// <param name="ndopt">number of design elements within every finite element</param>
    /// <param name="forces">forces</param>
    /// <param name="supports">supports or boundary conditions</param>
    /// <param name="passiveIn">passive voids and solids</param>
    public void Init(int nelx, int nely, double volfracIn, double rminIn, double penalIn, double ratioIn, int ndopt,
        Vector4[] forces, Vector4[] supports, int[] passiveIn)
    {
        nex = nelx; ney = nely;
        volfrac = volfracIn;

        rmin = rminIn;
        // The filter radius is given per finite element. Scaling by ndopt expresses it in
        // design-element units.
        rmin *= ndopt;

        penal = penalIn;
        ratio = ratioIn;

        nx = nex + 1;
        ny = ney + 1;

        nn = nx * ny;
        ndof = 2 * nn;

        nd = ndopt;
        ndes = nex * nd * ney * nd;

        rho = new double[ndes];
        rhoold = new double[ndes];
        theta = new double[ndes];
        passive = new int[ndes];

        df = new double[ndes];
        dfSmooth = new double[ndes];
        rhonew = new double[ndes];

        u = new double[ndof];

        F = new double[ndof];
        tmp = new double[ndof];

        KK = new MatrixCCS(ndof, ndof);
        LDL = new SparseLDL(ndof);

        Bmat = new double[3, 8];

        H1 = new MatrixCCS(ndes, ndes);
        Hs1 = new double[ndes];

        // initialize filtering
        SetFilterMat();

        // set initial material properties
        nactive = ndes; // accounts for "void" elements, so overall compliance is comparable
        for (int i = 0; i < ndes; i++)
        {
            rho[i] = volfrac;
            theta[i] = 0;
            // passiveIn must hold at least ndes entries: 0 is active, 1 is solid, 2 is void.
            passive[i] = passiveIn[i];

            if (passive[i] > 0)
            {
                nactive--;
                if (passive[i] < 2)
                    rho[i] = 1;
                else
                    rho[i] = 0;
            }
        }

        KE = new double[8 * 8 * nd * nd];

        // set displacement-strain relationship matrix (based on element type)
        // square  element with 4 nodes and 4 gauss integration points assumed
        SetBmat();

        // init force and support vectors
        UpdateSettings(forces, supports);
        
        System.Console.WriteLine("Init Done");
    }

    #endregion

    #region optimizer
    /// <summary>
    /// function to iterate optimization, converging onto an optimized topology
    /// </summary>
    public void Optimizer()
    {
        double change = 1;
        double c = 1e12, cold = 1e11, cnew = 1e10;
        int failcount = 0;
        int loop = 0;

        // Start resumes without resetting, so the reported time adds up over repeated Optimizer
        // calls. An abort message of an earlier run is cleared.
        E = String.Empty;
        DB_TotalTime.Start();

        // Stops once no density moves by more than 0.01 in one iteration, or after 500 iterations.
        while (change > 0.01 && loop < 500)
        {
            loop++;
            
            for (int i = 0; i < ndes; i++)
                rhoold[i] = rho[i];

            // keeps track if the compliance is getting little to no decrease, just increasing and decreasing
            if (Math.Sign(cold - c) != Math.Sign(cnew - cold))
                failcount++;

            // align the material, then solve state
            if (failcount < 5)
                AlignMaterial();
            SolveStateCHOL(loop);

            // calculate and scale sensitivities
            c = cold;
            cold = cnew;
            cnew = 0;
            // strain energy / compliance -- 2x the output of this is what prints out per iteration
            for (int i = 0; i < ndof; i++)
                cnew += tmp[i] * u[i];

            // Sensitivity filter: weight df by rho, smooth with H1, then divide by the row sum and
            // rho again. Active elements keep rho >= 1e-10 through the clamp in OC.
            OrthoSens();
            for (int i = 0; i < ndes; i++)
                df[i] = df[i] * rho[i];

            H1.MatVecProd(df, dfSmooth);
            for (int i = 0; i < ndes; i++)
                df[i] = dfSmooth[i] / Hs1[i] / rho[i];

            // update rho
            OC();

            change = 0;
            for (int i = 0; i < ndes; i++)
                change = Math.Abs(rhoold[i] - rho[i]) > change ?
                    Math.Abs(rhoold[i] - rho[i]) : change;

            // something went horribly wrong
            if (Math.Abs(cnew) > 1E10)
            {
                // Any value below 0.01 ends the loop. E is then kept and GetDesign reports it
                // instead of S.
                change = 1e-6;
                E = "OPTIMIZATION ABORTED!";
            }

            // just printouts to keep track of how the optimization is going
            S = "no. of iterations: " + loop.ToString() + ",  compliance: "
                + cnew.ToString("e3") + ",  constraint: " + g.ToString("e3");
        } // convergence

        DB_TotalTime.Stop();

        // a few more printouts to keep track of how the optimization is going
        S += ",  time: " + DB_TotalTime.Elapsed;
    }
    #endregion

    #region align
    private void AlignMaterial()
    {
        double th, Ex, Ey, B;
        for (int i = 0; i < nex; i++)
            for (int j = 0; j < ney; j++)
            {
                B = Math.Pow(rho[j + i * ney], penal);
                th = theta[j + i * ney];

                // SIMP interpolation. With Emax 1, Emin 1e-6, ratio 10, penal 3 and rho 0.5: B =
                // 0.125, so Ex is about 0.125 and Ey about 0.0125. ratio must stay below Emax /
                // Emin, or Ey can turn negative.
                Ex = Emin + (Emax - Emin) * B;
                Ey = Emin + (Emax / ratio - Emin) * B;
                // design element
                if (passive[j + i * ney] > 0)
                    Ey = Ex;

                int n1 = (ny) * i + j;
                int n2 = (ny) * (i + 1) + j;

                // Element dofs run around the nodes n1, n2, n2+1 and n1+1, with x then y for each
                // node. With ny = 3, element (1,0) uses dofs 6, 7, 12, 13, 14, 15, 8, 9. KEortho
                // and Bmat follow this order.
                int[] eDof = new int[8] { 
                        2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1 , 2 * n2 + 2, 2 * n2 + 3,  2 * n1 + 2, 2 * n1 + 3
                };

                // Strain is taken from the displacements of the previous solve. The angle
                // therefore lags the state by one iteration.
                double[] e = new double[3];
                for (int k = 0; k < 3; k++)
                    for (int l = 0; l < 8; l++)
                        e[k] += Bmat[k, l] * u[eDof[l]];

                theta[j + i * ney] = AlignAngle(Ex, Ey, nu, th, e);


            }
    }

    /// <summary>
    /// calculates the new stiffness matrix ELEMENT using the latest design variables, returns the new angle of 
    /// anisotropy for for the element
    /// </summary>
    /// <param name="Ex">young's modulus in x</param>
    /// <param name="Ey">young's modulus in y</param>
    /// <param name="nu">poisson ratio, always 0.2</param>
    /// <param name="theta">current anistropy angle</param>
    /// <param name="ee">strain contributions/strain vector</param>
    private double AlignAngle(double Ex, double Ey, double nu, double theta, double[] ee)
    {
        // stiffness tensor calculations
        double p;
        double[,] A3 = new double[3, 3];
        double[,] B3 = new double[3, 3];
        // stiffness matrix
        double[,] D = new double[3, 3];
        // basis transformation matrix
        double[,] M = new double[3, 3];
        double[,] Mt = new double[3, 3];

        // Plane-stress orthotropic stiffness. For Ex = Ey = 1 and nu = 0.2: p = 1 / 0.96, about
        // 1.042, and the shear term is 1 / 2.4, about 0.417.
        p = Ex / (1 - nu * nu * Ey / Ex);

        D[0, 0] = p; D[0, 1] = p * nu * Ey / Ex; D[0, 2] = 0;
        D[1, 0] = p * nu * Ey / Ex; D[1, 1] = p * Ey / Ex; D[1, 2] = 0;
        D[2, 0] = 0; D[2, 1] = 0; D[2, 2] = p * (1 - nu * nu * Ey / Ex) / 2 / (1 + nu);

        double s = Math.Sin(theta);
        double c = Math.Cos(theta);
        double s2 = s * s;
        double c2 = c * c;
        double cs = c * s;

        Mt[0, 0] = c2; Mt[0, 1] = s2; Mt[0, 2] = cs;
        Mt[1, 0] = s2; Mt[1, 1] = c2; Mt[1, 2] = -cs;
        Mt[2, 0] = -2 * cs; Mt[2, 1] = 2 * cs; Mt[2, 2] = c2 - s2;

        // B3 = D*Mt, A3 = M*B3, stress = A3*ee
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
            {
                M[i, j] = Mt[j, i];
                B3[i, j] = 0;
                for (int k = 0; k < 3; k++)
                    B3[i, j] += D[i, k] * Mt[k, j];
            }

        double[] stress = new double[3];
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
            {
                A3[i, j] = 0;
                for (int k = 0; k < 3; k++)
                    A3[i, j] += M[i, k] * B3[k, j];
                stress[i] += A3[i, j] * ee[j];
            }

        // Atan2 gives (-pi, pi], so the returned angle lies in (0, pi]. It is the stress principal
        // direction turned by pi/2.
        return (0.5 * Math.Atan2(2 * stress[2], (stress[0] - stress[1])) + Math.PI / 2);
    }
    #endregion

    #region optimality criteria (OC) follow up
    /// <summary>
    /// calculate sensitivities ORTHOTROPIC version
    /// </summary>
    private void OrthoSens()
    {
        // spatial variation of design variable rho does NOT affect KE directly, but KE varies spatially with respect to rho
        double b, db;
        double Ex, dExdx;
        double Ey, dEydx;
        double th;
        double dcdr;

        // node/dof mapping
        for (int i = 0; i < nex; i++)
            for (int j = 0; j < ney; j++)
            {
                int n1 = (ny) * i + j;
                int n2 = (ny) * (i + 1) + j;

                int[] eDof = new int[8] { 
                        2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1 , 2 * n2 + 2, 2 * n2 + 3,  2 * n1 + 2, 2 * n1 + 3
                };

                // young's modulus calculations
                b = Math.Pow(rho[j + i * ney], penal);
                db = penal * Math.Pow(rho[j + i * ney], penal - 1);
                th = theta[j + i * ney];

                Ex = Emin + (Emax - Emin) * b;
                Ey = Emin + (Emax / ratio - Emin) * b;
                dExdx = (Emax - Emin) * db;
                dEydx = (Emax / ratio - Emin) * db;

                // material design element
                if (passive[j + i * ney] > 0)
                {
                    dExdx = 0;
                    dEydx = 0;
                }

                // derivative of the rotated stiffness matrix ELEMENTAL
                double[,] D1 = dDglobal(Ex, Ey, dExdx, dEydx, nu, th);
                double[,] KE1 = KEortho(D1);

                dcdr = 0;
                // matrix multiplications and dot product of u(i)*dFdrho(i,j)*u(j)
                // dfdrho is equal to -u KE drho u
                for (int k = 0; k < 8; k++)
                    for (int l = 0; l < 8; l++)
                        dcdr += -u[eDof[k]] * KE1[k, l] * u[eDof[l]];

                df[j + i * ney] = dcdr;
            }
    }

    void OC()
    {
        // these values are used for the design lagrange multiplers, and this is the conventional brute force way of doing
        // it, this is pretty convoluted to be indexed over all the design elements, ugh
        // simply need to find  a density that satisfies volume constraint
        double l1 = 0, l2 = 1E9, move = 0.2;

        while ((l2 - l1) / (l1 + l2) > 1e-6)
        {
            double lmid = 0.5 * (l2 + l1);
            double factor = 1.0 / lmid;
            // for material design element the volume constraint does not apply, it is free for whatever
            g = 0;

            for (int i = 0; i < ndes; i++)
            {
                // Densities are clamped to [1e-10, 1] and to within move of the old value. A
                // larger multiplier lowers every density.
                rhonew[i] = Max(1e-10, Max(rho[i] - move, Min(1.0,
                    Min(rho[i] + move, rho[i] * Math.Sqrt(-df[i] * factor)))));

                if (passive[i] > 0)
                {
                    if (passive[i] < 2)
                        rhonew[i] = 1;
                    else
                        rhonew[i] = 0;
                }
                // the determination of g is also done at every design element... clearly this is the brute force stuff
                g += rhonew[i] * (1 - passive[i]);
            }

            // Relative excess over the target. For example, with volfrac 0.5 and 100 active
            // elements a sum of 55 gives g = 0.1. A positive g raises the lower bound and pushes
            // densities down.
            g = g / (volfrac*nactive) - 1;
            // figure out which lagrange multiplier contributed to the phi(rho)
            if (g > 0)
                l1 = lmid;
            else
                l2 = lmid;
        }

        for (int i = 0; i < ndes; i++)
            rho[i] = rhonew[i];
    }

    #endregion

    #region main attractions/Solvers
    /// <summary>
    /// calculates displacement vector with current nodal positions and loads
    /// </summary>
    private void SolveStateCHOL(int loop)
    {
        for (int i = 0; i < ndof; i++)
        {
            u[i] = 0;
            F[i] = 0;
            tmp[i] = 0;
        }

        // f & f1 indicate indices of traction/load x & y directions
        for (int i = 0; i < forces.Length; i++)
        {
            // Nodes are numbered column by column: node = x * ny + y, dof = 2 * node, plus 1 for
            // the y component. With ny = 3, node (2,1) is 7, giving dofs 14 and 15. Repeated
            // entries for the same node add up.
            int f = 2 * ((int)Math.Round(forces[i].x) * (ny) + (int)Math.Round(forces[i].y));
            int f1 = 2 * ((int)Math.Round(forces[i].x) * (ny) + (int)Math.Round(forces[i].y)) + 1;
            // force indices of external forces based on node and direction storage bins
            F[f] += forces[i].z;
            F[f1] += forces[i].w;

            // Keeps a copy of the load vector, since F is replaced by the displacements after the
            // solve.
            tmp[f] += forces[i].z;
            tmp[f1] += forces[i].w;
        }

        //pin "third" boundary conditions using the penalty method 
        int[] eDof = new int[supports.Length];
        for (int i = 0; i < supports.Length; i++)
        {
            // z selects the constrained component: 0 for x, 1 for y.
            int n = 2 * ((int)Math.Round(supports[i].x) * (ny) + (int)Math.Round(supports[i].y)) + (int)supports[i].z;
            eDof[i] = n;
        }

        // finite element stiffness, indiex the global stiffness matrix KK, using the solver class, materials are 
        // FULLY calibrated in all analyses, just the design is changing at this stage
        Assemble();

        // Supports are applied by adding a large stiffness to the diagonal of each constrained
        // dof. This must come after Assemble, which zeroes KK. A repeated support adds the penalty
        // again.
        double bigNumber = 1e8;
        for (int i = 0; i < supports.Length; i++)
            KK.AddValue(eDof[i], eDof[i], bigNumber);

        // Symbolic analysis runs only on the first iteration of each Optimizer call (loop starts
        // at 1). Assemble always adds values at the same positions, so the sparsity pattern never
        // changes between iterations and only the numeric factorization is redone.
        if (loop == 1) LDL.Symbolic(KK);
        LDL.Factorize(KK);
        // Solve overwrites F with the solution, which is why the loads are also copied into tmp
        // for the compliance sum.
        LDL.Solve(F);

        for (int i = 0; i < ndof; i++)
            u[i] = F[i];
    }
    private void Assemble()
    {
        // assemble system stiffness matrix KK using 0-1 DESIGN variables rho, assume
        // y - horizontal, x - vertical, go to every element and every design material 
        // element within each macro fe and do this --> K = Ke0*rho0^l + Ke1*rho1^l 
        // (+ Ke2*rho2^l+ Ke3+rho3^l l is penalization power, good value is 3), key 
        // assumption is that x & y values from Ex and Ey are sitting in the same spot, 
        // this is a MACROSCALE ANALYSIS, coarse mesh of all the finite elements with 
        // dense design variables within each... penalization for intermediate densities
        KK.SetZero();
        double B, th, Ex, Ey;
        for (int i = 0; i < nex; i++)
            for (int j = 0; j < ney; j++)
            {
                int n1 = (ny) * i + j;
                int n2 = (ny) * (i + 1) + j;

                int[] eDof = new int[8] { 
                        2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1 , 2 * n2 + 2, 2 * n2 + 3,  2 * n1 + 2, 2 * n1 + 3
                };

                // youngs modulus
                B = Math.Pow(rho[j + i * ney], penal);
                th = theta[j + i * ney];

                Ex = Emin + (Emax - Emin) * B;
                Ey = Emin + (Emax / ratio - Emin) * B;
                // material design element
                if (passive[j + i * ney] > 0)
                    Ey = Ex;

                double[,] D1 = Dglobal(Ex, Ey, nu, th);
                double[,] KE1 = KEortho(D1);

                for (int k = 0; k < 8; k++)
                    for (int l = 0; l < 8; l++)
                        KK.AddValue(eDof[k], eDof[l], KE1[k, l]);
            }

        // finalizing the sparse matrix structure for the macroscale analysis
        KK.Assemble();
    }

    // global stiffness matrix in terms of design variables
    private double[,] Dglobal(double Ex, double Ey, double nu, double theta)
    {
        double[,] D = new double[3, 3];
        double[,] D1 = new double[3, 3];
        double[,] S = new double[3, 3];
        double[,] S1 = new double[3, 3];
        double[,] Dgl = new double[3, 3];

        double Ex1, s, c, c2, s2, cs;

        Ex1 = 1 - nu * nu * Ey / Ex;
        D[0, 0] = Ex / Ex1;
        D[0, 1] = Ex * nu * Ey / Ex / Ex1;
        D[0, 2] = 0;
        D[1, 0] = Ex * nu * Ey / Ex / Ex1;
        D[1, 1] = Ey / Ex1;
        D[1, 2] = 0;
        D[2, 0] = 0;
        D[2, 1] = 0;
        D[2, 2] = Ex / Ex1 * (1 - Ey / Ex * nu * nu) / 2 / (1 + nu);

        s = Math.Sin(theta);
        c = Math.Cos(theta);
        s2 = s * s;
        c2 = c * c;
        cs = c * s;

        S[0, 0] = c2; S[0, 1] = s2; S[0, 2] = cs;
        S[1, 0] = s2; S[1, 1] = c2; S[1, 2] = -cs;
        S[2, 0] = -2 * cs; S[2, 1] = 2 * cs; S[2, 2] = c2 - s2;

        // Rotated stiffness is S^T * D * S, built in two products.
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
            {
                S1[i, j] = S[j, i]; // transposing, backwards of C++

                D1[i, j] = 0;
                for (int k = 0; k < 3; k++)
                    D1[i, j] += D[i, k] * S[k, j];
            }

        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
            {
                Dgl[i, j] = 0;
                for (int k = 0; k < 3; k++)
                    Dgl[i, j] += S1[i, k] * D1[k, j];
            }

        return Dgl;
    }
    private double[,] dDglobal(double Ex, double Ey, double dExdx, double dEydx, double nu, double theta)
    {
        double[,] dDgl = new double[3, 3];
        double[,] D2 = new double[3, 3];
        double[,] D3 = new double[3, 3];
        double[,] dD = new double[3, 3];
        double[,] dS = new double[3, 3];
        double[,] B3 = new double[3, 3];
        double[,] S = new double[3, 3];
        double[,] S1 = new double[3, 3];

        // A1 = (Ex - nu^2 Ey)^2 is the common denominator of the derivatives of D. Example:
        // dD[0,0] = d/dEx of Ex^2 / (Ex - nu^2 Ey).
        double A1 = Math.Pow(Ex - nu * nu * Ey, 2);
        double A2 = -Math.Pow(nu, 3) * Math.Pow(Ey, 2);
        double A3 = -Math.Pow(nu, 2) * Math.Pow(Ey, 2);
        dD[0, 0] = Ex * (Ex - 2 * nu * nu * Ey) / A1; dD[0, 1] = A2 / A1; dD[0, 2] = 0;
        dD[1, 0] = dD[0, 1]; dD[1, 1] = A3 / A1; dD[1, 2] = 0;
        dD[2, 0] = 0; dD[2, 1] = 0; dD[2, 2] = .5 / (1 + nu);

        dS[0, 0] = Math.Pow(Ex * nu, 2) / A1; dS[0, 1] = Math.Pow(Ex, 2) * nu / A1; dS[0, 2] = 0;
        dS[1, 0] = dS[0, 1]; dS[1, 1] = Math.Pow(Ex, 2) / A1; dS[1, 2] = 0;
        // The shear term Ex / (2(1 + nu)) does not depend on Ey, so its Ey-derivative is 0.
        dS[2, 0] = 0; dS[2, 1] = 0; dS[2, 2] = 0;

        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                B3[i, j] = dD[i, j] * dExdx + dS[i, j] * dEydx;

        double s = Math.Sin(theta);
        double c = Math.Cos(theta);
        double s2 = s * s;
        double c2 = c * c;
        double cs = c * s;

        S[0, 0] = c2; S[0, 1] = s2; S[0, 2] = cs;
        S[1, 0] = s2; S[1, 1] = c2; S[1, 2] = -cs;
        S[2, 0] = -2 * cs; S[2, 1] = 2 * cs; S[2, 2] = c2 - s2;

        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
            {
                S1[i, j] = S[j, i];
                D3[i, j] = 0;
                for (int k = 0; k < 3; k++)
                    D3[i, j] += B3[i, k] * S[k, j];
            }

        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
            {
                dDgl[i, j] = 0;
                for (int k = 0; k < 3; k++)
                    dDgl[i, j] += S1[i, k] * D3[k, j];
            }

        return dDgl;
    }
    /// <summary>
    /// Closed-form 8x8 stiffness of a unit square bilinear element for any 3x3 material matrix D,
    /// in eDof order.
    /// </summary>
    private double[,] KEortho(double[,] D)
    {
        double[,] KE = new double[8, 8];
        double d11 = D[0, 0];
        double d12 = D[0, 1];
        double d13 = D[0, 2];
        double d21 = D[1, 0];
        double d22 = D[1, 1];
        double d23 = D[1, 2];
        double d31 = D[2, 0];
        double d32 = D[2, 1];
        double d33 = D[2, 2];

        KE[0, 0] = 1.0 / 3.0 * d11 + 1.0 / 3 * d33 + 0.25 * d31 + 0.25 * d13;
        KE[0, 1] = 1.0 / 3.0 * d13 + 1.0 / 3 * d32 + 0.25 * d12 + 0.25 * d33;
        KE[0, 2] = -1.0 / 3.0 * d11 + 1.0 / 6 * d33 - 0.25 * d31 + 0.25 * d13;
        KE[0, 3] = -1.0 / 3.0 * d13 + 1.0 / 6 * d32 + 0.25 * d12 - 0.25 * d33;
        KE[0, 4] = -1.0 / 6.0 * d11 - 1.0 / 6 * d33 - 0.25 * d31 - 0.25 * d13;
        KE[0, 5] = -1.0 / 6.0 * d13 - 1.0 / 6 * d32 - 0.25 * d12 - 0.25 * d33;
        KE[0, 6] = 1.0 / 6.0 * d11 - 1.0 / 3 * d33 + 0.25 * d31 - 0.25 * d13;
        KE[0, 7] = 1.0 / 6.0 * d13 - 1.0 / 3 * d32 - 0.25 * d12 + 0.25 * d33;
        KE[1, 0] = 1.0 / 3.0 * d31 + 1.0 / 3 * d23 + 0.25 * d21 + 0.25 * d33;
        KE[1, 1] = 1.0 / 3.0 * d33 + 1.0 / 3 * d22 + 0.25 * d32 + 0.25 * d23;
        KE[1, 2] = -1.0 / 3.0 * d31 + 1.0 / 6 * d23 - 0.25 * d21 + 0.25 * d33;
        KE[1, 3] = -1.0 / 3.0 * d33 + 1.0 / 6 * d22 + 0.25 * d32 - 0.25 * d23;
        KE[1, 4] = -1.0 / 6.0 * d31 - 1.0 / 6 * d23 - 0.25 * d21 - 0.25 * d33;
        KE[1, 5] = -1.0 / 6.0 * d33 - 1.0 / 6 * d22 - 0.25 * d32 - 0.25 * d23;
        KE[1, 6] = 1.0 / 6.0 * d31 - 1.0 / 3 * d23 + 0.25 * d21 - 0.25 * d33;
        KE[1, 7] = 1.0 / 6.0 * d33 - 1.0 / 3 * d22 - 0.25 * d32 + 0.25 * d23;
        KE[2, 0] = -1.0 / 3.0 * d11 + 1.0 / 6 * d33 + 0.25 * d31 - 0.25 * d13;
        KE[2, 1] = -1.0 / 3.0 * d13 + 1.0 / 6 * d32 - 0.25 * d12 + 0.25 * d33;
        KE[2, 2] = 1.0 / 3.0 * d11 + 1.0 / 3 * d33 - 0.25 * d31 - 0.25 * d13;
        KE[2, 3] = 1.0 / 3.0 * d13 + 1.0 / 3 * d32 - 0.25 * d12 - 0.25 * d33;
        KE[2, 4] = 1.0 / 6.0 * d11 - 1.0 / 3 * d33 - 0.25 * d31 + 0.25 * d13;
        KE[2, 5] = 1.0 / 6.0 * d13 - 1.0 / 3 * d32 + 0.25 * d12 - 0.25 * d33;
        KE[2, 6] = -1.0 / 6.0 * d11 - 1.0 / 6 * d33 + 0.25 * d31 + 0.25 * d13;
        KE[2, 7] = -1.0 / 6.0 * d13 - 1.0 / 6 * d32 + 0.25 * d12 + 0.25 * d33;
        KE[3, 0] = -1.0 / 3.0 * d31 + 1.0 / 6 * d23 + 0.25 * d21 - 0.25 * d33;
        KE[3, 1] = -1.0 / 3.0 * d33 + 1.0 / 6 * d22 - 0.25 * d32 + 0.25 * d23;
        KE[3, 2] = 1.0 / 3.0 * d31 + 1.0 / 3 * d23 - 0.25 * d21 - 0.25 * d33;
        KE[3, 3] = 1.0 / 3.0 * d33 + 1.0 / 3 * d22 - 0.25 * d32 - 0.25 * d23;
        KE[3, 4] = 1.0 / 6.0 * d31 - 1.0 / 3 * d23 - 0.25 * d21 + 0.25 * d33;
        KE[3, 5] = 1.0 / 6.0 * d33 - 1.0 / 3 * d22 + 0.25 * d32 - 0.25 * d23;
        KE[3, 6] = -1.0 / 6.0 * d31 - 1.0 / 6 * d23 + 0.25 * d21 + 0.25 * d33;
        KE[3, 7] = -1.0 / 6.0 * d33 - 1.0 / 6 * d22 + 0.25 * d32 + 0.25 * d23;
        KE[4, 0] = -1.0 / 6.0 * d11 - 1.0 / 6 * d33 - 0.25 * d31 - 0.25 * d13;
        KE[4, 1] = -1.0 / 6.0 * d13 - 1.0 / 6 * d32 - 0.25 * d12 - 0.25 * d33;
        KE[4, 2] = 1.0 / 6.0 * d11 - 1.0 / 3 * d33 + 0.25 * d31 - 0.25 * d13;
        KE[4, 3] = 1.0 / 6.0 * d13 - 1.0 / 3 * d32 - 0.25 * d12 + 0.25 * d33;
        KE[4, 4] = 1.0 / 3.0 * d11 + 1.0 / 3 * d33 + 0.25 * d31 + 0.25 * d13;
        KE[4, 5] = 1.0 / 3.0 * d13 + 1.0 / 3 * d32 + 0.25 * d12 + 0.25 * d33;
        KE[4, 6] = -1.0 / 3.0 * d11 + 1.0 / 6 * d33 - 0.25 * d31 + 0.25 * d13;
        KE[4, 7] = -1.0 / 3.0 * d13 + 1.0 / 6 * d32 + 0.25 * d12 - 0.25 * d33;
        KE[5, 0] = -1.0 / 6.0 * d31 - 1.0 / 6 * d23 - 0.25 * d21 - 0.25 * d33;
        KE[5, 1] = -1.0 / 6.0 * d33 - 1.0 / 6 * d22 - 0.25 * d32 - 0.25 * d23;
        KE[5, 2] = 1.0 / 6.0 * d31 - 1.0 / 3 * d23 + 0.25 * d21 - 0.25 * d33;
        KE[5, 3] = 1.0 / 6.0 * d33 - 1.0 / 3 * d22 - 0.25 * d32 + 0.25 * d23;
        KE[5, 4] = 1.0 / 3.0 * d31 + 1.0 / 3 * d23 + 0.25 * d21 + 0.25 * d33;
        KE[5, 5] = 1.0 / 3.0 * d33 + 1.0 / 3 * d22 + 0.25 * d32 + 0.25 * d23;
        KE[5, 6] = -1.0 / 3.0 * d31 + 1.0 / 6 * d23 - 0.25 * d21 + 0.25 * d33;
        KE[5, 7] = -1.0 / 3.0 * d33 + 1.0 / 6 * d22 + 0.25 * d32 - 0.25 * d23;
        KE[6, 0] = 1.0 / 6.0 * d11 - 1.0 / 3 * d33 - 0.25 * d31 + 0.25 * d13;
        KE[6, 1] = 1.0 / 6.0 * d13 - 1.0 / 3 * d32 + 0.25 * d12 - 0.25 * d33;
        KE[6, 2] = -1.0 / 6.0 * d11 - 1.0 / 6 * d33 + 0.25 * d31 + 0.25 * d13;
        KE[6, 3] = -1.0 / 6.0 * d13 - 1.0 / 6 * d32 + 0.25 * d12 + 0.25 * d33;
        KE[6, 4] = -1.0 / 3.0 * d11 + 1.0 / 6 * d33 + 0.25 * d31 - 0.25 * d13;
        KE[6, 5] = -1.0 / 3.0 * d13 + 1.0 / 6 * d32 - 0.25 * d12 + 0.25 * d33;
        KE[6, 6] = 1.0 / 3.0 * d11 + 1.0 / 3 * d33 - 0.25 * d31 - 0.25 * d13;
        KE[6, 7] = 1.0 / 3.0 * d13 + 1.0 / 3 * d32 - 0.25 * d12 - 0.25 * d33;
        KE[7, 0] = 1.0 / 6.0 * d31 - 1.0 / 3 * d23 - 0.25 * d21 + 0.25 * d33;
        KE[7, 1] = 1.0 / 6.0 * d33 - 1.0 / 3 * d22 + 0.25 * d32 - 0.25 * d23;
        KE[7, 2] = -1.0 / 6.0 * d31 - 1.0 / 6 * d23 + 0.25 * d21 + 0.25 * d33;
        KE[7, 3] = -1.0 / 6.0 * d33 - 1.0 / 6 * d22 + 0.25 * d32 + 0.25 * d23;
        KE[7, 4] = -1.0 / 3.0 * d31 + 1.0 / 6 * d23 + 0.25 * d21 - 0.25 * d33;
        KE[7, 5] = -1.0 / 3.0 * d33 + 1.0 / 6 * d22 - 0.25 * d32 + 0.25 * d23;
        KE[7, 6] = 1.0 / 3.0 * d31 + 1.0 / 3 * d23 - 0.25 * d21 - 0.25 * d33;
        KE[7, 7] = 1.0 / 3.0 * d33 + 1.0 / 3 * d22 - 0.25 * d32 - 0.25 * d23;

        return KE;
    }

    /// <summary>
    /// One constant 3x8 strain-displacement matrix shared by all elements. It maps the eight
    /// element dofs, in eDof order, to the strains exx, eyy and gxy.
    /// </summary>
    private void SetBmat()
    {
        Bmat[0, 0] = -.5; Bmat[0, 1] = 0; Bmat[0, 2] = .5; Bmat[0, 3] = 0; Bmat[0, 4] = 0.5; Bmat[0, 5] = 0; Bmat[0, 6] = -0.5; Bmat[0, 7] = 0;
        Bmat[1, 0] = 0; Bmat[1, 1] = -.5; Bmat[1, 2] = 0; Bmat[1, 3] = -.5; Bmat[1, 4] = 0; Bmat[1, 5] = .5; Bmat[1, 6] = 0; Bmat[1, 7] = 0.5;
        Bmat[2, 0] = -.5; Bmat[2, 1] = -.5; Bmat[2, 2] = -.5; Bmat[2, 3] = .5; Bmat[2, 4] = 0.5; Bmat[2, 5] = 0.5; Bmat[2, 6] = 0.5; Bmat[2, 7] = -0.5;
    }
    private void SetFilterMat()
    {
        //  structure of the H and Hs matrices as follows:
        //  H = [H1,...,H5] organized in columns
        //  Hs = [Hs1;...;Hs5] organized in rows
        //  filter matrix, hp definded in lecture notes pg 244... i = 1E3...5E4 nonzero entries

        // horizontal number of design elements   number of design elements in column
        int nelxh = nex * nd, nelyh = ney * nd;

        for (int i = 0; i < nelxh; i++)
            for (int j = 0; j < nelyh; j++)
            {
                // linear indice approach, only adding onto the design variables within the filter radius
                int e1 = (i) * (nelyh) + (j);

                // Weights are rmin minus the centre distance, clipped at 0. The loop window can
                // include cells with zero weight, which add nothing.
                for (int k = Max(i - (int)Math.Ceiling(rmin) - 1, 0); k < Min((i) +
                    (int)Math.Ceiling(rmin), nelxh); k++)
                    for (int l = Max(j - (int)Math.Ceiling(rmin) - 1, 0); l < Min((j) +
                        (int)Math.Ceiling(rmin), nelyh); l++)
                    {
                        int e2 = (k) * (nelyh) + l;
                        // pg 244 of notes
                        double sumVal = Max(0, rmin - Math.Sqrt((i - k) * (i - k) + (j - l) * (j - l)));
                        // connect H1 with it's neighbors pg 250 number of element neighbor system... 
                        H1.AddValue(e1, e2, sumVal);
                    }
            }

        H1.Assemble();

        // need them to be the row sum of H for each
        double[] tmp = new double[ndes];

        for (int k = 0; k < ndes; k++)
            tmp[k] = 1.0;

        // Multiplying by a vector of ones gives the row sums of H1.
        H1.MatVecProd(tmp, Hs1);
    }

    /// <summary>
    /// Fields share one offset, so writing either field reinterprets the same 64 bits as the other
    /// type.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    private struct DoubleLongUnion
    {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public double d;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public long tmp;
    }
    /// <summary>
    /// fast approximate square root
    /// </summary>
    /// <returns>z sqaure root</returns>
    public static double Sqrt(double z)
    {
        if (z == 0) return 0;

        DoubleLongUnion conv;
        conv.tmp = 0;
        double xhalf = 0.5 * z;

        conv.d = z;
        conv.tmp = 0x5fe6ec85e7de30da - (conv.tmp >> 1);
        conv.d = conv.d * (1.5 - xhalf * conv.d * conv.d );

        return conv.d * z;
    }
    private double Min(double d1, double d2)
    {
        return d1 < d2 ? d1 : d2;
    }
    private double Max(double d1, double d2)
    {
        return d1 > d2 ? d1 : d2;
    }
    private int Min(int d1, int d2)
    {
        return d1 < d2 ? d1 : d2;
    }
    private int Max(int d1, int d2)
    {
        return d1 > d2 ? d1 : d2;
    }
    #endregion

    #region things grasshopper interacts with

    /// <summary>
    /// for updating external forces and boundary conditions during the optimization process
    /// </summary>
    /// <param name="forceIN"></param>
    /// <param name="supportIN"></param>
    public void UpdateSettings(Vector4[] forceIN, Vector4[] supportIN)
    {
        // The arrays are kept by reference. F is rebuilt from them on every solve, so changes take
        // effect at the next iteration.
        forces = forceIN;
        supports = supportIN;
    }

    /// <summary>
    /// for final evaluation of optimized topology, statistical results then retrieved
    /// </summary>
    /// <param name="rhoOut"></param>
    /// <param name="St"></param>
    public void GetDesign(List<double> rhoOut, List<string> St)
    {
        // An abort message takes priority over the progress text.
        if (E != String.Empty)
            St.Add(E);
        else
            St.Add(S);

        // Both lists are appended to, not cleared.
        rhoOut.AddRange(rho);
    }

    #endregion
}

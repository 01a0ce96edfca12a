/*
 * Lays out two stiff material phases on a rectangular grid of four-node elements to lower
 * compliance under two volume targets. Init sizes every array, builds the filter matrix and writes
 * the uniform starting design, and it must run before Optimizer. Each Optimizer pass may realign
 * element material angles from the last displacements, assembles and solves the stiffness system,
 * and turns compliance derivatives from OrthoSens into filtered sensitivities. OC then updates one
 * of the two density sets. Assembly and sensitivity share the same moduli blend, rotation and
 * element stiffness routine, and GetDesign reads the densities and status text afterwards.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Keeps mesh sizes, both density sets, solver objects and message strings between calls. rho,
/// rhoold and df store set 1 at indices 0 to ndes-1 and set 2 at ndes to 2*ndes-1. Elements are
/// numbered ey + ex*ney, so the y index runs fastest.
/// </summary>
public class OrthoTopOptKernel2mat
{
    // Max and min Young's modulus
    private double Emax = 1.0;
    /// <summary>
    /// Emin stays above zero so that Ex from the blend never reaches 0, because Dglobal, AlignAngle
    /// and OrthoSens divide by Ex when they derive the second Poisson ratio.
    /// </summary>
    private double Emin = 1e-6;
    // Poisson's ratio
    private double nu = 0.2;
    /// <summary>
    /// Each entry is a point load: x and y are node grid indices, rounded to integers in
    /// SolveStateCHOL, and z and w are the load components added to that node's x and y degrees of
    /// freedom.
    /// </summary>
    private Vector4[] forces = new Vector4[0];
    /// <summary>
    /// Each entry holds one degree of freedom: x and y give the node grid indices, and z, cast to
    /// int, is added to the node's x index, so 0 selects the x direction and 1 the y direction.
    /// </summary>
    private Vector4[] supports = new Vector4[0];
    // Timer for the whole optimization
    private Stopwatch DB_TotalTime = new Stopwatch();

    // Allocate design variables, etc
    private int nex;
    /// <summary>
    /// nex and ney count elements in x and y, while nx and ny count nodes, one more each way. Nodes
    /// are numbered x*ny + y, with two degrees of freedom each.
    /// </summary>
    private int ney;
    private int nx;
    private int ny;
    private int nn;
    private int ndof;
    private int nd;
    /// <summary>
    /// Length of one design set; rho, rhoold and df hold two sets back to back and so have length
    /// 2*ndes.
    /// </summary>
    private int ndes;
    private int nactive;
    // Status message
    private string S;
    // Error message
    private string E = String.Empty;
    // Allowed volume fraction
    private double volfrac1;
    /// <summary>
    /// Volume target for set 2, used by OC on iterations where counter is 0.
    /// </summary>
    private double volfrac2;
    // Filter radius
    private double rmin;
    // Penalty factor
    private double penal;
    // Constraint value
    private double g;
    // Design variables
    private double[] rho;
    // Old design variables
    private double[] rhoold;
    // Intermediate design variables
    private double[] rhonew;
    // Design sensitivities
    private double[] df;
    // Intermediate sensitivity
    private double[] dftmp;
    // Filtered sensitivities
    private double[] dfSmooth;
    /// <summary>
    /// Global displacement vector, copied from the solver in SolveStateCHOL and read by
    /// AlignMaterial and OrthoSens for element strains and energies.
    /// </summary>
    private double[] u;
    // Vector of external point loads
    private double[] F;
    // Temporary vector for external loads
    private double[] tmp;
    // Stiffness matrix for an element
    private double[] KE;
    // Relation between E values of phase 1 and 3 (not optimized):
    private double ratio;
    // Angle matrix, containing the angle of alteration for each element with respect to the x asis
    private double[] theta;
    // Array of passive regions
    private int[] passive;

    // Matrix containing the strain-displacement relationship for each of the 8 nodes of the element
    private double[,] Bmat;
    // Selects which design variable set is updated
    private int counter;
    // Global stiffness matrix
    private MatrixCCS KK;
    /// <summary>
    /// Sparse factorization of KK; its symbolic phase runs only on the first iteration of each
    /// Optimizer call, and the numeric factorization runs on every iteration.
    /// </summary>
    private SparseLDL LDL;
    // Sensitivity filter
    private MatrixCCS H1;
    /// <summary>
    /// Row sums of H1, obtained as H1 times a vector of ones; they normalize the filtered
    /// sensitivities.
    /// </summary>
    private double[] Hs1;

    /// <summary>
    /// Copies the problem settings, sizes all arrays for the grid and subdivision count, builds the
    /// filter and strain matrices, and writes the starting design. passiveIn must hold at least
    /// ndes entries. Passive code 1 marks a cell solid in both sets, and any code of 2 or more
    /// marks it void.
    /// </summary>
    public void Init
      (
        int nelx,
        int nely,
        double volfracIn1,
        double volfracIn2,
        double rminIn,
        double penalIn,
        double ratioIn,
        int ndopt,
        Vector4[] forces,
        Vector4[] supports,
        int[] passiveIn
      )
    {
        nex = nelx;
        ney = nely;
        volfrac1 = volfracIn1;
        volfrac2 = volfracIn2;
        rmin = rminIn;
        //Multiply rmin with the subdivisions of the element, such that element sizes stay approx the same
        rmin *= ndopt;
        penal = penalIn;
        ratio = ratioIn;

        // Calculate the amount of nodes in the matrix
        nx = nex + 1;
        // With nelx 10 and nely 5, the grid has 11 by 6 nodes, 66 nodes and 132 degrees of
        // freedom; with ndopt 2 it has ndes = 20*10 = 200 design cells.
        ny = ney + 1;
        // Amount of nodes
        nn = nx * ny;
        // Degrees of freedom
        ndof = 2 * nn;
        //resolution of geometry (microstructures within element)
        nd = ndopt;
        //number of elements for optimization
        ndes = nex * nd * ney * nd;

        //Organize all design variables per parameter
        rho = new double[2 * ndes];
        rhoold = new double[2 * ndes];
        theta = new double[ndes];
        passive = new int[ndes];

        // Sensitivities
        df = new double[2 * ndes];
        // dfSmooth and dftmp hold one set at a time, and the filter in Optimizer uses them once
        // per set.
        dfSmooth = new double[ndes];
        dftmp = new double[ndes];

        // Auxiliary variables
        rhonew = new double[2 * ndes];

        // Stiffness matrix
        // Global displacement vector
        u = new double[ndof];
        // Vector of external point loads
        F = new double[ndof];
        // Temporary vector for external loads
        tmp = new double[ndof];
        // Allocate CCS (compressed column storage) matrix
        KK = new MatrixCCS(ndof, ndof);
        // Allocate LDL solver
        LDL = new SparseLDL(ndof);

        // Strain-displacement matrix
        Bmat = new double[3, 8];

        // Sensitivity filter
        H1 = new MatrixCCS(ndes, ndes);
        Hs1 = new double[ndes];// [h-1]T[1]

        // Must come after H1 and Hs1 are allocated and after rmin is scaled, since the filter
        // weights use the scaled radius.
        SetFilterMat();

        // Count active elements
        nactive = ndes;
        //Set initial design in rho
        for (int i = 0; i < ndes; ++i)
        {
            // Every cell starts at the two volume targets, so with no passive cells both
            // constraints start exactly at g = 0; passive entries overwrite this below.
            rho[i] = volfrac1;
            rho[ndes + i] = volfrac2;
            // theta
            theta[i] = 0.0;
            // Only values above 0 count as passive, both here and in every other test in the
            // class.
            passive[i] = passiveIn[i];
            // nactive starts from the design element count and drops by one for each passive
            // entry. OC uses it as the denominator of the volume constraint.
            if (passive[i] > 0)
            {
                nactive--;
                // Code 1 fills both sets with material, and any larger code empties both.
                if (passive[i] < 2)
                {
                    rho[i] = 1;
                    rho[ndes + i] = 1;
                }
                else
                {
                    rho[i] = 0;
                    rho[ndes + i] = 0;
                }
            }
        }


        KE = new double[64 * nd * nd];
        SetBmat();

        // Stores the load and support arrays passed in; SolveStateCHOL reads them on every
        // iteration.
        UpdateSettings(forces, supports);

        Console.WriteLine("Init Done");
    }

    /// <summary>
    /// Runs the design loop until the largest density change in either set is 0.01 or less, or
    /// until 1000 iterations pass. It leaves the result in rho and a status line in S. Each pass
    /// updates only one density set, so the two sets move in turns.
    /// </summary>
    public void Optimizer()
    {
        double change = 1.0;
        counter = 0;
        // This is a three-deep compliance history: f0val is two steps back, f1val one step back
        // and f1valold the newest. The starting values fall steadily, so the first comparison sees
        // no change of direction.
        double f0val = 1e12, f1val = 1e11, f1valold = 1e10;
        int countsign = 0, loop = 0;
        // An abort message of an earlier run is cleared.
        E = String.Empty;
        DB_TotalTime.Start();
        while (change > 0.01 && loop < 1000)
        {
            // Increase iteration counter
            loop++;
            // Toggle the design variable set to update
            if (counter == 0)
            {
                // counter is 0 on entry, so the first iteration sets it to 1 and OC updates set 1;
                // the second sets it back to 0 for set 2, and so on.
                counter++;
            }
            else
            {
                counter = 0;
            }

            // Set new design to old for convergence check
            for (int i = 0; i < ndes; i++)
            {
                // rhoold snapshots both sets so that change can measure the step of whichever set
                // OC moves.
                rhoold[i] = rho[i];
                rhoold[ndes + i] = rho[ndes + i];
            }

            // Count changes of direction in the compliance history
            if (Math.Sign(f1val - f0val) != Math.Sign(f1valold - f1val))
            {
                // For example, compliance going 5, 4, 4.5 gives signs -1 and +1, which counts one
                // reversal. A zero difference gives sign 0 and also counts.
                countsign++;
            }

            // Once countsign reaches 5, the angles keep their last values for the rest of this
            // call; countsign is local and starts at 0 on each call.
            if (countsign < 5)
            {
                // Set the appropriate angle for the neccesary orientation of the material, based on the previous iteration
                AlignMaterial();
            }

            // Perform FE-Analysis
            SolveStateCHOL(loop);
            // Shifts the history before the new compliance is written into f1valold.
            f0val = f1val;
            f1val = f1valold;
            // Calculate compliance
            f1valold = 0.0;
            // Compliance is the dot product of the loads with the displacements. tmp is used here
            // because SolveStateCHOL reads the displacements back out of F.
            for (int i = 0; i < ndof; ++i)
                f1valold += tmp[i] * u[i];
            // Calc sens
            OrthoSens();
            // Filter sens
            for (int i = 0; i < ndes; i++)
            {
                // Density-weighted filter for set 1: each sensitivity times its density is summed
                // with the H1 weights, then divided by the weight sum Hs1 and by the cell's own
                // density.
                dftmp[i] = df[i] * rho[i];
            }
            H1.MatVecProd(dftmp, dfSmooth);
            for (int i = 0; i < ndes; i++)
            {
                df[i] = dfSmooth[i] / Hs1[i] / rho[i];
            }
            for (int i = 0; i < ndes; i++)
            {
                // Same filter for set 2, reusing dftmp and dfSmooth as scratch, so set 1's
                // filtered values must already be written back into df.
                dftmp[i] = df[ndes + i] * rho[ndes + i];
            }
            H1.MatVecProd(dftmp, dfSmooth);
            for (int i = 0; i < ndes; i++)
            {
                df[ndes + i] = dfSmooth[i] / Hs1[i] / rho[ndes + i];
            }

            // Optimility criteria
            OC();
            // Compute the change by the inf. norm
            change = 0.0;
            for (int j = 0; j < ndes; j++)
            {
                // Infinity norm over both sets; the set OC left untouched contributes zero, so
                // change reflects the set just updated.
                change = Math.Max(Math.Abs(rhoold[ndes + j] - rho[ndes + j]), Math.Max(Math.Abs(rhoold[j] - rho[j]), change));
            }
            // Abort oscillating solutions with large errors.
            if (Math.Abs(f1valold) > 1e10)
            {
                change = 0.000001;
                E = "OPTIMIZATION ABORTED!";
            }
            // Write iteration history
            S = "no. of iterations: " + loop + ",  compliance: " + f1valold.ToString("e3") + ",  constraint: " + g.ToString("e3");
        }
        DB_TotalTime.Stop();
        // The elapsed time is appended once, after the loop, to the last iteration line.
        S += ",  time: " + DB_TotalTime.Elapsed;

    }

    /// <summary>
    /// Sets a new angle for each element from the displacements of the previous solve. It rebuilds
    /// the moduli as Assemble does, forms one strain per element through the constant matrix Bmat
    /// and passes both to AlignAngle. Loops cover nex by ney elements and index theta, rho and
    /// passive with ey + ex*ney.
    /// </summary>
    private void AlignMaterial()
    {
        double E1, E3, Ex, angle, pass;
        //Loop through element
        for (int ex = 0; ex < nex; ex++)
        {
            for (int ey = 0; ey < ney; ey++)
            {
                // E1 and E3 are the penalized densities; for example, rho 0.5 with penal 3 gives
                // 0.125.
                E1 = Math.Pow(rho[ey + ex * ney], penal);
                E3 = Math.Pow(rho[ndes + ey + ex * ney], penal);
                angle = theta[ey + ex * ney];
                // Same moduli blend as in Assemble.
                Ex = Emin + (Emax - Emin) * E1 + ((Emax / ratio) - Emin) * E3 + (Emin - (Emax / ratio)) * E1 * E3;
                double Ey = Emin + ((Emax / ratio) - Emin) * E1 + (Emax - Emin) * E3 + (Emin - (Emax / ratio)) * E1 * E3;
                // pass records which passive override applies, so AlignAngle uses the same Poisson
                // ratios as Dglobal.
                pass = 0;
                if (passive[ey + ex * ney] > 0)
                {
                    if (passive[ey + ex * ney] < 2)
                    {
                        Ex = Emax;
                        Ey = Emax;
                        pass = 1;
                    }
                    else
                    {
                        Ex = Emin;
                        Ey = Emin;
                        pass = 2;
                    }
                }
                // Local node order is (ex, ey), (ex+1, ey), (ex+1, ey+1), (ex, ey+1). For ex 0, ey
                // 0 and ny 11, edof is 0, 1, 22, 23, 24, 25, 2, 3.
                int n1 = (ny) * ex + ey;
                int n2 = (ny) * (ex + 1) + ey;
                int[] edof = { 2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1, 2 * n2 + 2, 2 * n2 + 3, 2 * n1 + 2, 2 * n1 + 3 };
                // xp holds xx strain, yy strain and shear strain as Bmat times the eight element
                // displacements; it starts at zero because new arrays are zero-filled.
                double[] xp = new double[3];
                // First calculate the strain (in local coordinate system)
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        xp[i] += Bmat[i, j] * u[edof[j]];
                    }
                }
                // Calculate the new thetha for the element
                theta[ey + ex * ney] = AlignAngle(Ex, Ey, nu, angle, (int)pass, xp);

            }
        }
    }
    /// <summary>
    /// Builds the element's constitutive matrix rotated by its current angle, multiplies it by the
    /// strain vector ee, and returns the principal direction of the resulting (xx, yy, xy) vector
    /// turned by a quarter turn. The result lies in (0, pi] because Atan2 returns values in (-pi,
    /// pi].
    /// </summary>
    private double AlignAngle(double Ex, double Ey, double nu, double theta, int pass, double[] ee)
    {
        double target = 0.0;
        // Calculate Nuxy and Nuyx
        double Nuxy = nu * Ex;
        double Nuyx = Ey / Ex * Nuxy;

        if (pass > 0)
        {
            Nuxy = nu;
            Nuyx = nu;
        }


        // Stress-strain elastic relationship in principal material directions
        double G = (Ex + Ey) / 2.0 / (2.0 + Nuxy + Nuyx);
        double[,] De = new double[3, 3];
        De[0, 0] = Ex / (1 - Nuxy * Nuyx);
        De[0, 1] = Ex * Nuyx / (1 - Nuxy * Nuyx);
        De[0, 2] = 0.0;
        De[1, 0] = Ey * Nuxy / (1 - Nuxy * Nuyx);
        De[1, 1] = Ey / (1 - Nuxy * Nuyx);
        De[1, 2] = 0.0;
        De[2, 0] = 0.0;
        De[2, 1] = 0.0;
        De[2, 2] = G;

        // Angles
        double s = Math.Sin(theta);
        double c = Math.Cos(theta);
        double s2 = s * s;
        double c2 = c * c;
        double cs = c * s;

        // Stress transfer matrix
        double[,] T = new double[3, 3] { { c2, s2, cs }, { s2, c2, -cs }, { -2 * cs, 2 * cs, c2 - s2 } };
        double[,] temp1 = new double[3, 3];
        double[,] temp2 = new double[3, 3];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                temp1[i, j] = T[j, i];
                temp2[i, j] = 0.0;
                for (int M = 0; M < 3; M++)
                {
                    temp2[i, j] += De[i, M] * T[M, j];
                }
            }
        }
        double[,] DeTran = new double[3, 3];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                DeTran[i, j] = 0.0;
                for (int M = 0; M < 3; M++)
                {
                    DeTran[i, j] += temp1[i, M] * temp2[M, j];
                }
            }
        }

        // Lets calculate the order of the strain in correct order
        double[] eeTran = new double[3];

        // eeTran = DeTran * ee is the stress-like vector whose principal direction sets the new
        // angle.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                eeTran[i] += DeTran[i, j] * ee[j];
            }

        }

        // So now calculate the theta for alignment
        target = 0.5 * Math.Atan2(2 * eeTran[2], (eeTran[0] - eeTran[1])) + Math.PI * 0.5;

        // For eeTran (1, 0, 0) the Atan2 term is 0 and the angle is pi/2; for (0, 1, 0) it is pi/2
        // + pi/2 = pi.
        return target;
    }

    /// <summary>
    /// Fills df with the derivative of compliance with respect to each density in both sets. The
    /// moduli derivatives go through dDglobal and KEortho to give an element stiffness derivative,
    /// which is contracted with the element displacements as -u^T dK u. The angle is held at its
    /// current value, and passive elements get zero in both sets.
    /// </summary>
    private void OrthoSens()
    {
        double E1, E3, pen, pen3, Ex, FE, FE3;

        for (int ex = 0; ex < nex; ex++)
        {
            for (int ey = 0; ey < ney; ey++)
            {
                int n1 = (ny) * ex + ey;
                int n2 = (ny) * (ex + 1) + ey;
                int[] edof = { 2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1, 2 * n2 + 2, 2 * n2 + 3, 2 * n1 + 2, 2 * n1 + 3 };

                E1 = Math.Pow(rho[ey + ex * ney], penal);
                E3 = Math.Pow(rho[ndes + ey + ex * ney], penal);
                double angle = theta[ey + ex * ney];
                Ex = Emin + (Emax - Emin) * E1 + ((Emax / ratio) - Emin) * E3 + (Emin - (Emax / ratio)) * E1 * E3;
                double Ey = Emin + ((Emax / ratio) - Emin) * E1 + (Emax - Emin) * E3 + (Emin - (Emax / ratio)) * E1 * E3;
                // Nuxy and Nuyx
                double Nux = nu * Ex;
                double Nuy = Ey / Ex * Nux;
                // Compliance sensitivity (SIMP)
                // The sensitivity of paramater E1
                pen = penal * Math.Pow(rho[ey + ex * ney], penal - 1);
                // The sensitivity of paramater E3
                pen3 = penal * Math.Pow(rho[ndes + ey + ex * ney], penal - 1);
                // First calculate sensitivities of orthotropic elasticity moduli
                FE = (Emax - Emin) * pen + ((Emin - (Emax / ratio)) * pen * E3);
                // FE and FE3 are dEx/drho for the first and second set, from the blend with
                // dE1/drho1 = pen and dE3/drho3 = pen3. dEy and dEy3 do the same for Ey, with the
                // two coefficient roles swapped.
                FE3 = ((Emax / ratio) - Emin) * pen3 + (Emin - (Emax / ratio)) * pen3 * E1;
                double dEy = ((Emax / ratio) - Emin) * pen + ((Emin - (Emax / ratio)) * pen * E3);
                double dEy3 = (Emax - Emin) * pen3 + (Emin - (Emax / ratio)) * pen3 * E1;
                // Nux is nu*Ex, so its derivative is nu times that of Ex.
                double dNux = nu * FE;
                double dNux3 = nu * FE3;
                // Nuxy and Nuyx
                double dNuy = 1.0 / Ex * Nux * dEy + Ey / Ex * dNux - Ey * Nux / Ex / Ex * FE;
                // dNuy and dNuy3 follow the quotient rule on Nuy = Ey*Nux/Ex.
                double dNuy3 = 1.0 / Ex * Nux * dEy3 + Ey / Ex * dNux3 - Ey * Nux / Ex / Ex * FE3;

                // Passive densities do not change, so every derivative is zeroed and both df
                // entries end up 0.
                if (passive[ey + ex * ney] > 0)
                {
                    FE = 0;
                    FE3 = 0;
                    dEy = 0;
                    dEy3 = 0;
                    dNux = 0;
                    dNux3 = 0;
                    dNuy = 0;
                    dNuy3 = 0;
                }

                // Energy
                double[,] dFDt = dDglobal(Ex, Ey, Nux, Nuy, FE, dEy, dNux, dNuy, angle);
                // KEortho is linear in its D argument, so passing dD gives the derivative of the
                // element stiffness directly.
                double[,] deKidt = KEortho(dFDt);
                double[,] dF3Dt = dDglobal(Ex, Ey, Nux, Nuy, FE3, dEy3, dNux3, dNuy3, angle);
                double[,] deKidt3 = KEortho(dF3Dt);

                //Sum the energy and diferentiated stifness
                double temp = 0.0;
                double temp3 = 0.0;
                for (int i = 0; i < 8; i++)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        temp += -u[edof[i]] * deKidt[i, k] * u[edof[k]];
                        temp3 += -u[edof[i]] * deKidt3[i, k] * u[edof[k]];
                    }
                }

                // Stored at the same index as the densities: set 1 first and set 2 offset by ndes.
                df[ey + ex * ney] = temp;
                df[ndes + ey + ex * ney] = temp3;
            }
        }
    }

    /// <summary>
    /// Updates the density set chosen by counter with an optimality criteria step. It bisects the
    /// Lagrange multiplier between 0 and 1e9 until the interval's relative width falls to 1e-6.
    /// Each trial scales a density by sqrt(-df/lmid), keeps it within elim = 0.2 of its old value
    /// and between 1e-10 and 1, then forces passive entries. g measures the active volume against
    /// its target.
    /// </summary>
    private void OC()
    {
        double l1 = 0, l2 = 1e9;
        double elim = 0.2;
        while ((l2 - l1) / (l1 + l2) > 0.000001)
        { // Hard-coded search tolerance of 0.000001

            double lmid = 0.5 * (l2 + l1);
            double linv = 1.0 / lmid;
            g = 0.0;
            // Design variable threshold
            for (int i = 0; i < ndes; i++)
            {
                if (counter == 1)
                {
                    // Worked step: rho 0.5, df -2 and lmid 1 give 0.5*sqrt(2) = 0.707, capped by
                    // rho+elim to 0.7. That value is within 1 and above both 0.3 and 1e-10, so
                    // rhonew is 0.7.
                    rhonew[i] = Math.Max(1e-10, Math.Max(rho[i] - elim,
                        Math.Min(1.0, Math.Min(rho[i] + elim,
                            rho[i] * Math.Sqrt(-df[i] * linv)))));
                }
                else
                {
                    rhonew[i] = Math.Max(1e-10, Math.Max(rho[ndes + i] - elim,
                        Math.Min(1.0, Math.Min(rho[ndes + i] + elim,
                            rho[ndes + i] * Math.Sqrt(-df[ndes + i] * linv)))));
                }

                // Set actual material for passive elements
                if (passive[i] > 0)
                {
                    if (passive[i] < 2)
                    {
                        rhonew[i] = 1.0;
                    }
                    else
                    {
                        rhonew[i] = 0.0;
                    }
                }
                // Passive code 1 is multiplied by 0 and code 2 has rhonew 0, so only active
                // entries add to the volume.
                g += rhonew[i] * (1 - passive[i]);
            }

            if (counter == 1)
            {
                // For nactive 100, volfrac1 0.5 and a volume of 55, g = 55/50 - 1 = 0.1.
                g = g / (volfrac1 * nactive) - 1;
            }
            else
            {
                g = g / (volfrac2 * nactive) - 1;
            }

            // Too much material raises the lower bound, and a larger multiplier shrinks every sqrt
            // factor on the next trial; otherwise the upper bound drops.
            if (g > 0)
            {
                l1 = lmid;
            }
            else
            {
                l2 = lmid;
            }
        }
        // Update design variables
        for (int i = 0; i < ndes; i++)
        {
            // Only the chosen set is overwritten; the other keeps the values from its own last
            // update.
            if (counter == 1)
            {
                rho[i] = rhonew[i];
            }
            else
            {
                rho[ndes + i] = rhonew[i];
            }

        }
    }

    /// <summary>
    /// Builds the load vector, assembles KK with supported degrees of freedom held by large
    /// diagonal terms, factorizes it and leaves the displacements in u; loop decides whether the
    /// symbolic analysis runs. Loads and supports are read from the stored arrays on each call, so
    /// changes made through UpdateSettings take effect at the next solve.
    /// </summary>
    private void SolveStateCHOL(int loop)
    {
        for (int i = 0; i < ndof; i++)
        {
            u[i] = 0;
            F[i] = 0;
            tmp[i] = 0;
        }

        // Loads on the same node add up. For ny 11, a load at grid point (3, 5) lands on node 38,
        // degrees of freedom 76 and 77.
        for (int i = 0; i < forces.Length; i++)
        {
            // Node no. to reduced matrix no.
            int xDof = 2 * ((int)Math.Round(forces[i].x) * ny + (int)Math.Round(forces[i].y));
            int yDof = 2 * ((int)Math.Round(forces[i].x) * ny + (int)Math.Round(forces[i].y)) + 1;
            F[xDof] += forces[i].z;
            F[yDof] += forces[i].w;
            // tmp keeps its own copy of the loads, since F is later read back as the solution.
            tmp[xDof] += forces[i].z;
            tmp[yDof] += forces[i].w;
        }

        // Supports -> Fixed boundry condition
        int[] sup = new int[supports.Length];
        for (int i = 0; i < supports.Length; i++)
        {
            //Derive reduced force matrix no. and add support index
            int indexBC = 2 * ((int)Math.Round(supports[i].x) * ny + (int)Math.Round(supports[i].y)) + (int)supports[i].z;
            // For ny 11, a support at (3, 5) with z 1 holds degree of freedom 77.
            sup[i] = indexBC;
        }

        // Assemble global stiffness matrix
        Assemble();

        // Get a high Eps value
        double eps = 1e12;
        // Adding 1e12 to a supported diagonal makes that stiffness dominate, so its displacement
        // comes out near zero; a support listed twice adds the term twice. These values are added
        // after Assemble has already called KK.Assemble.
        for (int i = 0; i < supports.Length; i++)
        {
            KK.AddValue(sup[i], sup[i], eps);
        }

        // Perform analysis symbolically, perform only once
        if (loop == 1)
        {
            // KK receives entries at the same positions on every iteration, so the symbolic
            // analysis from the first iteration of this call serves the later factorizations.
            LDL.Symbolic(KK);
        }
        //Solve
        LDL.Factorize(KK);

        LDL.Solve(F);

        for (int i = 0; i < ndof; i++)
        {
            // u is taken from F after Solve, which is why the loads were kept in tmp for the
            // compliance.
            u[i] = F[i];
        }
    }

    /// <summary>
    /// Rebuilds KK from scratch on every call. For each element it derives the moduli from both
    /// densities, applies passive overrides, rotates the material by its angle through Dglobal,
    /// builds the 8 by 8 stiffness with KEortho and adds it at the element's degrees of freedom. It
    /// then calls KK.Assemble.
    /// </summary>
    private void Assemble()
    {
        // Reset
        KK.SetZero();
        // Assign stiffness according to the properties of the material
        for (int ex = 0; ex < nex; ex++)
        {
            for (int ey = 0; ey < ney; ey++)
            {
                int n1 = (ny) * ex + ey;
                int n2 = (ny) * (ex + 1) + ey;
                int[] edof = { 2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1, 2 * n2 + 2, 2 * n2 + 3, 2 * n1 + 2, 2 * n1 + 3 };

                // Define young's modulus of unaltered and altered material
                double E1 = Math.Pow(rho[ey + ex * ney], penal);
                double E3 = Math.Pow(rho[ndes + ey + ex * ney], penal);

                // Define theta
                double angle = theta[ey + ex * ney];
                // For E1 = 1 and E3 = 0 this gives Ex = Emax and Ey = Emax/ratio; for E1 = 0 and
                // E3 = 1 the roles swap. Both at 1 give Emax in each direction, and both at 0 give
                // Emin.
                double Ex = Emin + (Emax - Emin) * E1 + ((Emax / ratio) - Emin) * E3 + (Emin - (Emax / ratio)) * E1 * E3;
                double Ey = Emin + ((Emax / ratio) - Emin) * E1 + (Emax - Emin) * E3 + (Emin - (Emax / ratio)) * E1 * E3;
                // Set passive elements
                int pass = 0;
                if (passive[ey + ex * ney] > 0)
                {
                    if (passive[ey + ex * ney] < 2)
                    {
                        Ex = Emax;
                        Ey = Emax;
                        pass = 1;
                    }
                    else
                    {
                        Ex = Emin;
                        Ey = Emin;
                        pass = 2;
                    }
                }

                // Calculate stiffness matrix
                double[,] D = Dglobal(Ex, Ey, nu, pass, angle);

                // Construct KE matrix
                double[,] KEtmp = KEortho(D);
                // Local stiffness matrix is added to global
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        // A node shared by up to four elements receives each element's
                        // contribution in turn.
                        KK.AddValue(edof[i], edof[j], KEtmp[i, j]);
                    }
                }
            }
        }
        KK.Assemble();
    }

    /// <summary>
    /// Returns transpose(T) * De * T, the orthotropic stiffness in material axes rotated by theta,
    /// built the same way as in AlignAngle. pass &gt; 0 replaces both Poisson ratios with nu, so a
    /// solid passive element is isotropic with modulus Emax.
    /// </summary>
    private double[,] Dglobal(double Ex, double Ey, double nu, int pass, double theta)
    {

        // Nuxy and Nuyx
        double Nuxy = nu * Ex;
        double Nuyx = Ey / Ex * Nuxy;

        if (pass > 0)
        {
            Nuxy = nu;
            Nuyx = nu;
        }


        // Shear modulus
        double G = (Ex + Ey) / 2.0 / (2.0 + Nuxy + Nuyx);
        //stress-strain rel in mat dir
        double[,] De = new double[3, 3];
        De[0, 0] = Ex / (1 - Nuxy * Nuyx);
        De[0, 1] = Ex * Nuyx / (1 - Nuxy * Nuyx);
        De[0, 2] = 0.0;
        De[1, 0] = Ey * Nuxy / (1 - Nuxy * Nuyx);
        De[1, 1] = Ey / (1 - Nuxy * Nuyx);
        De[1, 2] = 0.0;
        De[2, 0] = 0.0;
        De[2, 1] = 0.0;
        De[2, 2] = G;

        // Lets alter the adjusted material with theta in radians me.
        double sint = Math.Sin(theta);
        double cost = Math.Cos(theta);
        double sint2 = sint * sint;
        double cost2 = cost * cost;
        double sintcost = cost * sint;
        // For theta 0, T is the identity and DeTran equals De. For theta pi/2, cosine 0 and sine 1
        // swap the xx and yy rows and columns, so Ex and Ey trade places.
        double[,] T = new double[3, 3] { { cost2, sint2, sintcost }, { sint2, cost2, -sintcost }, { -2 * sintcost, 2 * sintcost, cost2 - sint2 } };
        double[,] temp1 = new double[3, 3];
        double[,] temp2 = new double[3, 3];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                temp1[i, j] = T[j, i];
                temp2[i, j] = 0.0;
                for (int k = 0; k < 3; k++)
                {
                    temp2[i, j] += De[i, k] * T[k, j];
                }
            }
        }
        double[,] DeTran = new double[3, 3];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                DeTran[i, j] = 0.0;
                for (int k = 0; k < 3; k++)
                {
                    DeTran[i, j] += temp1[i, k] * temp2[k, j];
                }
            }
        }

        return DeTran;
    }

    /// <summary>
    /// Returns the rotated derivative of the material stiffness. Each of the four
    /// partial-derivative matrices of De, taken with respect to Ex, Ey, Nuxy and Nuyx, is weighted
    /// by its chain-rule factor and summed into dD. The sum is then rotated as transpose(T) * dD *
    /// T with the same T as Dglobal.
    /// </summary>
    private double[,] dDglobal(double Ex, double Ey, double nuxy, double nuyx, double dExdx, double dEydx,
        double dnuxydx, double dnuyxdx, double theta)
    {
        // Defining dD
        double[,] dD = new double[3, 3];
        double[,] dDExdx = new double[3, 3];
        double[,] dDEydx = new double[3, 3];
        double[,] dDnuxydx = new double[3, 3];
        double[,] dDnuyxdx = new double[3, 3];
        double[,] dD1 = new double[3, 3];

        // Sensitivity w.r.t. Ex
        dDExdx[0, 0] = 1.0 / (1.0 - nuxy * nuyx);
        // Row 0 of De is Ex/(1 - Nuxy*Nuyx) and Ex*Nuyx/(1 - Nuxy*Nuyx), and G is
        // (Ex+Ey)/2/(2+Nuxy+Nuyx). Their Ex-derivatives are these entries and 0.5/(2+Nuxy+Nuyx);
        // row 1 does not depend on Ex.
        dDExdx[0, 1] = nuyx / (1.0 - nuxy * nuyx);
        dDExdx[0, 2] = 0.0;
        dDExdx[1, 0] = 0.0;
        dDExdx[1, 1] = 0.0;
        dDExdx[1, 2] = 0.0;
        dDExdx[2, 0] = 0.0;
        dDExdx[2, 1] = 0.0;
        dDExdx[2, 2] = 0.5 / (2.0 + nuxy + nuyx);

        // Sensitivity w.r.t. Ey
        dDEydx[0, 0] = 0.0;
        dDEydx[0, 1] = 0.0;
        dDEydx[0, 2] = 0.0;
        dDEydx[1, 0] = nuxy / (1.0 - nuxy * nuyx);
        dDEydx[1, 1] = 1.0 / (1.0 - nuxy * nuyx);
        dDEydx[1, 2] = 0.0;
        dDEydx[2, 0] = 0.0;
        dDEydx[2, 1] = 0.0;
        dDEydx[2, 2] = 0.5 / (2.0 + nuxy + nuyx);

        // Sensitivity w.r.t. nuxy
        dDnuxydx[0, 0] = Ex * nuyx / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        // Each nuxy entry is the derivative of the matching De entry; (-1 + nuxy*nuyx) is squared,
        // which equals (1 - nuxy*nuyx) squared.
        dDnuxydx[0, 1] = Ex * nuyx * nuyx / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        dDnuxydx[0, 2] = 0.0;
        dDnuxydx[1, 0] = Ey / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        dDnuxydx[1, 1] = Ey * nuyx / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        dDnuxydx[1, 2] = 0.0;
        dDnuxydx[2, 0] = 0.0;
        dDnuxydx[2, 1] = 0.0;
        dDnuxydx[2, 2] = -(Ex + Ey) / 2.0 / (2.0 + nuxy + nuyx) / (2.0 + nuxy + nuyx);

        // Sensitivity w.r.t. nuyx
        dDnuyxdx[0, 0] = Ex * nuxy / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        dDnuyxdx[0, 1] = Ex / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        dDnuyxdx[0, 2] = 0.0;
        dDnuyxdx[1, 0] = Ey * nuxy * nuxy / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        dDnuyxdx[1, 1] = Ey * nuxy / (-1.0 + nuxy * nuyx) / (-1.0 + nuxy * nuyx);
        dDnuyxdx[1, 2] = 0.0;
        dDnuyxdx[2, 0] = 0.0;
        dDnuyxdx[2, 1] = 0.0;
        dDnuyxdx[2, 2] = -(Ex + Ey) / 2.0 / (2.0 + nuxy + nuyx) / (2.0 + nuxy + nuyx);

        for (int j = 0; j < 3; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                // dExdx and the other factors are derivatives with respect to one density, so dD
                // is the total derivative of De with respect to that density.
                dD[j, k] = dDExdx[j, k] * dExdx + dDEydx[j, k] * dEydx + dDnuxydx[j, k] * dnuxydx + dDnuyxdx[j, k] * dnuyxdx;
            }
        }

        // Lets alter the adjusted material with theta in radians me.
        double sint = Math.Sin(theta);
        double cost = Math.Cos(theta);
        double sint2 = sint * sint;
        double cost2 = cost * cost;
        double sintcost = cost * sint;
        double[,] T2 = new double[3, 3] { { cost2, sint2, sintcost }, { sint2, cost2, -sintcost }, { -2 * sintcost, 2 * sintcost, cost2 - sint2 } };
        double[,] temp3 = new double[3, 3];
        double[,] temp4 = new double[3, 3];
        // Transpoze T2
        for (int j = 0; j < 3; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                temp3[j, k] = T2[k, j];
                temp4[j, k] = 0.0;
                for (int m = 0; m < 3; m++)
                {
                    temp4[j, k] += dD[j, m] * T2[m, k];
                }
            }
        }
        for (int j = 0; j < 3; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                dD1[j, k] = 0.0;
                for (int m = 0; m < 3; m++)
                {
                    dD1[j, k] += temp3[j, m] * temp4[m, k];
                }
            }
        }

        return dD1;
    }
    /// <summary>
    /// Returns the 8 by 8 element stiffness for a general 3 by 3 material matrix D. Each entry is a
    /// fixed combination of D's nine values with weights of 1/3, 1/6 or 1/4, so the result scales
    /// linearly with D. Rows and columns follow the edof order used in Assemble.
    /// </summary>
    private double[,] KEortho(double[,] D)
    {
        double[,] KEortho = new double[8, 8];
        double d11 = D[0, 0];//D[0]
        double d12 = D[0, 1];//D[1]
        double d13 = D[0, 2];//D[2]
        double d21 = D[1, 0];//D[3]
        double d22 = D[1, 1];//D[4]
        double d23 = D[1, 2];//D[5]
        double d31 = D[2, 0];//D[6]
        double d32 = D[2, 1];//D[7]
        double d33 = D[2, 2];//D[8]
        // For Ex = Ey = 1 and nu 0.2 unrotated, d11 = 1/0.96 and d33 = 1/2.4, so this entry is
        // about 0.347 + 0.139 = 0.486.
        KEortho[0, 0] = 0.3333333333333333 * d11 + 0.3333333333333333 * d33 + 0.25 * d31 + 0.25 * d13;
        KEortho[0, 1] = 0.3333333333333333 * d13 + 0.3333333333333333 * d32 + 0.25 * d12 + 0.25 * d33;
        KEortho[0, 2] = -0.3333333333333333 * d11 + 0.16666666666666666 * d33 - 0.25 * d31 + 0.25 * d13;
        KEortho[0, 3] = -0.3333333333333333 * d13 + 0.16666666666666666 * d32 + 0.25 * d12 - 0.25 * d33;
        KEortho[0, 4] = -0.16666666666666666 * d11 - 0.16666666666666666 * d33 - 0.25 * d31 - 0.25 * d13;
        KEortho[0, 5] = -0.16666666666666666 * d13 - 0.16666666666666666 * d32 - 0.25 * d12 - 0.25 * d33;
        KEortho[0, 6] = 0.16666666666666666 * d11 - 0.3333333333333333 * d33 + 0.25 * d31 - 0.25 * d13;
        KEortho[0, 7] = 0.16666666666666666 * d13 - 0.3333333333333333 * d32 - 0.25 * d12 + 0.25 * d33;
        KEortho[1, 0] = 0.3333333333333333 * d31 + 0.3333333333333333 * d23 + 0.25 * d21 + 0.25 * d33;
        KEortho[1, 1] = 0.3333333333333333 * d33 + 0.3333333333333333 * d22 + 0.25 * d32 + 0.25 * d23;
        KEortho[1, 2] = -0.3333333333333333 * d31 + 0.16666666666666666 * d23 - 0.25 * d21 + 0.25 * d33;
        KEortho[1, 3] = -0.3333333333333333 * d33 + 0.16666666666666666 * d22 + 0.25 * d32 - 0.25 * d23;
        KEortho[1, 4] = -0.16666666666666666 * d31 - 0.16666666666666666 * d23 - 0.25 * d21 - 0.25 * d33;
        KEortho[1, 5] = -0.16666666666666666 * d33 - 0.16666666666666666 * d22 - 0.25 * d32 - 0.25 * d23;
        KEortho[1, 6] = 0.16666666666666666 * d31 - 0.3333333333333333 * d23 + 0.25 * d21 - 0.25 * d33;
        KEortho[1, 7] = 0.16666666666666666 * d33 - 0.3333333333333333 * d22 - 0.25 * d32 + 0.25 * d23;
        KEortho[2, 0] = -0.3333333333333333 * d11 + 0.16666666666666666 * d33 + 0.25 * d31 - 0.25 * d13;
        KEortho[2, 1] = -0.3333333333333333 * d13 + 0.16666666666666666 * d32 - 0.25 * d12 + 0.25 * d33;
        KEortho[2, 2] = 0.3333333333333333 * d11 + 0.3333333333333333 * d33 - 0.25 * d31 - 0.25 * d13;
        KEortho[2, 3] = 0.3333333333333333 * d13 + 0.3333333333333333 * d32 - 0.25 * d12 - 0.25 * d33;
        KEortho[2, 4] = 0.16666666666666666 * d11 - 0.3333333333333333 * d33 - 0.25 * d31 + 0.25 * d13;
        KEortho[2, 5] = 0.16666666666666666 * d13 - 0.3333333333333333 * d32 + 0.25 * d12 - 0.25 * d33;
        KEortho[2, 6] = -0.16666666666666666 * d11 - 0.16666666666666666 * d33 + 0.25 * d31 + 0.25 * d13;
        KEortho[2, 7] = -0.16666666666666666 * d13 - 0.16666666666666666 * d32 + 0.25 * d12 + 0.25 * d33;
        KEortho[3, 0] = -0.3333333333333333 * d31 + 0.16666666666666666 * d23 + 0.25 * d21 - 0.25 * d33;
        KEortho[3, 1] = -0.3333333333333333 * d33 + 0.16666666666666666 * d22 - 0.25 * d32 + 0.25 * d23;
        KEortho[3, 2] = 0.3333333333333333 * d31 + 0.3333333333333333 * d23 - 0.25 * d21 - 0.25 * d33;
        KEortho[3, 3] = 0.3333333333333333 * d33 + 0.3333333333333333 * d22 - 0.25 * d32 - 0.25 * d23;
        KEortho[3, 4] = 0.16666666666666666 * d31 - 0.3333333333333333 * d23 - 0.25 * d21 + 0.25 * d33;
        KEortho[3, 5] = 0.16666666666666666 * d33 - 0.3333333333333333 * d22 + 0.25 * d32 - 0.25 * d23;
        KEortho[3, 6] = -0.16666666666666666 * d31 - 0.16666666666666666 * d23 + 0.25 * d21 + 0.25 * d33;
        KEortho[3, 7] = -0.16666666666666666 * d33 - 0.16666666666666666 * d22 + 0.25 * d32 + 0.25 * d23;
        KEortho[4, 0] = -0.16666666666666666 * d11 - 0.16666666666666666 * d33 - 0.25 * d31 - 0.25 * d13;
        KEortho[4, 1] = -0.16666666666666666 * d13 - 0.16666666666666666 * d32 - 0.25 * d12 - 0.25 * d33;
        KEortho[4, 2] = 0.16666666666666666 * d11 - 0.3333333333333333 * d33 + 0.25 * d31 - 0.25 * d13;
        KEortho[4, 3] = 0.16666666666666666 * d13 - 0.3333333333333333 * d32 - 0.25 * d12 + 0.25 * d33;
        KEortho[4, 4] = 0.3333333333333333 * d11 + 0.3333333333333333 * d33 + 0.25 * d31 + 0.25 * d13;
        KEortho[4, 5] = 0.3333333333333333 * d13 + 0.3333333333333333 * d32 + 0.25 * d12 + 0.25 * d33;
        KEortho[4, 6] = -0.3333333333333333 * d11 + 0.16666666666666666 * d33 - 0.25 * d31 + 0.25 * d13;
        KEortho[4, 7] = -0.3333333333333333 * d13 + 0.16666666666666666 * d32 + 0.25 * d12 - 0.25 * d33;
        KEortho[5, 0] = -0.16666666666666666 * d31 - 0.16666666666666666 * d23 - 0.25 * d21 - 0.25 * d33;
        KEortho[5, 1] = -0.16666666666666666 * d33 - 0.16666666666666666 * d22 - 0.25 * d32 - 0.25 * d23;
        KEortho[5, 2] = 0.16666666666666666 * d31 - 0.3333333333333333 * d23 + 0.25 * d21 - 0.25 * d33;
        KEortho[5, 3] = 0.16666666666666666 * d33 - 0.3333333333333333 * d22 - 0.25 * d32 + 0.25 * d23;
        KEortho[5, 4] = 0.3333333333333333 * d31 + 0.3333333333333333 * d23 + 0.25 * d21 + 0.25 * d33;
        KEortho[5, 5] = 0.3333333333333333 * d33 + 0.3333333333333333 * d22 + 0.25 * d32 + 0.25 * d23;
        KEortho[5, 6] = -0.3333333333333333 * d31 + 0.16666666666666666 * d23 - 0.25 * d21 + 0.25 * d33;
        KEortho[5, 7] = -0.3333333333333333 * d33 + 0.16666666666666666 * d22 + 0.25 * d32 - 0.25 * d23;
        KEortho[6, 0] = 0.16666666666666666 * d11 - 0.3333333333333333 * d33 - 0.25 * d31 + 0.25 * d13;
        KEortho[6, 1] = 0.16666666666666666 * d13 - 0.3333333333333333 * d32 + 0.25 * d12 - 0.25 * d33;
        KEortho[6, 2] = -0.16666666666666666 * d11 - 0.16666666666666666 * d33 + 0.25 * d31 + 0.25 * d13;
        KEortho[6, 3] = -0.16666666666666666 * d13 - 0.16666666666666666 * d32 + 0.25 * d12 + 0.25 * d33;
        KEortho[6, 4] = -0.3333333333333333 * d11 + 0.16666666666666666 * d33 + 0.25 * d31 - 0.25 * d13;
        KEortho[6, 5] = -0.3333333333333333 * d13 + 0.16666666666666666 * d32 - 0.25 * d12 + 0.25 * d33;
        KEortho[6, 6] = 0.3333333333333333 * d11 + 0.3333333333333333 * d33 - 0.25 * d31 - 0.25 * d13;
        KEortho[6, 7] = 0.3333333333333333 * d13 + 0.3333333333333333 * d32 - 0.25 * d12 - 0.25 * d33;
        KEortho[7, 0] = 0.16666666666666666 * d31 - 0.3333333333333333 * d23 - 0.25 * d21 + 0.25 * d33;
        KEortho[7, 1] = 0.16666666666666666 * d33 - 0.3333333333333333 * d22 + 0.25 * d32 - 0.25 * d23;
        KEortho[7, 2] = -0.16666666666666666 * d31 - 0.16666666666666666 * d23 + 0.25 * d21 + 0.25 * d33;
        KEortho[7, 3] = -0.16666666666666666 * d33 - 0.16666666666666666 * d22 + 0.25 * d32 + 0.25 * d23;
        KEortho[7, 4] = -0.3333333333333333 * d31 + 0.16666666666666666 * d23 + 0.25 * d21 - 0.25 * d33;
        KEortho[7, 5] = -0.3333333333333333 * d33 + 0.16666666666666666 * d22 - 0.25 * d32 + 0.25 * d23;
        KEortho[7, 6] = 0.3333333333333333 * d31 + 0.3333333333333333 * d23 - 0.25 * d21 - 0.25 * d33;
        KEortho[7, 7] = 0.3333333333333333 * d33 + 0.3333333333333333 * d22 - 0.25 * d32 - 0.25 * d23;
        return KEortho;
    }

    //Set general strain-displacement matrix
    private void SetBmat()
    {
        // Rows give xx strain, yy strain and shear strain from the eight displacements in edof
        // order. An x displacement equal to each node's x grid offset (0, 1, 1, 0) yields row 0 =
        // 0.5 + 0.5 = 1, with rows 1 and 2 equal to 0.
        Bmat[0, 0] = -0.5;
        Bmat[0, 1] = 0.0;
        Bmat[0, 2] = 0.5;
        Bmat[0, 3] = 0.0;
        Bmat[0, 4] = 0.5;
        Bmat[0, 5] = 0.0;
        Bmat[0, 6] = -0.5;
        Bmat[0, 7] = 0.0;
        Bmat[1, 0] = 0.0;
        Bmat[1, 1] = -0.5;
        Bmat[1, 2] = 0.0;
        Bmat[1, 3] = -0.5;
        Bmat[1, 4] = 0.0;
        Bmat[1, 5] = 0.5;
        Bmat[1, 6] = 0.0;
        Bmat[1, 7] = 0.5;
        // The shear row adds the y-direction change of x displacement to the x-direction change of
        // y displacement.
        Bmat[2, 0] = -0.5;
        Bmat[2, 1] = -0.5;
        Bmat[2, 2] = -0.5;
        Bmat[2, 3] = 0.5;
        Bmat[2, 4] = 0.5;
        Bmat[2, 5] = 0.5;
        Bmat[2, 6] = 0.5;
        Bmat[2, 7] = -0.5;
    }

    // Sensitivity filter
    private void SetFilterMat()
    {
        // Fills H1 over the resx by resy design grid, numbering cells i*resy + j. The weight
        // between a cell and each cell in a window of about ceil(rmin) around it is max(0, rmin -
        // distance). Each row's weight sum is then stored in Hs1.
        int resx = nex * nd;
        int resy = ney * nd;

        int i1, i2;
        double H;
        for (int i = 0; i < resx; i++)
        {
            for (int j = 0; j < resy; j++)
            {
                i1 = i * resy + j;
                for (int k = Max(i - (int)Math.Ceiling(rmin) - 1, 0); k < Min(i + (int)Math.Ceiling(rmin), resx); k++)
                {
                    for (int l = Max(j - (int)Math.Ceiling(rmin) - 1, 0); l < Min(j + (int)Math.Ceiling(rmin), resy); l++)
                    {
                        i2 = k * resy + l;
                        // With rmin 1.5 the weight is 1.5 for the cell itself, 0.5 for a side
                        // neighbour, about 0.086 for a diagonal neighbour at distance 1.414, and 0
                        // at distance 2.
                        H = Max(0, rmin - Math.Sqrt((i - k) * (i - k) + (j - l) * (j - l)));

                        H1.AddValue(i1, i2, H);
                    }
                }
            }
        }
        // Called after every entry has been added and before the product that fills Hs1, the same
        // order KK follows in Assemble.
        H1.Assemble();
        double[] ones = new double[ndes];

        for (int i = 0; i < ndes; i++)
        {
            ones[i] = 1.0;
        }

        H1.MatVecProd(ones, Hs1);
    }

    /// <summary>
    /// Approximates the square root of z. The union reinterprets z's bits as a long, and an integer
    /// step on them gives a starting value. One Newton step of the form y*(1.5 - z/2*y*y) refines
    /// it as an estimate of 1/sqrt(z), and multiplying by z turns that into sqrt(z). Zero returns 0
    /// directly.
    /// </summary>
    public static double Sqrt(double z)
    {
        if (z == 0) return 0;
        DoubleLongUnion u = new DoubleLongUnion();
        u.tmp = 0;
        double xhalf = 0.5 * z;
        u.d = z;
        u.tmp = 0x5FE6EC85E7DE30DAL - (u.tmp >> 1);
        u.d = u.d * (1.5 - xhalf * u.d * u.d);
        return u.d * z;
    }

    /// <summary>
    /// Both fields sit at byte offset 0, so writing d and reading tmp view the same eight bytes as
    /// a double and as a long.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct DoubleLongUnion
    {
        [FieldOffset(0)]
        public double d;
        [FieldOffset(0)]
        public long tmp;
    }

    /// <summary>
    /// Double and integer overloads: SetFilterMat uses the int pair for its window bounds and the
    /// double Max for the clamped weight.
    /// </summary>
    private double Min(double d1, double d2)
    {
        return (d1 < d2) ? d1 : d2;
    }
    private double Max(double d1, double d2)
    {
        return (d1 > d2) ? d1 : d2;
    }

    private int Min(int d1, int d2)
    {
        return (d1 < d2) ? d1 : d2;
    }
    private int Max(int d1, int d2)
    {
        return (d1 > d2) ? d1 : d2;
    }

    /// <summary>
    /// Stores the array references as given, so later edits to the caller's arrays are seen by the
    /// next SolveStateCHOL.
    /// </summary>
    public void UpdateSettings(Vector4[] forceIN, Vector4[] supportIN)
    {
        forces = forceIN;
        supports = supportIN;
    }

    /// <summary>
    /// Appends to the caller's lists without clearing them. It adds the abort message if E is set,
    /// otherwise the status line, then for each design cell its set 1 density, its set 2 density
    /// and the larger of the two.
    /// </summary>
    public void GetDesign(List<double> rho1Out, List<double> rho2Out, List<double> rho3Out, List<string> St)
    {
        if (E != String.Empty) St.Add(E);
        else St.Add(S);
        for (int i = 0; i < ndes; ++i)
        {
            rho1Out.Add(rho[i]);
            rho2Out.Add(rho[ndes + i]);
            rho3Out.Add(Math.Max(rho[i], rho[ndes + i]));
        }
    }
}

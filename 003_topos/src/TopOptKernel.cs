/*
 * Runs a density-based topology optimization of a 2D plate meshed with nex × ney four-node
 * elements, each split into nd × nd design cells. Init sizes every array, builds the element
 * stiffness blocks and the density filter, and must run before Optimizer. Each Optimizer iteration
 * assembles the global stiffness from penalized densities, solves for displacements with a sparse
 * LDL factorization, computes compliance and its sensitivities, smooths them with the filter, and
 * updates densities by an optimality-criteria bisection under a volume limit. Loads and supports
 * are read on every solve, and GetDesign copies out the densities and a status line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class TopOptKernel
{
    /// <summary>
    /// Point loads: x and y pick the node by column and row after rounding, z and w are the x and y
    /// load components added at that node.
    /// </summary>
    Vector4[] forces = new Vector4[0];

    /// <summary>
    /// Fixed degrees of freedom: x and y pick the node as for loads, and z (0 or 1) selects its x
    /// or y dof.
    /// </summary>
    Vector4[] supports = new Vector4[0];

    /// <summary>
    /// Element counts in x and y; nx and ny are one larger because nodes sit at element corners.
    /// </summary>
    int nex;

    int ney;

    int nx;

    int ny;

    /// <summary>
    /// Nodes are numbered column by column, ny per column; node n owns dof 2n (x) and 2n+1 (y).
    /// </summary>
    int nn;

    int ndof;

    int nd;

    

    /// <summary>
    /// Design cells are stored column-major: the cell in row r and column c of the (ney*nd)-tall
    /// grid is at r + c*ney*nd.
    /// </summary>
    int ndes;

    /// <summary>
    /// Counts cells whose passive code is not positive; only these enter the volume constraint.
    /// </summary>
    int nactive;

    double volfrac;

    /// <summary>
    /// Filter radius in design-cell widths; Init multiplies it by nd so it spans the same physical
    /// distance on the finer grid.
    /// </summary>
    double rmin;

    double penal;

    

    /// <summary>
    /// f is the compliance of the last solve, g the constraint value left by the final bisection
    /// step in OC; both go into the status line.
    /// </summary>
    double f, g;

    /// <summary>
    /// Emin &gt; 0 keeps every cell's stiffness factor positive.
    /// </summary>
    double Emin, Emax;

    string S;


    double[] rho;

    double[] rhoold;

	double[] rhonew;

	/// <summary>
	/// Passive codes: 0 free, 1 held at Emax, 2 held at Emin.
	/// </summary>
	int[] passive;

    double[] df;

    double[] dfSmooth;

    double[] u;

    /// <summary>
    /// Holds the loads until LDL.Solve overwrites it with the solution, which is then copied to u.
    /// </summary>
    double[] F;

	/// <summary>
	/// nd*nd consecutive row-major 8×8 blocks, one per design cell of an element; block index is
	/// row*nd + column inside the element.
	/// </summary>
	double[] KE;

    /// <summary>
    /// Refilled each iteration; LDL reuses the symbolic analysis done on the first iteration.
    /// </summary>
    MatrixCCS KK;

    SparseLDL LDL;

    MatrixCCS H1;

    /// <summary>
    /// Row sums of H1, used to normalise the filtered sensitivities.
    /// </summary>
    double[] Hs1;

    string E = string.Empty;

    Stopwatch DB_TotalTime = new Stopwatch();    
 
#region Optimization
		public void Init(int nelx, int nely, double volfracIn, double rminIn, double penalIn, int ndopt, Vector4[] forces, Vector4[] supports, int[] passiveIN)
		{
			nex = nelx;
			ney = nely;
			volfrac = volfracIn;

			rmin = rminIn;
			rmin *= ndopt;
			penal = penalIn;
			// Example: nelx=60, nely=20, ndopt=2 gives nx=61, ny=21, nn=1281, ndof=2562 and
			// ndes=4800.
			nx = nex + 1;
			ny = ney + 1;
			nn = nx* ny;
			ndof = 2 * nn;
			nd = ndopt;
			ndes = nex * nd * ney * nd;

			 
			Emin = 0.001;
			Emax = 1.0;


			rho = new double[ndes];
			rhoold = new double[ndes];
			df = new double[ndes];
			dfSmooth = new double[ndes];
			rhonew = new double[ndes];
			passive = new int[ndes];

			u = new double[ndof];
			F = new double[ndof];
			KK = new MatrixCCS(ndof, ndof);
			LDL = new SparseLDL(ndof);

			KE = new double[64 * nd * nd];
			// KE must be allocated first; SetKE fills nd*nd blocks.
			SetKE(nd);

			H1 = new MatrixCCS(ndes, ndes);
			Hs1 = new double[ndes];

			// Must follow the scaling of rmin, since the filter weights depend on it.
			SetFilterMat();

			nactive = ndes;

			// All cells start at the volume fraction; passiveIN needs at least ndes entries, and
			// passive cells get their fixed density only when first evaluated.
			for (int i = 0; i < ndes; ++i)
			{
				rho[i] = volfrac;
				passive[i] = passiveIN[i];
				if (passive[i] > 0)
					nactive--;

			}


			// The parameters shadow the fields, so this call is what stores them.
			UpdateSettings(forces, supports);
		}


		public void Optimizer()
		{
			double change = 1.0;
			int loop = 0;
			// Start resumes without a reset, so the reported time adds up across calls. An abort
			// message of an earlier run is cleared.
			E = string.Empty;
			DB_TotalTime.Start();
			// Stops once no density moved by more than 0.01 in an iteration, or after 5000
			// iterations.
			while (change > 0.01 && loop < 5000)
			{
				loop++;

				for (int i = 0; i < ndes; ++i)
					rhoold[i] = rho[i];

				// loop == 1 triggers the symbolic factorization.
				SolveStateCHOL(loop);

				SetObjectivePlusSens();

				for (int i = 0; i < ndes; ++i)
				{
					// Sensitivity filter: rho*df is averaged with H1 weights, then divided by the
					// row sum and the cell's own rho.
					df[i] *= rho[i];
				}

				H1.MatVecProd(df, dfSmooth);
				for (int i = 0; i < ndes; ++i)
				{
					df[i] = dfSmooth[i] / Hs1[i] / rho[i];
				}

				OC();
				change = 0.0;
				for (int i = 0; i < ndes; ++i)
					change = Max(Math.Abs(rhoold[i] - rho[i]), change);
				// A compliance beyond 1e10 forces change below the threshold, so the loop ends
				// after this iteration and E flags the run.
				if (System.Math.Abs(f) > 1e+10)
				{
					change = 1e-6;
					E = "OPTIMIZATION ABORTED!";
				}
				// Overwritten each iteration, so it describes the last one.
				S = "no. of iterations: " + loop + ",  compliance: " + f.ToString("e3") + ",  constraint: " + g.ToString("e3");

			}

			DB_TotalTime.Stop();
			S += ",  time: " + DB_TotalTime.Elapsed;

		}

		private void SetObjectivePlusSens()
		{
			f = 0.0;

			for (int i = 0; i < ney; ++i)
				for (int j = 0; j < nex; ++j)
				{

					int n1 = ny * j + i;
					int n2 = ny * (j + 1) + i;
					// Local dofs in order n1, n2, n2+1, n1+1, each as an x,y pair; Assemble uses
					// the same layout.
					int[] edof = { 2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1, 2 * n2 + 2, 2 * n2 + 3, 2 * n1 + 2, 2 * n1 + 3 };

					double rhoVal = 0;
					int cnt = 0;
					// p walks rows and q columns, so cnt = p*nd + q selects the KE block built for
					// that sub-cell in SetKE.
					for (int p = 0; p < nd; ++p)
						for (int q = 0; q < nd; ++q)
						{
							if (passive[i * nd + p + (j * nd + q) * ney * nd] == 0)
								rhoVal = Math.Pow(rho[i * nd + p + (j * nd + q) * ney * nd], penal);
							else if ((passive[i * nd + p + (j * nd + q) * ney * nd] == 2))
							{
								rhoVal = Math.Pow(Emin, penal);
								// Writing the fixed value into rho lets the sensitivity, filter
								// and OC see it.
								rho[i * nd + p + (j * nd + q) * ney * nd] = Emin;
							}
							else if ((passive[i * nd + p + (j * nd + q) * ney * nd] == 1))
							{
								rhoVal = Emax;
								rho[i * nd + p + (j * nd + q) * ney * nd] = Emax;
							}
							else
								Console.WriteLine("Rhoval not assigned, passive[element]: " + passive[i * nd + p + (j * nd + q) * ney * nd]);

							// Derivative of rho^penal, negated, from rho after any passive
							// override.
							double sens = -1.0 * penal * Math.Pow(rho[i * nd + p + (j * nd + q) * ney * nd], penal - 1);

							double differential = 0;
							for (int k = 0; k < 8; k++)
								for (int l = 0; l < 8; l++)
									differential += u[edof[k]] * KE[(k + cnt * 8) * 8 + l] * u[edof[l]];
							// Clamping keeps df non-positive, which the square root of -df in OC
							// relies on.
							if (differential < 0)
								differential = 0;
							f += rhoVal * differential; // sum adds the objective
							df[i * nd + p + (j * nd + q) * ney * nd] = sens * differential;//d_obj
							++cnt;

						}
				}

		}

		private void SetFilterMat()
		{
			int mx = nex * nd;
			int my = ney * nd;

			for (int i = 0; i < mx; ++i)
				for (int j = 0; j < my; ++j)
				{
					int e1 = i * my + j;
					// Weight is rmin minus centre distance, floored at 0. Example with rmin=3: the
					// diagonal neighbour at distance √2≈1.414 gets 1.586, any cell 3 or more away
					// gets 0.
					for (int k = Max(i - ((int)Math.Ceiling(rmin)) - 1, 0); k < Min(i + (int)Math.Ceiling(rmin), mx); ++k)
						for (int l = Max(j - ((int)Math.Ceiling(rmin)) - 1, 0); l < Min(j + (int)Math.Ceiling(rmin), my); ++l)
						{
							int e2 = k * my + l;
							double fac = Max(0, rmin - System.Math.Sqrt((double)(i - k) * (i - k) + (j - l) * (j - l)));
							H1.AddValue(e1, e2, fac);
						}
				}

			// Assembled before use; multiplying by all ones puts each row's sum into Hs1.
			H1.Assemble();
			double[] x = new double[ndes];
			for (int i = 0; i < ndes; ++i)
			{
				x[i] = 1;
			}
			H1.MatVecProd(x, Hs1);
		}

		private void OC()
		{
			double l1 = 0.0, l2 = 1e9;
			double move = 0.2;

			// Bisects the Lagrange multiplier in [0, 1e9] until the relative gap falls below
			// 0.001.
			while ((l2 - l1) / (l1 + l2) > 0.001)
			{
				double lmid = 0.5 * (l2 + l1);
				double linv = 1.0 / lmid;

				g = 0.0;
				for (int i = 0; i < ndes; ++i)
				{
					if (passive[i] == 0)
						rhonew[i] = Max(Emin, Max(rho[i] - move, Min(Emax, Min(rho[i] + move, rho[i] * Math.Sqrt(-df[i] * linv)))));
					else if (passive[i] == 2)
						rhonew[i] = Emin;
					else if (passive[i] == 1)
						rhonew[i] = Emax;

					// Only free cells count toward the used volume.
					g = g + rhonew[i] * (passive[i] == 0 ? 1 : 0);
				}
				// g > 0 means too much material, so the lower bound rises, giving a larger
				// multiplier and smaller densities next step.
				g = g / (volfrac * nactive) - 1.0;
				if (g > 0.0)
					l1 = lmid;
				else
					l2 = lmid;


			}
			// rho changes only after the bisection settles.
			for (int i = 0; i < ndes; ++i)
				rho[i] = rhonew[i];
		}

		public static double Sqrt(double z)
		{
			if (z == 0)
				return 0;
			DoubleLongUnion u;

			u.tmp = 0;
			double xhalf = 0.5 * z;
			u.d = z;
			u.tmp = 0x5fe6ec85e7de30daL - (u.tmp >> 1);
			u.d = u.d * (1.5 - xhalf * u.d * u.d);
			return u.d * z;
		}

		private double Min(double d1, double d2)
		{
			return (d1 < d2 ? d1 : d2);
		}
		private double Max(double d1, double d2)
		{
			return (d1 > d2 ? d1 : d2);
		}

		private int Min(int d1, int d2)
		{
			return (d1 < d2 ? d1 : d2);
		}
		private int Max(int d1, int d2)
		{
			return (d1 > d2 ? d1 : d2);
		}

        //boundary conditions
      public void UpdateSettings(Vector4[] forceIN, Vector4[] supportIN)
      {
          // Arrays are kept by reference and read at the next solve.
          forces = forceIN;
          supports = supportIN;
      }

		/// <summary>
		/// Appends to the caller's lists without clearing them; the abort message replaces the
		/// status line when set.
		/// </summary>
		public void GetDesign(List<double> rhoOut, List<string> St)
		{
			if (E != string.Empty) St.Add(E);
			else St.Add(S);
			rhoOut.AddRange(rho);
		}

		


        /// <summary>
        /// Both fields share offset 0, so writing d and reading tmp exposes the double's bit
        /// pattern.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
		private struct DoubleLongUnion
		{
            [System.Runtime.InteropServices.FieldOffset(0)]
			public double d;
            [System.Runtime.InteropServices.FieldOffset(0)]
			public long tmp;
		}

#endregion
#region FEM
		private void SolveStateCHOL(int loop)
		{

			for (int i = 0; i < ndof; ++i)
			{
				u[i] = 0;
				F[i] = 0;
			}

			for (int i = 0; i < forces.Length; i++)
			{
				// Node index is column*ny + row; repeated loads on one node add up.
				int xDof = 2 * ((int)Math.Round(forces[i].x) * ny + (int)Math.Round(forces[i].y));
				int yDof = 2 * ((int)Math.Round(forces[i].x) * ny + (int)Math.Round(forces[i].y)) + 1;
				F[xDof] += forces[i].z;
				F[yDof] += forces[i].w;
			}

			int[] globFix = new int[supports.Length];
			for (int i = 0; i < supports.Length; i++)
			{
				// The support's z is added as 0 for the x dof or 1 for the y dof.
				int indexBC = 2 * ((int)Math.Round(supports[i].x) * ny + (int)Math.Round(supports[i].y)) + (int)supports[i].z;
				globFix[i] = indexBC;
			}

			Assemble();

			// A large diagonal value added after assembly holds each fixed dof near zero
			// displacement; a dof listed twice gets it twice.
			double rigidVal = 100000000;
			for (int i = 0; i < supports.Length; i++)
			{
				KK.AddValue(globFix[i], globFix[i], rigidVal);
			}
			// loop restarts at 1 on each Optimizer call, so the symbolic step reruns then; the
			// sparsity pattern does not change between iterations.
			if (loop == 1)
				LDL.Symbolic(KK);
			LDL.Factorize(KK);
			LDL.Solve(F);
			for (int i = 0; i < ndof; ++i)
				u[i] = F[i];
		}

		private void Assemble()
		{
			// Cleared before every rebuild, since AddValue accumulates.
			KK.SetZero();
			double val = 0;
			for (int i = 0; i < nex; ++i)
				for (int j = 0; j < ney; ++j)
				{
					// Here i runs over x and j over y, the reverse of the names in
					// SetObjectivePlusSens.
					int n1 = ny * i + j;
					int n2 = ny * (i + 1) + j;
					int[] edof = { 2 * n1, 2 * n1 + 1, 2 * n2, 2 * n2 + 1, 2 * n2 + 2, 2 * n2 + 3, 2 * n1 + 2, 2 * n1 + 3 };

					int count = 0;
					for (int k = 0; k < nd; ++k)
						for (int l = 0; l < nd; ++l)
						{
							// Same passive rules as the sensitivity loop, but rho is not
							// overwritten here.
							if (passive[j * nd + k + (i * nd + l) * ney * nd] == 0)
								val = Math.Pow(rho[j * nd + k + (i * nd + l) * ney * nd], penal);
							else if ((passive[j * nd + k + (i * nd + l) * ney * nd] == 2))
								val = Math.Pow(Emin, penal);
							else if ((passive[j * nd + k + (i * nd + l) * ney * nd] == 1))
								val = Emax;
							else
								Console.WriteLine("Rhoval not assigned, passive[element]: " + passive[j * nd + k + (i * nd + l) * ney * nd]);
							for (int m = 0; m < 8; m++)
								for (int p = 0; p < 8; p++)
								{

									double kVal = val * KE[(m + count * 8) * 8 + p];
									KK.AddValue(edof[m], edof[p], kVal);
								}
							++count;


						}
				}

			KK.Assemble();

		}

		private void SetKE(int nnd)
		{
			// A local modulus of 1, distinct from the message field E.
			double E = 1;
			double nu = 0.3;
			double k = E / (1 - nu * nu);
			if (nnd == 1)
				SetKE();
			else
			{
				// Sub-cells tile the element's [-1,1] square; with nnd=2, dx=1 and centres lie at
				// -0.5 and 0.5.
				double dx = 2D / nnd;
				double dy = 2D / nnd;
				double x = -1.0 + dx / 2.0;
				double y = -1.0 + dy / 2.0;
				double[,] ke = new double[8, 8];

				int count = 0;
				for (int i = 0; i < nnd; ++i)
					for (int j = 0; j < nnd; ++j)
					{
						// x1 is the horizontal and x2 the vertical centre of the sub-cell, so
						// count = i*nnd + j matches the row-then-column order used by the callers.
						double x1 = x + j * dx;
						double x2 = y + i * dy;

						// B1 to B61 are expanded terms in k, nu, x1 and x2 that fill the symmetric
						// ke below.
						double B1 = 3.0 / 32.0 * k;
						double B2 = k * x2;
						double B3 = B2 / 8;
						double B4 = x2 * x2;
						double B5 = k * B4;
						double B6 = B5 / 16;
						double B7 = k * x1;
						double B8 = B7 / 16;
						double B9 = x1 * x1;
						double B10 = k * B9;
						double B11 = B10 / 32;
						double B12 = k * nu;
						double B13 = B12 / 32;
						double B14 = B12 * x1;
						double B15 = B14 / 16;
						double B16 = B12 * B9 / 32;
						double B17 = B12 * x2;
						double B18 = B12 * x1 * x2;
						double B19 = B7 * x2;
						double B20 = B12 - B14 - B17 + B18 + k - B7 - B2 + B19;
						double B21 = k / 32;
						double B22 = -B21 + B3 - B6 - B13 - B11 + B16;

						double B23 = 3.0 / 32.0 * B12;
						double B24 = B14 / 32;
						double B25 = 3.0 / 32.0 * B17;
						double B26 = B18 / 32;
						double B27 = B7 / 32;
						double B28 = B2 / 32;
						double B29 = B19 / 32;
						double B30 = B23 + B24 - B25 - B26 - B21 + B27 + B28 - B29;

						double B31 = -B1 + B6 + B13 + B11 - B16;
						double B32 = 3.0 / 32.0 * B14;
						double B33 = -B13 - B32 + B25 + B26 - B21 - B28 + B27 + B29;

						double B34 = B21 - B6 + B8 + B13 - B15 - B11 + B16;
						double B35 = B17 / 32;
						double B36 = -B23 + B32 + B35 - B26 + B21 - B27 + B28 - B29;
						double B37 = B7 / 8;
						double B38 = B10 / 16;
						double B39 = B2 / 16;
						double B40 = B5 / 32;
						double B41 = B17 / 16;
						double B42 = B12 * B4 / 32;
						double B43 = -B23 + B24 + B25 - B26 + B21 + B27 - B28 - B29;
						double B44 = B21 - B38 + B39 + B13 - B41 - B40 + B42;
						double B45 = -B13 + B32 - B25 + B26 - B21 + B28 - B27 + B29;
						double B46 = -B1 + B38 + B13 + B40 - B42;
						double B47 = B23 + B35 - B32 - B26 - B21 + B27 + B28 - B29;
						double B48 = -B21 + B37 - B38 - B13 - B40 + B42;
						double B49 = -B12 - B14 + B17 + B18 - k + B2 - B7 + B19;
						double B50 = B21 - B6 - B8 + B13 + B15 - B11 + B16;

						double B51 = B23 + B32 - B35 - B26 - B21 - B28 - B27 - B29;
						double B52 = B13 - B32 - B25 + B26 + B21 + B28 + B27 + B29;
						double B53 = -B23 - B35 - B32 - B26 + B21 + B27 - B28 - B29;
						double B54 = -B21 - B37 - B38 - B13 - B40 + B42;
						double B55 = B13 + B25 + B32 + B26 + B21 - B27 - B28 + B29;
						double B56 = B12 + B17 + B14 + B18 + k + B2 + B7 + B19;
						double B57 = -B21 - B3 - B6 - B13 - B11 + B16;
						double B58 = B23 + B25 - B24 - B26 - B21 - B28 - B27 - B29;
						double B59 = -B23 - B25 - B24 - B26 + B21 - B27 + B28 - B29;
						double B60 = B21 - B38 - B39 + B13 + B41 - B40 + B42;
						double B61 = -B12 + B14 - B17 + B18 - k - B2 + B7 + B19;
						ke[0, 0] = B1 - B3 + B6 - B8 + B11 - B13 + B15 - B16;
						ke[0, 1] = B20 / 32.0;
						ke[0, 2] = B22;
						ke[0, 3] = B30;
						ke[0, 4] = B31;
						ke[0, 5] = B33;
						ke[0, 6] = B34;
						ke[0, 7] = B36;

						ke[1, 0] = B20 / 32.0;
						ke[1, 1] = B1 - B37 + B38 - B39 + B40 - B13 + B41 - B42;
						ke[1, 2] = B43;
						ke[1, 3] = B44;
						ke[1, 4] = B45;
						ke[1, 5] = B46;
						ke[1, 6] = B47;
						ke[1, 7] = B48;

						ke[2, 0] = B22;
						ke[2, 1] = B43;
						ke[2, 2] = B1 - B3 + B6 + B8 + B11 - B13 - B15 - B16;
						ke[2, 3] = B49 / 32.0;
						ke[2, 4] = B50;
						ke[2, 5] = B51;
						ke[2, 6] = B31;
						ke[2, 7] = B52;

						ke[3, 0] = B30;
						ke[3, 1] = B44;
						ke[3, 2] = B49 / 32.0;
						ke[3, 3] = B1 + B37 + B38 - B39 + B40 - B13 + B41 - B42;
						ke[3, 4] = B53;
						ke[3, 5] = B54;
						ke[3, 6] = B55;
						ke[3, 7] = B46;

						ke[4, 0] = B31;
						ke[4, 1] = B45;
						ke[4, 2] = B50;
						ke[4, 3] = B53;
						ke[4, 4] = B1 + B3 + B6 + B8 + B11 - B13 - B15 - B16;
						ke[4, 5] = B56 / 32.0;
						ke[4, 6] = B57;
						ke[4, 7] = B58;

						ke[5, 0] = B33;
						ke[5, 1] = B46;
						ke[5, 2] = B51;
						ke[5, 3] = B54;
						ke[5, 4] = B56 / 32.0;
						ke[5, 5] = B1 + B37 + B38 + B39 + B40 - B13 - B41 - B42;
						ke[5, 6] = B59;
						ke[5, 7] = B60;

						ke[6, 0] = B34;
						ke[6, 1] = B47;
						ke[6, 2] = B31;
						ke[6, 3] = B55;
						ke[6, 4] = B57;
						ke[6, 5] = B59;
						ke[6, 6] = B1 + B3 + B6 - B8 + B11 - B13 + B15 - B16;
						ke[6, 7] = B61 / 32.0;

						ke[7, 0] = B36;
						ke[7, 1] = B48;
						ke[7, 2] = B52;
						ke[7, 3] = B46;
						ke[7, 4] = B58;
						ke[7, 5] = B60;
						ke[7, 6] = B61 / 32.0;
						ke[7, 7] = B1 - B37 + B38 + B39 + B40 - B13 - B41 - B42;

						// Scaled by 4/nd²; with nd=2 the factor is 1.
						for (int p = 0; p < 8; ++p)
							for (int q = 0; q < 8; ++q)
								KE[(p + count * 8) * 8 + q] = ke[p, q] * 4.0 * 1.0 / nd * 1.0 / nd;
						++count;

					}
			}

		}

		//element stiffness matrix
		//EVal - Young's modulus, nu - Poisson's ratio
		private void SetKE()
		{
			// Fills KE[0..63] as a symmetric row-major 8×8 built from eight distinct values times
			// E/(1-nu²).
			double EVal = 1;
			double nu = 0.3;
			double[] ke1 = { 1.0 / 2.0 - nu / 6, 1.0 / 8 + nu / 8, -1.0 / 4 - nu / 12, -1.0 / 8 + 3 * nu / 8,
					-1.0 / 4 + nu / 12, -1.0 / 8 - nu / 8, nu / 6, 1.0 / 8 - 3 * nu / 8 };

			double fac = EVal / (1 - nu * nu);
			KE[0] = fac * ke1[0];
			KE[1] = fac * ke1[1];
			KE[2] = fac * ke1[2];
			KE[3] = fac * ke1[3];
			KE[4] = fac * ke1[4];
			KE[5] = fac * ke1[5];
			KE[6] = fac * ke1[6];
			KE[7] = fac * ke1[7];

			KE[8] = fac * ke1[1];
			KE[9] = fac * ke1[0];
			KE[10] = fac * ke1[7];
			KE[11] = fac * ke1[6];
			KE[12] = fac * ke1[5];
			KE[13] = fac * ke1[4];
			KE[14] = fac * ke1[3];
			KE[15] = fac * ke1[2];

			KE[16] = fac * ke1[2];
			KE[17] = fac * ke1[7];
			KE[18] = fac * ke1[0];
			KE[19] = fac * ke1[5];
			KE[20] = fac * ke1[6];
			KE[21] = fac * ke1[3];
			KE[22] = fac * ke1[4];
			KE[23] = fac * ke1[1];

			KE[24] = fac * ke1[3];
			KE[25] = fac * ke1[6];
			KE[26] = fac * ke1[5];
			KE[27] = fac * ke1[0];
			KE[28] = fac * ke1[7];
			KE[29] = fac * ke1[2];
			KE[30] = fac * ke1[1];
			KE[31] = fac * ke1[4];

			KE[32] = fac * ke1[4];
			KE[33] = fac * ke1[5];
			KE[34] = fac * ke1[6];
			KE[35] = fac * ke1[7];
			KE[36] = fac * ke1[0];
			KE[37] = fac * ke1[1];
			KE[38] = fac * ke1[2];
			KE[39] = fac * ke1[3];

			KE[40] = fac * ke1[5];
			KE[41] = fac * ke1[4];
			KE[42] = fac * ke1[3];
			KE[43] = fac * ke1[2];
			KE[44] = fac * ke1[1];
			KE[45] = fac * ke1[0];
			KE[46] = fac * ke1[7];
			KE[47] = fac * ke1[6];

			KE[48] = fac * ke1[6];
			KE[49] = fac * ke1[3];
			KE[50] = fac * ke1[4];
			KE[51] = fac * ke1[1];
			KE[52] = fac * ke1[2];
			KE[53] = fac * ke1[7];
			KE[54] = fac * ke1[0];
			KE[55] = fac * ke1[5];

			KE[56] = fac * ke1[7];
			KE[57] = fac * ke1[2];
			KE[58] = fac * ke1[1];
			KE[59] = fac * ke1[4];
			KE[60] = fac * ke1[3];
			KE[61] = fac * ke1[6];
			KE[62] = fac * ke1[5];
			KE[63] = fac * ke1[0];

		}
#endregion
    }

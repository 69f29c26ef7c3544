/*
 * Adjusts parameters of a shared clsOpticalSystem2 so that weighted targets are met, by lowering a
 * merit equal to the root of the summed squared weighted residuals. Each clsOptimizerVariables
 * reads or writes one parameter on the system held in opticalSystem, and each clsOptimizerOperands
 * measures one quantity from it. The least squares methods update the clsSolve list after every
 * write so tied parameters follow. Opitimize either hands the merit to the library's compact
 * quasi-Newton solver through SolverCallback or runs DampedLeastSquares2, which perturbs each
 * variable to build numerical derivatives. MeritValue and Report hold the results, and the system
 * is left at the final variable values.
 */
using System;
using System.Collections.Generic;
using DotNetMatrix;
using Microsoft.SolverFoundation.Solvers;
using System.Text;

namespace Theta {
    public class clsOptimizer {
        private List<clsOptimizerVariables> variables;
        private List<clsOptimizerOperands> operands;
        private double meritValue;
        private int iterations;
        private clsOpticalSystem2 opticalSystem;
        private string report;
        /// <summary>
        /// Found once at construction, this sets the finite-difference steps: its square root in
        /// SolverCallback and DampedLeastSquares, and 100 times that in DampedLeastSquares2.
        /// </summary>
        private double machineEpsilon;
        private OptimizerType type;
        private double damping;
        /// <summary>
        /// Solves are re-evaluated after each variable write in the least squares methods, so
        /// parameters tied to the variables are current before any operand is measured. The
        /// two-argument constructor starts with an empty list.
        /// </summary>
        private List<clsSolve> solves;

        public clsOptimizer(List<clsOptimizerVariables> variables, List<clsOptimizerOperands> operands) {

            this.variables = variables;
            this.operands = operands;
            this.solves = new List<clsSolve>();
            this.GetMachineEpsilon();
            this.type = OptimizerType.DampedLeastSquares;
            this.damping = 1000.0;
        }

        public clsOptimizer(List<clsOptimizerVariables> variables, List<clsOptimizerOperands> operands, List<clsSolve> solves) {
            this.variables = variables;
            this.operands = operands;
            this.solves = solves;
            this.GetMachineEpsilon();
            this.type = OptimizerType.DampedLeastSquares;
            this.damping = 1000.0;
        }

        public double MeritValue { get { return this.meritValue; } }

        public int Iterations { get { return this.iterations; } }

        public string Report { get { return this.report; } }

        /// <summary>
        /// Runs with a limit of 1000 iterations.
        /// </summary>
        public void Opitimize(clsOpticalSystem2 opticalsystem) {
            this.Opitimize(opticalsystem, 1000);
        }

        /// <summary>
        /// The system is stored before anything else because every merit and operand evaluation
        /// reads it through this.opticalSystem.
        /// </summary>
        public void Opitimize(clsOpticalSystem2 opticalsystem, int iterations) {            
            this.opticalSystem = opticalsystem;
            switch (this.type) {
                case OptimizerType.CompactQuasiNewton:
                    // The starting point is the variables' current values in list order; the
                    // solver's vector index j always refers to variables[j].
                    int nVars = this.variables.Count;
                    double[] initialVariables = new double[nVars];
                    for (int i = 0; i < nVars; i++) {
                        initialVariables[i] = this.variables[i].GetValue(opticalsystem);
                    }
                    this.meritValue = this.MeritFunction(initialVariables);
                    CompactQuasiNewtonSolverParams optimizationParameters = new CompactQuasiNewtonSolverParams();
                    // A zero or negative count keeps the solver's own default iteration limit.
                    if (iterations > 0) {
                        optimizationParameters.MaxIterations = iterations;
                    }

                    CompactQuasiNewtonSolver optimizer = new CompactQuasiNewtonSolver(nVars);
                    optimizer.SetStartingPoint(initialVariables);
                    // The solver calls SolverCallback for each value and gradient it needs, and
                    // each of those calls writes its trial point into the optical system.
                    optimizer.GradientAndValueAtPoint = this.SolverCallback;
                    optimizer.Minimize = true;
                    optimizer.Solve(optimizationParameters);
                    // GetSolutionPoint overwrites initialVariables. The final MeritFunction call
                    // both measures the merit and writes that solution into the system, so the
                    // system ends at the reported point.
                    optimizer.GetSolutionPoint(initialVariables);
                    this.report = optimizer.ToString();
                    this.iterations = optimizer.NumberOfIterations;
                    this.meritValue = this.MeritFunction(initialVariables);
                    break;
                case OptimizerType.DampedLeastSquares:
                    // fullReport is false here, so Report is set to an empty string on this path.
                    DampedLeastSquares2(iterations, false);
                    break;
            }
        }

        /// <summary>
        /// Each pass builds a weighted Jacobian and second differences by nudging every variable by
        /// the square root of machine epsilon. It solves the normal equations with an added
        /// diagonal term, applies the step, and undoes it if the merit rose. Iteration stops at the
        /// limit, when an accepted step lowers the merit by less than 1e-12, or when the matrix
        /// cannot be inverted.
        /// </summary>
        private void DampedLeastSquares(int iterations, bool fullReport) {
            double dampingTol = 1.0E-12;
            int nVars = this.variables.Count;
            int nOps = this.operands.Count;
            GeneralMatrix dgdx = new GeneralMatrix(nOps, nVars);
            GeneralMatrix g = new GeneralMatrix(nOps, 1);
            GeneralMatrix w = new GeneralMatrix(nOps, nOps);
            GeneralMatrix h = new GeneralMatrix(nOps, nVars);
            double[] edmestimate = new double[nVars];
            double u = this.damping;
            double sqrTol = Math.Sqrt(this.machineEpsilon);
            StringBuilder sb = new StringBuilder();
            if (fullReport) {
                sb.Append("Iteration,MF\r\n");
            }
            double meritValue = this.MeritFunction();
            // A merit of zero, where every target is already met, or NaN skips the loop, and that
            // merit is reported unchanged.
            if (meritValue > 0) {
                int iter = 0;
                for (iter = 0; iter < iterations; iter++) {
                    if (fullReport) {
                        sb.Append(String.Format("{0},{1:f9}", iter + 1, meritValue));
                    }
                    double mftemp = meritValue;
                    // For each operand, g gets the unweighted residual and w gets the weight on
                    // its diagonal. Each variable is then set up and down by sqrTol and restored,
                    // with solves updated after every write so the measured values include
                    // dependent parameters.
                    for (int i = 0; i < nOps; i++) {
                        double v = this.operands[i].GetValue(this.opticalSystem);
                        if (fullReport) {
                            sb.Append(String.Format(",{0:f9}", v));
                        }
                        g.SetElement(i, 0, v - this.operands[i].TargetValue);
                        w.SetElement(i, i, this.operands[i].Weight);
                        for (int j = 0; j < nVars; j++) {
                            double ival = this.variables[j].GetValue(this.opticalSystem);
                            this.variables[j].SetValue(this.opticalSystem, ival + sqrTol);
                            for (int k = 0; k < this.solves.Count; k++) {
                                this.solves[k].UpdateSolve(this.opticalSystem);
                            }
                            // minus holds the operand measured at ival + sqrTol, so this entry is
                            // the weight times the negated forward difference.
                            double minus = this.operands[i].GetValue(this.opticalSystem);
                            dgdx.SetElement(i, j, this.operands[i].Weight * (v - minus) / sqrTol);
                            this.variables[j].SetValue(this.opticalSystem, ival - sqrTol);
                            for (int k = 0; k < this.solves.Count; k++) {
                                this.solves[k].UpdateSolve(this.opticalSystem);
                            }
                            double plus = this.operands[i].GetValue(this.opticalSystem);
                            // Second central difference, (f(x+s) + f(x−s) − 2·f(x)) / s², which
                            // gives the operand's curvature along variable j.
                            h.SetElement(i, j, (minus + plus - 2.0 * v) / (sqrTol * sqrTol));
                            this.variables[j].SetValue(this.opticalSystem, ival);
                            for (int k = 0; k < this.solves.Count; k++) {
                                this.solves[k].UpdateSolve(this.opticalSystem);
                            }
                        }
                    }
                    // Column sums of h, made positive, are added to the diagonal of the normal
                    // matrix. A variable whose operands curve strongly therefore gets a larger
                    // diagonal and a smaller step.
                    for (int j = 0; j < nVars; j++) {
                        for (int i = 0; i < nOps; i++) {
                            edmestimate[j] += h.GetElement(i, j);
                        }
                        edmestimate[j] = Math.Abs(edmestimate[j]);
                    }
                    GeneralMatrix at = dgdx.Transpose();
                    GeneralMatrix ata = at * w * dgdx;
                    for (int j = 0; j < nVars; j++) {
                        double ata_jj = ata.GetElement(j, j);
                        ata.SetElement(j, j, ata_jj + edmestimate[j]);
                    }
                    GeneralMatrix ataInv = null;
                    bool invSucceed = true;
                    // If Inverse throws, iter is pushed to the limit, so the loop exits after this
                    // pass without changing any variable.
                    try {
                        ataInv = ata.Inverse();
                    } catch (Exception) {
                        invSucceed = false;
                        iter = iterations;
                    }

                    if (invSucceed) {
                        // phi is added rather than subtracted because dgdx holds negated
                        // derivatives.
                        GeneralMatrix phi = ataInv * at * w * g;
                        for (int j = 0; j < nVars; j++) {
                            double v = this.variables[j].GetValue(this.opticalSystem);
                            double phiValue = phi.GetElement(j, 0);
                            if (fullReport) {
                                sb.Append(String.Format(",{0:f9}", v + phiValue));
                            }
                            this.variables[j].SetValue(this.opticalSystem, v + phiValue);
                        }
                        for (int k = 0; k < this.solves.Count; k++) {
                            this.solves[k].UpdateSolve(this.opticalSystem);
                        }
                        if (fullReport) {
                            sb.Append("\r\n");
                        }
                        meritValue = this.MeritFunction();

                        // A NaN or larger merit subtracts phi again, updating solves after each
                        // variable, and the loop continues from the earlier point. An accepted
                        // step records the iteration count instead.
                        if (Double.IsNaN(meritValue) || meritValue > mftemp) {
                            for (int j = 0; j < nVars; j++) {
                                double v = this.variables[j].GetValue(this.opticalSystem);
                                if (fullReport) {
                                    sb.Append(String.Format(",{0:f9}", v));
                                }
                                this.variables[j].SetValue(this.opticalSystem, v - phi.GetElement(j, 0));
                                for (int k = 0; k < this.solves.Count; k++) {
                                    this.solves[k].UpdateSolve(this.opticalSystem);
                                }
                            }
                            u *= 1.2;
                            meritValue = this.MeritFunction();
                        } else {
                            u /= 2.0;
                            this.iterations = iter + 1;
                            // Convergence test on accepted steps: a merit going from 0.5 to 0.5 −
                            // 5e-13 ends the loop.
                            if (mftemp - meritValue < dampingTol) {
                                iter = iterations;
                            }
                        }
                        this.damping = u;
                    }
                }
            }
            this.report = sb.ToString();
            this.meritValue = meritValue;
        }

        // Alternative damped least squares method
        private void DampedLeastSquares2(int iterations, bool fullReport) {
            // Each pass measures weighted residuals g and builds a central-difference Jacobian
            // dgdx and second differences ddg. It solves (dgdxᵀ·dgdx + D)·phi = dgdxᵀ·g, where D
            // holds |ddgᵀ·g| on its diagonal, then subtracts phi from the variables. There is no
            // convergence tolerance: the loop ends at the limit, at a failed inversion, or at the
            // first step that does not lower the merit.
            int nVars = this.variables.Count;
            int nOps = this.operands.Count;
            // dgdx and ddg have one row per operand and one column per variable. Both use the step
            // sqrTol, which for IEEE doubles is 100 × 2^-26, about 1.49e-6.
            GeneralMatrix dgdx = new GeneralMatrix(nOps, nVars);
            GeneralMatrix ddg = new GeneralMatrix(nOps, nVars);
            GeneralMatrix g = new GeneralMatrix(nOps, 1);
            // compute numerical derivatives, and ddg
            double sqrTol = 100.0 * Math.Sqrt(this.machineEpsilon);
            StringBuilder sb = new StringBuilder();
            if (fullReport) {
                sb.Append("Iteration,MF\r\n");
            }
            double meritValue = this.MeritFunction();
            // A NaN starting merit skips optimization and is reported as is. A zero merit still
            // iterates, unlike DampedLeastSquares.
            if (!Double.IsNaN(meritValue)) {
                int iter = 0;
                for (iter = 0; iter < iterations; iter++) {
                    if (fullReport) {
                        sb.Append(String.Format("{0},{1:f9}", iter + 1, meritValue));
                    }
                    double mitemp = meritValue;
                    for (int i = 0; i < nOps; i++) {
                        double v = this.operands[i].GetValue(this.opticalSystem);
                        // Residuals are weighted here, so dgdx and ddg are derivatives of the
                        // weighted residuals and no separate weight matrix is needed.
                        double weightedValue = this.operands[i].Weight * (v - this.operands[i].TargetValue);
                        if (fullReport) {
                            sb.Append(String.Format(",{0:f9}", weightedValue));
                        }
                        g.SetElement(i, 0, weightedValue);
                        for (int j = 0; j < nVars; j++) {
                            double ival = this.variables[j].GetValue(this.opticalSystem);
                            this.variables[j].SetValue(this.opticalSystem, ival + sqrTol);
                            for (int k = 0; k < this.solves.Count; k++) {
                                this.solves[k].UpdateSolve(this.opticalSystem);
                            }
                            double plus = this.operands[i].GetValue(this.opticalSystem);
                            double wplus = this.operands[i].Weight * (plus - this.operands[i].TargetValue);
                            this.variables[j].SetValue(this.opticalSystem, ival - sqrTol);
                            for (int k = 0; k < this.solves.Count; k++) {
                                this.solves[k].UpdateSolve(this.opticalSystem);
                            }
                            double minus = this.operands[i].GetValue(this.opticalSystem);
                            double wminus = this.operands[i].Weight * (minus - this.operands[i].TargetValue);
                            // Central difference: wplus 0.30, wminus 0.24 and sqrTol 1.5e-6 give
                            // 0.5 × 0.06 / 1.5e-6 = 20000.
                            dgdx.SetElement(i, j, 0.5 * (wplus - wminus) / sqrTol);
                            ddg.SetElement(i, j, (wplus + wminus - 2.0 * weightedValue) / (sqrTol * sqrTol));
                            // Restoring ival and re-running solves returns the system to its
                            // unperturbed state before the next variable is probed.
                            this.variables[j].SetValue(this.opticalSystem, ival);
                            for (int k = 0; k < this.solves.Count; k++) {
                                this.solves[k].UpdateSolve(this.opticalSystem);
                            }
                        }
                    }
                    GeneralMatrix dgt = dgdx.Transpose();
                    GeneralMatrix dgtdg = dgt * dgdx;
                    // edmestimate[j] is the sum over operands of ddg[i,j]·g[i]. Its magnitude is
                    // added to the diagonal as a per-variable damping term.
                    GeneralMatrix edmestimate = ddg.Transpose() * g;
                    for (int j = 0; j < nVars; j++) {
                        double dgtdg_jj = dgtdg.GetElement(j, j);
                        dgtdg.SetElement(j, j, dgtdg_jj + Math.Abs(edmestimate.GetElement(j, 0)) );
                    }
                    GeneralMatrix invDGTDG = null;
                    bool invSucceed = true;
                    // A singular matrix makes Inverse throw. iter is set to the limit, so the loop
                    // exits with this pass leaving the variables untouched.
                    try {
                        invDGTDG = dgtdg.Inverse();
                    } catch (Exception) {
                        invSucceed = false;
                        iter = iterations;
                    }

                    if (invSucceed) {
                        // phi is the damped Gauss-Newton step for the weighted residuals;
                        // subtracting it from each variable aims to drive g toward zero.
                        GeneralMatrix phi = invDGTDG * dgt * g;
                        for (int j = 0; j < nVars; j++) {
                            double v = this.variables[j].GetValue(this.opticalSystem);
                            double phiValue = phi.GetElement(j, 0);
                            if (fullReport) {
                                sb.Append(String.Format(",{0:f9}", v - phiValue));
                            }
                            this.variables[j].SetValue(this.opticalSystem, v - phiValue);
                        }
                        for (int k = 0; k < this.solves.Count; k++) {
                            this.solves[k].UpdateSolve(this.opticalSystem);
                        }
                        if (fullReport) {
                            sb.Append("\r\n");
                        }
                        meritValue = this.MeritFunction();
                        // A NaN or larger merit adds phi back, re-runs solves, recomputes the
                        // merit and stops iterating, so the system returns to the point before
                        // this step.
                        if (Double.IsNaN(meritValue) || meritValue > mitemp) {
                            for (int j = 0; j < nVars; j++) {
                                double v = this.variables[j].GetValue(this.opticalSystem);
                                this.variables[j].SetValue(this.opticalSystem, v + phi.GetElement(j, 0));
                            }
                            for (int k = 0; k < this.solves.Count; k++) {
                                this.solves[k].UpdateSolve(this.opticalSystem);
                            }
                            meritValue = this.MeritFunction();
                            iter = iterations;
                        }
                    }
                }
            }
            this.report = sb.ToString();
            this.meritValue = meritValue;
        }

        /// <summary>
        /// Returns sqrt(Σ (weight·(value − target))²) over all operands, measured on the system's
        /// current state. For example, residuals 3 and 4 with weight 1 give 5, and an empty operand
        /// list gives 0.
        /// </summary>
        private double MeritFunction() {
            double meritFunction = 0.0;
            int n = this.operands.Count;
            for (int i = 0; i < n; i++) {
                double value = this.operands[i].Weight * (this.operands[i].GetValue(this.opticalSystem) - this.operands[i].TargetValue);
                meritFunction += (value * value);
            }
            return Math.Sqrt(meritFunction);
        }

        /// <summary>
        /// Forward-difference gradient for the quasi-Newton solver. The step is
        /// sqrt(machineEpsilon) scaled by b[i], or the bare root when b[i] is 0, so b[i] = 2 uses
        /// about 2.98e-8. Every merit evaluation writes b into the system, so after restoring b[i]
        /// it is evaluated once more to leave the system at the unperturbed point.
        /// </summary>
        private double SolverCallback(double[] b, double[] gradient) {
            int n = gradient.Length;
            double iMeritFunction = this.MeritFunction(b);
            for (int i = 0; i < n; i++) {
                double delta = Math.Sqrt(this.machineEpsilon) * b[i];
                if (b[i] == 0) {
                    delta = Math.Sqrt(this.machineEpsilon);
                }
                b[i] += delta;
                double newMeritFunction = this.MeritFunction(b);
                gradient[i] = (newMeritFunction - iMeritFunction) / delta;
                b[i] -= delta;                
                newMeritFunction = this.MeritFunction(b);                
            }
            return iMeritFunction;
        }

        /// <summary>
        /// Writes b into the variables in order, so b must not be longer than the variable list,
        /// and then measures the merit. This is how the quasi-Newton path changes the system.
        /// </summary>
        private double MeritFunction(double[] b) {
            int n = b.Length;
            for (int i = 0; i < n; i++) {
                this.variables[i].SetValue(this.opticalSystem, b[i]);
            }
            return this.MeritFunction();
        }

        /// <summary>
        /// Halves from 1 until adding half the candidate to 1.0 no longer changes the sum. With
        /// IEEE doubles this ends at 2^-52 ≈ 2.22e-16, whose square root is about 1.49e-8.
        /// </summary>
        private void GetMachineEpsilon() {
            this.machineEpsilon = 1.0;
            do {
                this.machineEpsilon = this.machineEpsilon / 2.0;
            } while ((1.0 + (this.machineEpsilon / 2.0)) != 1.0);
        }
    }
}

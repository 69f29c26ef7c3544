using System;
using System.Collections.Generic;
using Theta;
using Xunit;

namespace Theta.Tests
{
    /// <summary>
    /// Theta's fits and decompositions that run through the DotNetMatrix and MatrixLibrary
    /// replacements (least squares, eigen decomposition, matrix inverse).
    /// </summary>
    public class LinearAlgebraTests
    {
        private static List<clsVectorND> Vectors(params double[][] rows)
        {
            var list = new List<clsVectorND>();
            foreach (double[] r in rows) list.Add(new clsVectorND(r));
            return list;
        }

        [Fact]
        public void LinearRegressionGivesTheLeastSquaresLine()
        {
            // (0,1) (1,3) (2,2) (3,5): xbar 1.5, ybar 2.75, Sxx 5, Sxy 5.5,
            // slope 5.5/5 = 1.1, intercept 2.75 - 1.1*1.5 = 1.1.
            var fit = new clsLinearRegression(Vectors(new[] { 0.0 }, new[] { 1.0 }, new[] { 2.0 }, new[] { 3.0 }),
                                              new List<double> { 1, 3, 2, 5 });
            Assert.Equal(1.1, fit.A.Xn[0], 12);
            Assert.Equal(1.1, fit.A.Xn[1], 12);
        }

        [Fact]
        public void LinearRegressionOnAFeatureThatNeverVariesThrows()
        {
            // The second feature is always 0: the design matrix is rank deficient and has no
            // unique least-squares solution.
            var xs = Vectors(new[] { 0.0, 0.0 }, new[] { 1.0, 0.0 }, new[] { 2.0, 0.0 }, new[] { 3.0, 0.0 });
            Assert.Throws<SystemException>(() => new clsLinearRegression(xs, new List<double> { 1, 3, 2, 5 }));
        }

        [Fact]
        public void CircleFitOfFourPointsFindsCentreAndRadius()
        {
            // Four points of the circle centred at (1,2) with radius 5: the least-squares system
            // A(x^2+y^2) + Bx + Cy = 1 is consistent and gives that circle exactly.
            var circle = new clsCircle(new[]
            {
                new clsPoint2D(6, 2), new clsPoint2D(1, 7), new clsPoint2D(-4, 2), new clsPoint2D(1, -3)
            });
            Assert.Equal(1.0, circle.X0, 10);
            Assert.Equal(2.0, circle.Y0, 10);
            Assert.Equal(5.0, circle.Radius, 10);
        }

        [Fact]
        public void PrincipalComponentsAreTheCovarianceEigenvectorsLargestFirst()
        {
            // Points (2,2) (-2,-2) (1,-1) (-1,1): sample variances 10/3, covariance 2, so the
            // eigenvalues are 10/3 +- 2 = 16/3 and 4/3, the first along (1,1)/sqrt 2.
            var pca = new clsPrincipalComponents(Vectors(new[] { 2.0, 2.0 }, new[] { -2.0, -2.0 },
                                                          new[] { 1.0, -1.0 }, new[] { -1.0, 1.0 }));
            Assert.Equal(16.0 / 3.0, pca.GetEigenValue(0), 10);
            Assert.Equal(4.0 / 3.0, pca.GetEigenValue(1), 10);
            double[] v = pca.GetEigenVector(0);
            Assert.Equal(1.0 / Math.Sqrt(2.0), Math.Abs(v[0]), 10);
            Assert.Equal(v[0], v[1], 10);
            double[] energy = pca.CumulativeEnergy();
            Assert.Equal(0.8, energy[0], 10);
            Assert.Equal(1.0, energy[1], 10);
        }

        [Fact]
        public void LogisticRegressionPutsTheBoundaryWhereTheOddsAreEven()
        {
            // At x = -1 one of three is 1, at x = +1 two of three: the maximum-likelihood fit is
            // logit p = (ln 2) x, so p = 1/2 at x = 0. Newton starts from (1,1), whose boundary
            // is at x = -1, so only a converged fit classifies -0.5 as 0.
            var xs = Vectors(new[] { -1.0 }, new[] { -1.0 }, new[] { -1.0 }, new[] { 1.0 }, new[] { 1.0 }, new[] { 1.0 });
            var fit = new clsLogisticRegression(xs, new List<double> { 0, 0, 1, 0, 1, 1 });
            Assert.Equal(0.0, fit.Classify(new clsVectorND(new[] { -0.5 })));
            Assert.Equal(0.0, fit.Classify(new clsVectorND(new[] { -0.02 })));
            Assert.Equal(1.0, fit.Classify(new clsVectorND(new[] { 0.02 })));
        }

        [Fact]
        public void WeightedLogisticRegressionFitsAroundTheQuery()
        {
            // Same groups as above: whatever the kernel weights of the two groups, the two-parameter
            // model still fits each group's proportion, so the local fit is logit p = (ln 2) x too
            // and -0.5 and 0.5 fall on either side of x = 0 (the start (1,1) would call both 1).
            var xs = Vectors(new[] { -1.0 }, new[] { -1.0 }, new[] { -1.0 }, new[] { 1.0 }, new[] { 1.0 }, new[] { 1.0 });
            var fit = new clsWeightedLogisticRegression(xs, new List<double> { 0, 0, 1, 0, 1, 1 });
            Assert.Equal(0.0, fit.Classify(new clsVectorND(new[] { -0.5 }), 1.0));
            Assert.Equal(1.0, fit.Classify(new clsVectorND(new[] { 0.5 }), 1.0));
        }
    }
}

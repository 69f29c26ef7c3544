using System;
using System.Collections.Generic;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class VectorFieldComplexTests
    {
        [Fact]
        public void VectorFieldGivesGridSpacingAndMagnitudeRange()
        {
            // Points 0.5 apart on x and 0.8 on y, one point repeated; magnitudes 5, 1 and 2.
            var pts = new List<clsPoint2D> { new clsPoint2D(0, 0), new clsPoint2D(0.5, 0), new clsPoint2D(0, 0.8), new clsPoint2D(0, 0) };
            var vecs = new List<clsVector2D> { new clsVector2D(3, 4), new clsVector2D(1, 0), new clsVector2D(0, -2), new clsVector2D(0, 1) };
            var field = new clsVectorField(pts, vecs);
            Assert.Equal(0.5, field.minSeparation(), 12);
            clsExtremum range = field.GetMagRange();
            Assert.Equal(1.0, range.Min, 12);
            Assert.Equal(5.0, range.Max, 12);
        }

        [Fact]
        public void PolarComplexNumbersMultiplyByAddingPhases()
        {
            // 2 at 30 degrees times 3 at 60 degrees is 6 at 90 degrees, i.e. 6i.
            var z = new clsComplex(2, Math.PI / 6, ComplexType.polar) * new clsComplex(3, Math.PI / 3, ComplexType.polar);
            Assert.Equal(0.0, z.RealPart, 12);
            Assert.Equal(6.0, z.ImagPart, 12);
        }

        [Fact]
        public void SpecialCharacterZbarIsLatinCapitalZWithStroke()
        {
            Assert.Equal("\u01B5", clsSpecialCharacters.Get(LatinExtended.Zbar));
        }
    }
}

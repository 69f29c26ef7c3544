using System;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class ZemaxTests
    {
        [Fact]
        public void MeritFunctionRowsRunFromOneWithoutGaps()
        {
            var mf = new ZemaxMeritFunction("design");
            Assert.Equal("design.mf", mf.MeritFunctionName);
            Assert.Equal("old.MF", new ZemaxMeritFunction("old.MF").MeritFunctionName);
            var op = new ZemaxOperand { OperandType = "EFFL", Target = 100, Weight = 1 };
            mf.SetOperand(op);
            mf.SetOperand(2, new ZemaxOperand { OperandType = "TOTR" });
            op.Target = 50;                                               // rows are copies
            Assert.Equal(100.0, mf.GetOperand(1).Target);
            Assert.Equal(2, mf.Rows);
            mf.SetOperand(1, new ZemaxOperand { OperandType = "REAY" }); // replaces row 1
            Assert.Equal("REAY", mf.GetOperand(1).OperandType);
            Assert.Equal(2, mf.Rows);
            Assert.Throws<SystemException>(() => mf.SetOperand(4, op));   // a gap
            Assert.Throws<SystemException>(() => mf.GetOperand(0));
            Assert.Throws<SystemException>(() => mf.GetOperand(3));
        }

        [Fact]
        public void GlobalMatrixData_RotatesThenOffsetsALocalPoint()
        {
            var m = new zlinkGlobalMatrixData();
            m.RotationMatrix = new double[,] { { 0, -1, 0 }, { 1, 0, 0 }, { 0, 0, 1 } };   // 90 deg about z
            m.OffsetVector = new double[] { 10, 20, 30 };
            Assert.Equal(new double[] { 8, 21, 33 }, m.Local2Global(new double[] { 1, 2, 3 }));
        }

        [Fact]
        public void SolveReplies_FillTheFieldsOfTheirCode_InACommaDecimalCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // Code 2, marginal ray height: the height, then the pupil zone, dot-decimal.
                zlinkThicknessSolveData t = new zlinkSolveData(3, ZemaxSolveCodes.Thickness, "2,1.5,0.7").ThicknessSolve;
                Assert.Equal(1.5, t.Height);
                Assert.Equal(0.7, t.PupilZone);
                // Conic solves: 2 is a pickup (surface, scale factor), 3 a ZPL macro.
                zlinkConicSolveData pickup = new zlinkSolveData(4, ZemaxSolveCodes.Conic, "2,3,0.5,0").ConicSolve;
                Assert.Equal(3, pickup.Surface);
                Assert.Equal(0.5, pickup.ScaleFactor);
                Assert.Equal("MYMACRO", new zlinkSolveData(4, ZemaxSolveCodes.Conic, "3,MYMACRO").ConicSolve.MacroName);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void MeritFunctionHolds2047RowsThenRefusesMore()
        {
            var mf = new ZemaxMeritFunction("full");
            var op = new ZemaxOperand { OperandType = "BLNK" };
            for (int i = 0; i < 2047; i++) mf.SetOperand(op);
            Assert.Equal(2047, mf.Rows);
            Assert.Equal("Maximum number of rows reached.", Assert.Throws<SystemException>(() => mf.SetOperand(op)).Message);
            Assert.Equal("Maximum number of rows reached.", Assert.Throws<SystemException>(() => mf.SetOperand(2048, op)).Message);
        }
    }
}

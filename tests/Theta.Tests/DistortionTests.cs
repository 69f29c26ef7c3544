using System.Drawing;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class DistortionTests
    {
        [Fact]
        public void UnDistortSamplesCubicallyFartherOutAndLeavesTheCentre()
        {
            // 41 x 41, column i has grey level 5 i. Half-diagonal 28.991; at 10 %: R = 26.355,
            // C = 2.636. Output column 38 (dx = 18) reads dx + C (18 / R)^3 = 18.84, column 39;
            // output column 40 (dx = 20) would read 21.15, column 41, outside, so stays empty.
            var img = new Bitmap(41, 41);
            for (int i = 0; i < 41; i++)
                for (int j = 0; j < 41; j++)
                    img.SetPixel(i, j, Color.FromArgb(5 * i, 5 * i, 5 * i));
            Bitmap u = clsDistortion.UnDistort(10, img);
            Assert.Equal(5 * 39, u.GetPixel(38, 20).R);
            Assert.Equal(5 * 35, u.GetPixel(35, 20).R);
            Assert.Equal(5 * 20, u.GetPixel(20, 20).R);
            Assert.Equal(0, u.GetPixel(40, 20).A);
            Bitmap same = clsDistortion.UnDistort(0, img);
            Assert.Equal(5 * 40, same.GetPixel(40, 3).R);
        }
    }
}

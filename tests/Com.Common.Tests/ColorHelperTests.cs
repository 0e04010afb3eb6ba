/*
 * Checks that random colours stay inside per-channel ranges and that, given a colour, each channel
 * lands at least 10 away from it. SetRange is global state, so the finally block restores the full
 * 0–255 range for later tests.
 */
using System;
using System.Drawing;
using Xunit;

namespace Com.Common.Tests
{
    public class ColorHelperTests
    {
        [Fact]
        public void RandomColorsKeepTheirRangeAndDistance()
        {
            try
            {
                ColorHelper.SetRange(BaseColorType.R, 100, 110);
                // Bounds outside 0–255 are clamped: the assertions expect -50 to act as 0 and, on
                // the next line, 900 to act as 255.
                ColorHelper.SetRange(BaseColorType.G, -50, 20);
                ColorHelper.SetRange(BaseColorType.B, 240, 900);
                for (int i = 0; i < 200; i++)
                {
                    var color = ColorHelper.RandomColor();
                    Assert.InRange(color.R, 100, 110);
                    Assert.InRange(color.G, 0, 20);
                    Assert.InRange(color.B, 240, 255);
                }

                ColorHelper.SetRange(BaseColorType.R, 0, 255);
                ColorHelper.SetRange(BaseColorType.G, 0, 255);
                ColorHelper.SetRange(BaseColorType.B, 0, 255);
                var near = Color.FromArgb(120, 30, 200);
                for (int i = 0; i < 50; i++)
                {
                    var color = ColorHelper.RandomColor(near);
                    // Each of R, G and B must differ by at least 10 from near, e.g. R must fall
                    // outside 111–129 around 120.
                    Assert.True(Math.Abs(color.R - near.R) >= 10 && Math.Abs(color.G - near.G) >= 10 && Math.Abs(color.B - near.B) >= 10);
                }
            }
            finally
            {
                ColorHelper.SetRange(BaseColorType.R, 0, 255);
                ColorHelper.SetRange(BaseColorType.G, 0, 255);
                ColorHelper.SetRange(BaseColorType.B, 0, 255);
            }
        }
    }
}

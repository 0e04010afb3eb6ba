/*
 * Produces random RGB colors, drawing each channel from a range held in three static parameter
 * objects shared by all callers. SetRange narrows a channel's range, and RandomColor draws from
 * the current ranges. The overload taking a color keeps drawing until every channel is far enough
 * from the given one.
 */
using System;
using System.Drawing;

namespace Com.Common
{
    /// <summary>
    /// 颜色转换帮助类
    /// </summary>
    public class ColorHelper
    {
        static ColorRandomParm R_RandomParm = new ColorRandomParm()
        {
           Type =  BaseColorType.R
        };

        static ColorRandomParm G_RandomParm = new ColorRandomParm()
        {
            Type = BaseColorType.G
        };

        static ColorRandomParm B_RandomParm = new ColorRandomParm()
        {
            Type = BaseColorType.B
        };

        /// <summary>
        /// 随机生产颜色
        /// </summary>
        /// <returns>颜色</returns>
        public static Color RandomColor()
        {
            long tick = DateTime.Now.Ticks;
            // The seed ORs the low and high 32 bits of the tick count, and a new Random is built
            // on each call.
            Random ran = new Random((int)(tick & 0xffffffffL) | (int)(tick >> 32));
            // Random.Next excludes its upper bound, hence MaxValue + 1. With the default range 0
            // to 255, each channel can reach 255.
            int R = ran.Next(R_RandomParm.MinValue, R_RandomParm.MaxValue + 1);
            int G = ran.Next(G_RandomParm.MinValue, G_RandomParm.MaxValue + 1);
            int B = ran.Next(B_RandomParm.MinValue, B_RandomParm.MaxValue + 1);
            return Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// 随机颜色返回
        /// </summary>
        /// <param name="col">颜色</param>
        /// <returns>随机颜色</returns>
        public static Color RandomColor(Color col)
        {
            Color randomCol = RandomColor();
            // Each channel must differ by at least 10. With col.R at 100, a drawn R of 105 is
            // rejected and the draw repeats. The ranges must allow such a value for every channel,
            // or the loop does not end.
            while (Math.Abs(col.R - randomCol.R) < 10 || Math.Abs(col.G - randomCol.G) < 10 || Math.Abs(col.B - randomCol.B) < 10)
            {
                randomCol = RandomColor();
            }
            return randomCol;
        }

        /// <summary>
        /// 设置随机颜色范围
        /// </summary>
        /// <param name="type"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public static void SetRange(BaseColorType type, int min, int max)
        {
            // Only the outer bounds are clamped, and min greater than max is passed through.
            // Random.Next throws once min exceeds max + 1.
            if (min < 0)
            {
                min = 0;
            }
            if (max > 255)
            {
                max = 255;
            }
            switch (type)
            {
                case BaseColorType.R: R_RandomParm.MinValue = min; R_RandomParm.MaxValue = max; break;
                case BaseColorType.G: G_RandomParm.MinValue = min; G_RandomParm.MaxValue = max; break;
                case BaseColorType.B: B_RandomParm.MinValue = min; B_RandomParm.MaxValue = max; break;
                default: break;
            }
        }
    }

    /// <summary>
    /// 颜色随机参数
    /// </summary>
    public class ColorRandomParm
    {
        /// <summary>
        /// 颜色类型
        /// </summary>
        public BaseColorType Type { get; set; }

        /// <summary>
        /// 颜色值最小值
        /// </summary>
        public int MinValue = 0;

        /// <summary>
        /// 颜色值最大值
        /// </summary>
        public int MaxValue = 255;
    }
}

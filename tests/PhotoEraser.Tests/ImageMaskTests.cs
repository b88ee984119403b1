using System;
using System.Linq;
using CoreGraphics;
using PhotoEditor.Shared;
using PhotoEraser.Mac;
using SolneVo.Imaging.Utils;
using Xunit;

namespace PhotoEraser.Tests
{
    public class ImageMaskTests
    {
        const int W = 40, H = 30;
        // Half a pixel's diagonal: a pixel whose centre is this much inside a shape is fully covered,
        // this much outside it is untouched; pixels in between are the antialiased edge.
        const double Edge = 0.71;

        static double SegmentDistance(double px, double py, (double X, double Y) a, (double X, double Y) b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double t = Math.Clamp(((px - a.X) * dx + (py - a.Y) * dy) / (dx * dx + dy * dy), 0, 1);
            return Math.Sqrt(Math.Pow(px - a.X - t * dx, 2) + Math.Pow(py - a.Y - t * dy, 2));
        }

        // Checks every pixel of the mask against the distance of its centre (in y-up mask coordinates)
        // from the shape: ToBool rows run top first, so y-up row y is ToBool row H - 1 - y.
        static void AssertMarks(bool[,] mask, Func<double, double, double> distance, double halfWidth)
        {
            for (int x = 0; x < W; x++)
            {
                for (int y = 0; y < H; y++)
                {
                    double d = distance(x + 0.5, y + 0.5);
                    if (d < halfWidth - Edge)
                        Assert.True(mask[x, H - 1 - y], $"{x},{y} unmarked at distance {d}");
                    else if (d > halfWidth + Edge)
                        Assert.False(mask[x, H - 1 - y], $"{x},{y} marked at distance {d}");
                }
            }
        }

        [Fact]
        public void StrokeMarksThePixelsUnderTheBrush()
        {
            var mask = new PERImageMask(W, H);
            Assert.True(mask.IsMaskEmpty);

            mask.MoveToPoint(5, 6, 6);
            mask.AddPathToPoint(20, 6, 6);
            mask.AddPathToPoint(30, 20, 6);

            Assert.False(mask.IsMaskEmpty);
            AssertMarks(mask.ToBool(), (x, y) => Math.Min(SegmentDistance(x, y, (5, 6), (20, 6)), SegmentDistance(x, y, (20, 6), (30, 20))), 3);
        }

        [Fact]
        public void LassoMarksTheEnclosedPixels()
        {
            var mask = new PERImageMask(W, H);
            var corners = new (double X, double Y)[] { (4, 3), (34, 8), (12, 26) };

            mask.MoveToPoint(4, 3, 1);
            mask.AddPathToPoint(34, 8, 1);
            mask.AddPathToPoint(12, 26, 1);
            mask.FillPath();

            AssertMarks(mask.ToBool(), (x, y) =>
            {
                var edges = Enumerable.Range(0, 3).Select(i => (A: corners[i], B: corners[(i + 1) % 3])).ToArray();
                // Inside when the point lies on the same side of all three edges.
                var sides = edges.Select(e => Math.Sign((e.B.X - e.A.X) * (y - e.A.Y) - (e.B.Y - e.A.Y) * (x - e.A.X))).ToArray();
                return sides.All(s => s == sides[0]) ? 0 : edges.Min(e => SegmentDistance(x, y, e.A, e.B));
            }, 0.5);

            mask.Clear();
            Assert.True(mask.IsMaskEmpty);
        }

        // A 3x2 premultiplied RGBA picture, top row first: a half-transparent pixel at the top right.
        static readonly byte[] Pixels =
        {
            255, 0, 0, 255,   10, 200, 30, 255,   100, 50, 20, 128,
            0, 0, 255, 255,   0, 0, 0, 0,         60, 60, 60, 255,
        };

        static CGBitmapContext Context(byte[] buffer, int width, int height)
        {
            return new CGBitmapContext(buffer, width, height, 8, width * 4, CGColorSpace.CreateDeviceRGB(), CGImageAlphaInfo.PremultipliedLast);
        }

        static byte[] PixelsOf(CGImage image)
        {
            var buffer = new byte[image.Width * image.Height * 4];
            Context(buffer, (int)image.Width, (int)image.Height).DrawImage(new CGRect(0, 0, image.Width, image.Height), image);
            return buffer;
        }

        [Fact]
        public void ToBGRA8AndGetImageKeepAHalfTransparentPixel()
        {
            var image = Context((byte[])Pixels.Clone(), 3, 2).ToImage();
            var bgra = image.ToBGRA8(3, 2);

            // Straight colour, indexed [x, y] with y = 0 the top row.
            Assert.Equal(new Bgra8 { R = 199, G = 100, B = 40, A = 128 }, bgra[2, 0]);
            Assert.Equal(new Bgra8 { R = 0, G = 0, B = 255, A = 255 }, bgra[0, 1]);

            for (int i = 0; i < 3; i++)
            {
                image = bgra.GetImage(3, 2);
                Assert.Equal(Pixels, PixelsOf(image));
                Assert.Equal(bgra, image.ToBGRA8(3, 2));
            }
        }
    }
}

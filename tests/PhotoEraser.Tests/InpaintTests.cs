using System;
using SolneVo.Imaging.ContentAware;
using SolneVo.Imaging.Utils;
using Xunit;

namespace PhotoEraser.Tests
{
    public class InpaintTests
    {
        const int W = 64, H = 48;

        static Bgra8 Gradient(int x, int y)
        {
            return new Bgra8 { R = (byte)(60 + 2 * x), G = (byte)(50 + 3 * y), B = (byte)(120 + x + y), A = 255 };
        }

        // A smooth gradient with a dark 6x6 square at (30, 20).
        static Bgra8[,] Picture()
        {
            var image = new Bgra8[W, H];
            for (int x = 0; x < W; x++)
                for (int y = 0; y < H; y++)
                    image[x, y] = x >= 30 && x < 36 && y >= 20 && y < 26 ? new Bgra8 { R = 10, G = 10, B = 10, A = 255 } : Gradient(x, y);
            return image;
        }

        static Bgra8[,] Erase(Bgra8[,] image, bool[,] mask)
        {
            var inpaint = new Inpaint();
            inpaint.DoInpaint(new MaskedImage(image, mask), 1);
            return inpaint.Target.Image;
        }

        [Fact]
        public void FillsTheMarkedSquareFromItsSurroundings()
        {
            var image = Picture();
            var original = (Bgra8[,])image.Clone();
            var mask = new bool[W, H];
            for (int x = 29; x < 37; x++)
                for (int y = 19; y < 27; y++)
                    mask[x, y] = true;

            var result = Erase(image, mask);

            Assert.Equal(W, result.GetLength(0));
            Assert.Equal(H, result.GetLength(1));
            for (int x = 0; x < W; x++)
            {
                for (int y = 0; y < H; y++)
                {
                    var p = result[x, y];
                    if (!mask[x, y])
                    {
                        Assert.Equal(original[x, y], p);
                        continue;
                    }
                    var g = Gradient(x, y);
                    Assert.Equal(255, p.A);
                    Assert.True(p.R > 40 && p.G > 40 && p.B > 40, $"dark pixel left at {x},{y}");
                    Assert.True(Math.Abs(p.R - g.R) <= 24 && Math.Abs(p.G - g.G) <= 24 && Math.Abs(p.B - g.B) <= 24,
                        $"{x},{y}: {p.R},{p.G},{p.B} against {g.R},{g.G},{g.B}");
                }
            }
        }

        [Fact]
        public void EmptyMaskGivesThePictureBack()
        {
            var image = Picture();
            var original = (Bgra8[,])image.Clone();

            var result = Erase(image, new bool[W, H]);

            Assert.Equal(original, result);
        }
    }
}

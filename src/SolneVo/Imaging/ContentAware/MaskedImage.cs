/*
 * Holds a picture and its fill mask, and gives Inpaint two things: a half-size copy for each
 * coarser pyramid level, and the depth of the hole, which decides when the halving stops. Both
 * methods read Image, Mask, Width and Height, which the constructor takes from the image's
 * dimensions. The mask is indexed with those bounds, so it must be at least as large.
 */
using System;
using SolneVo.Imaging.Utils;

namespace SolneVo.Imaging.ContentAware
{
    /// <summary>
    /// A picture and a mask of the same size, both indexed [x, y]; true marks a pixel to fill.
    /// </summary>
    public class MaskedImage
    {
        public Bgra8[,] Image;
        internal bool[,] Mask;
        internal int Width;
        internal int Height;

        public MaskedImage(Bgra8[,] image, bool[,] mask)
        {
            Image = image;
            Mask = mask;
            Width = image.GetLength(0);
            Height = image.GetLength(1);
        }

        /// <summary>
        /// Half the size. A pixel is the mean of its unmasked sources and is masked only when all of
        /// them are.
        /// </summary>
        internal MaskedImage Downsample()
        {
            // Sizes round up, so an odd side keeps its last row or column. Example: 5 by 3 becomes
            // 3 by 2, and the last column averages only one source column.
            int w = (Width + 1) / 2, h = (Height + 1) / 2;
            var image = new Bgra8[w, h];
            var mask = new bool[w, h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int r = 0, g = 0, b = 0, a = 0, n = 0;
                    for (int fy = 2 * y; fy < Math.Min(2 * y + 2, Height); fy++)
                    {
                        for (int fx = 2 * x; fx < Math.Min(2 * x + 2, Width); fx++)
                        {
                            if (Mask[fx, fy])
                            {
                                continue;
                            }
                            var p = Image[fx, fy];
                            r += p.R;
                            g += p.G;
                            b += p.B;
                            a += p.A;
                            n++;
                        }
                    }
                    if (n == 0)
                    {
                        // A fully masked block stays masked, and its colour is left at the
                        // default, all zero.
                        mask[x, y] = true;
                        continue;
                    }
                    // Rounded mean of the unmasked pixels, alpha included. Example: 10, 11 and 12
                    // give (33 + 1) / 3 = 11.
                    image[x, y] = new Bgra8 { R = (byte)((r + n / 2) / n), G = (byte)((g + n / 2) / n), B = (byte)((b + n / 2) / n), A = (byte)((a + n / 2) / n) };
                }
            }
            return new MaskedImage(image, mask);
        }

        /// <summary>
        /// The greatest chessboard distance from a masked pixel to the nearest unmasked one; 0 when
        /// nothing is masked.
        /// </summary>
        internal int HoleDepth()
        {
            var d = new int[Width, Height];
            // Unmasked pixels keep the array's default distance of 0. far stands for no unmasked
            // pixel found yet.
            int far = Width + Height, depth = 0;
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (!Mask[x, y])
                    {
                        continue;
                    }
                    // Forward pass: the left, upper-left, upper and upper-right neighbours are
                    // already done, so a masked pixel takes one more than the smallest of them.
                    int m = far;
                    if (x > 0)
                    {
                        m = Math.Min(m, d[x - 1, y] + 1);
                    }
                    if (y > 0)
                    {
                        m = Math.Min(m, d[x, y - 1] + 1);
                        if (x > 0)
                        {
                            m = Math.Min(m, d[x - 1, y - 1] + 1);
                        }
                        if (x < Width - 1)
                        {
                            m = Math.Min(m, d[x + 1, y - 1] + 1);
                        }
                    }
                    d[x, y] = m;
                }
            }
            // The backward pass over the other four neighbours completes the chessboard distance.
            // Example: a 3 by 3 masked block inside unmasked pixels gives 1 around its edge and 2
            // at the centre, so the depth is 2. The picture's edge counts as no neighbour, so a
            // fully masked picture gives at least Width + Height.
            for (int y = Height - 1; y >= 0; y--)
            {
                for (int x = Width - 1; x >= 0; x--)
                {
                    if (!Mask[x, y])
                    {
                        continue;
                    }
                    int m = d[x, y];
                    if (x < Width - 1)
                    {
                        m = Math.Min(m, d[x + 1, y] + 1);
                    }
                    if (y < Height - 1)
                    {
                        m = Math.Min(m, d[x, y + 1] + 1);
                        if (x < Width - 1)
                        {
                            m = Math.Min(m, d[x + 1, y + 1] + 1);
                        }
                        if (x > 0)
                        {
                            m = Math.Min(m, d[x - 1, y + 1] + 1);
                        }
                    }
                    d[x, y] = m;
                    depth = Math.Max(depth, m);
                }
            }
            return depth;
        }
    }
}

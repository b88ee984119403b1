/*
 * Builds a 3x2 image from premultiplied RGBA bytes, converts it to straight-colour Bgra8 and back,
 * and checks both directions repeatedly.
 */
using CoreGraphics;
using PhotoEditor.Shared;
using SolneVo.Imaging.Utils;
using Xunit;

namespace PhotoEraser.Tests
{
    public class PixelTests
    {
        // A 3x2 premultiplied RGBA picture, top row first: a half-transparent pixel at the top right.
        static readonly byte[] Pixels =
        {
            255, 0, 0, 255,   10, 200, 30, 255,   100, 50, 20, 128,
            0, 0, 255, 255,   0, 0, 0, 0,         60, 60, 60, 255,
        };

        static CGBitmapContext Context(byte[] buffer, int width, int height)
        {
            // Rows are width*4 bytes, and premultiplied alpha last matches the byte layout of
            // Pixels.
            return new CGBitmapContext(buffer, width, height, 8, width * 4, CGColorSpace.CreateDeviceRGB(), CGImageAlphaInfo.PremultipliedLast);
        }

        static byte[] PixelsOf(CGImage image)
        {
            var buffer = new byte[image.Width * image.Height * 4];
            // Drawing the whole image into a fresh buffer of the same layout reads its bytes back.
            Context(buffer, (int)image.Width, (int)image.Height).DrawImage(new CGRect(0, 0, image.Width, image.Height), image);
            return buffer;
        }

        [Fact]
        public void ToBGRA8AndGetImageKeepAHalfTransparentPixel()
        {
            var image = Context((byte[])Pixels.Clone(), 3, 2).ToImage();
            // The top-right pixel's 100, 50, 20 at alpha 128 scale by 255/128 to 199.2, 99.6 and
            // 39.8, which are expected rounded to 199, 100 and 40.
            var bgra = image.ToBGRA8(3, 2);

            // Straight colour, indexed [x, y] with y = 0 the top row.
            Assert.Equal(new Bgra8 { R = 199, G = 100, B = 40, A = 128 }, bgra[2, 0]);
            Assert.Equal(new Bgra8 { R = 0, G = 0, B = 255, A = 255 }, bgra[0, 1]);

            // Repeated round trips must not drift.
            for (int i = 0; i < 3; i++)
            {
                image = bgra.GetImage(3, 2);
                Assert.Equal(Pixels, PixelsOf(image));
                Assert.Equal(bgra, image.ToBGRA8(3, 2));
            }
        }
    }
}

/*
 * Draws an NSImage's pixels, rotated about the image's far corner, into a new image of the same
 * pixel size and bitmap format through a temporary bitmap context.
 */
using System;
using AppKit;
using CoreGraphics;
using ImageIO;
using Foundation;

namespace PhotoEraser.Mac
{
    public static class NSImageExtensions
    {
       
       public static NSImage RotatedImageByRadians(this NSImage imageToRotate, nfloat radians)
        {
            CGImage cgimg = imageToRotate.CGImage;
            CGBitmapContext ctx = new CGBitmapContext(null, cgimg.Width,cgimg.Height,cgimg.BitsPerComponent, cgimg.BytesPerRow, cgimg.ColorSpace, cgimg.BitmapInfo);
            // With π, moving the origin to the far corner maps (x, y) to (w − x, h − y), so the
            // whole image stays in bounds.
            ctx.TranslateCTM ((nfloat)cgimg.Width, (nfloat)cgimg.Height);
            ctx.RotateCTM (radians);
            ctx.DrawImage (new CGRect(0,0,(nfloat)cgimg.Width, (nfloat)cgimg.Height), cgimg);

            CGImage rotated = ctx.ToImage ();
            ctx.Dispose ();
            return new NSImage (rotated, new CGSize((nfloat)cgimg.Width,(nfloat)cgimg.Height));        }
    }
}

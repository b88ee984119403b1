/*
 * One shared model, reachable only through Instance, holds the displayed image, the rotation angle
 * and the crop format. Each of these three setters stores the value and then raises its event on
 * the calling thread, even when the value has not changed. TransformedImageSize has no event.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
    public class DisplayingImageModel
    {
        public event EventHandler<NSImage> ImageChanged;
        public event EventHandler<Int32> AngleChanged;
        public event EventHandler<CropFormat> CropFormatChanged;

        NSImage _image;
        int _angle;
        CropFormat _cropFormat;

        private DisplayingImageModel() { }
        public static readonly DisplayingImageModel Instance = new DisplayingImageModel();

        public NSImage Image
        {
            get => _image;
            set
            {
                _image = value;
                ImageChanged?.Invoke(this, _image);
            }
        }

        /// <summary>
        /// Empty when no image is set.
        /// </summary>
        public CGSize ImageSize => Image?.Size ?? CGSize.Empty;

        public CGSize TransformedImageSize { get; set; }

        public int Angle
        {
            get => _angle;
            set
            {
                _angle = value;
                AngleChanged?.Invoke(this, _angle);
            }
        }

        public CropFormat CropFormat
        {
            get => _cropFormat;
            set
            {
                _cropFormat = value;
                CropFormatChanged?.Invoke(this, _cropFormat);
            }
        }

    }
}

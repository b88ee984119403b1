/*
 * An NSSlider that swaps in a PERSliderCell in each of its constructors, so the custom knob and
 * bar drawing applies however the slider is created.
 */
using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("PERSlider")]
	public class PERSlider : NSSlider
    {
        [Export("initWithFrame:")]
        public PERSlider(CGRect rect) : base(rect)
        {
            Initialize();
        }
        public PERSlider(System.IntPtr handle) : base(handle)
        {
            Initialize();
        }
        public PERSlider()
        {
            Initialize();
        }

        void Initialize()
        {
            this.Cell = new PERSliderCell();
        }
    }
}

/*
 * A slider cell that draws the knob as an image shrunk by 4 points on every side and the bar as a
 * 4-point-high rounded strip. It also reports the position as a fraction between the minimum and
 * maximum.
 */
using AppKit;
using CoreGraphics;	

namespace PhotoEraser.Mac
{
	public class PERSliderCell : NSSliderCell
	{
        NSImage _knobImage;

        public PERSliderCell () {
            _knobImage = ImageResource.SharedInstance().SCROLLER_KNOB;
        }

        public override void DrawKnob (CGRect knobRect) {
            var kr = KnobRectFlipped (ControlView.IsFlipped);

            kr = new CGRect(kr.Location.X+4, kr.Location.Y+4, kr.Width - 8, kr.Height - 8);

            // If no knob image was found, nothing is drawn for the knob.
            _knobImage?.DrawInRect (kr, CGRect.Empty, NSCompositingOperation.SourceOver, 1);
        }

        public override void DrawBar (CGRect rect, bool flipped) {
            rect = new CGRect(rect.Location.X,rect.Location.Y,rect.Width,4); // rect height = 4

            float radius = 2.5f;
            var path = NSBezierPath.FromRoundedRect(rect,radius,radius);
            PERConstants.sharedObject().SCROLLER_PROGRESS_BACKGROUND_COLOR.SetFill();
            path.Fill();
        }

        public double Value {
            get {
                // This is the current position relative to the range. For example, min 10, max 20
                // and value 15 give 0.5.
                return (this.DoubleValue - this.MinValue)/(this.MaxValue - this.MinValue);
            }
        }
	}
}

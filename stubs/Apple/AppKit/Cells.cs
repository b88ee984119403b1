// Stand-in for Apple's AppKit NSCell family: the cell keeps the control's value, title, image and
// state; drawing a cell calls its override points (bezel, image, title, bar, knob) in Apple's order.
using System;
using System.Globalization;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
	public enum NSButtonType : ulong { MomentaryLightButton, PushOnPushOff, Toggle, Switch, Radio, MomentaryChange, OnOff, MomentaryPushIn, Accelerator, MultiLevelAccelerator }
	public enum NSCellImagePosition : ulong { NoImage, ImageOnly, ImageLeft, ImageRight, ImageBelow, ImageAbove, ImageOverlaps, ImageLeading, ImageTrailing }
	public enum NSImageScale : ulong { ProportionallyDown, AxesIndependently, None, ProportionallyUpOrDown }

	public partial class NSCell
	{
		object value;
		NSAttributedString attributedValue;

		public virtual NSView ControlView { get; set; }
		public virtual string StringValue {
			get => value is double d ? d.ToString (CultureInfo.InvariantCulture) : value as string ?? "";
			set => this.value = value;
		}
		public virtual double DoubleValue {
			get => value is double d ? d : double.TryParse (value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var p) ? p : 0;
			set => this.value = value;
		}
		// the attributed string keeps its attributes (a link, say) until the text is set otherwise
		public virtual NSAttributedString AttributedStringValue {
			get => attributedValue != null && attributedValue.Value == StringValue ? attributedValue : new NSAttributedString (StringValue);
			set {
				StringValue = value?.Value;
				attributedValue = value;
			}
		}
		public virtual NSImage Image { get; set; }
		public virtual NSCellStateValue State { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Editable { get; set; }
		public virtual bool Selectable { get; set; }
		public virtual bool Bordered { get; set; }
		public virtual bool Bezeled { get; set; }
		public virtual bool Continuous { get; set; }
		public virtual NSTextAlignment Alignment { get; set; }

		public virtual CGRect TitleRectForBounds (CGRect theRect) => theRect;
		public virtual CGRect ImageRectForBounds (CGRect theRect) => theRect;
		public virtual void DrawWithFrame (CGRect cellFrame, NSView inView) => DrawInteriorWithFrame (cellFrame, inView);
		/// <summary>
		/// Draws nothing in this stub, whereas AppKit's NSCell draws the cell's text or image here.
		/// </summary>
		public virtual void DrawInteriorWithFrame (CGRect cellFrame, NSView inView) { }
	}

	public partial class NSButtonCell
	{
		string title = "";
		NSAttributedString attributedTitle;

		public virtual string Title {
			get => title;
			set { title = value ?? ""; attributedTitle = null; }
		}
		public virtual NSAttributedString AttributedTitle {
			get => attributedTitle ?? new NSAttributedString (title);
			set { title = value?.Value ?? ""; attributedTitle = value; }
		}
		public virtual NSAttributedString AttributedAlternateTitle { get; set; }
		// a button's value is its state
		public override string StringValue { get => ((long)State).ToString (); set => DoubleValue = double.TryParse (value, out var d) ? d : 0; }
		public override double DoubleValue { get => (long)State; set => State = value > 0 ? NSCellStateValue.On : value < 0 ? NSCellStateValue.Mixed : NSCellStateValue.Off; }
		public virtual NSImage AlternateImage { get; set; }
		public virtual NSCellImagePosition ImagePosition { get; set; }
		public virtual NSImageScale ImageScale { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual bool ShowsBorderOnlyWhileMouseInside { get; set; }
		public virtual bool Transparent { get; set; }
		public virtual string KeyEquivalent { get; set; } = "";
		public virtual NSEventModifierMask KeyEquivalentModifierMask { get; set; }
		internal NSButtonType ButtonType { get; private set; } = NSButtonType.MomentaryPushIn;

		public virtual void SetButtonType (NSButtonType type) => ButtonType = type;

		// what a click does to the state: toggle types flip it, a radio button turns on
		internal void Clicked ()
		{
			switch (ButtonType) {
			case NSButtonType.PushOnPushOff:
			case NSButtonType.Toggle:
			case NSButtonType.Switch:
			case NSButtonType.OnOff:
				State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
				break;
			case NSButtonType.Radio:
				State = NSCellStateValue.On;
				break;
			}
		}

		public override void DrawWithFrame (CGRect cellFrame, NSView inView)
		{
			if (Bordered && !Transparent)
				DrawBezelWithFrame (cellFrame, inView);
			DrawInteriorWithFrame (cellFrame, inView);
		}

		public override void DrawInteriorWithFrame (CGRect cellFrame, NSView inView)
		{
			if (Transparent)
				return;
			var image = AlternateImage != null && ButtonType == NSButtonType.Toggle && State == NSCellStateValue.On ? AlternateImage : Image;
			if (image != null && ImagePosition != NSCellImagePosition.NoImage)
				DrawImage (image, ImageRectForBounds (cellFrame), inView);
			if (title.Length > 0 && ImagePosition != NSCellImagePosition.ImageOnly)
				DrawTitle (AttributedTitle, TitleRectForBounds (cellFrame), inView);
		}

		/// <summary>
		/// These three draw nothing in this stub, and DrawTitle returns the frame it was given. In
		/// AppKit they paint the bezel, image and title, and drawTitle returns the rectangle the
		/// title occupies.
		/// </summary>
		public virtual void DrawBezelWithFrame (CGRect frame, NSView controlView) { }
		public virtual void DrawImage (NSImage image, CGRect frame, NSView controlView) { }
		public virtual CGRect DrawTitle (NSAttributedString title, CGRect frame, NSView controlView) => frame;
	}

	public partial class NSSliderCell
	{
		double minValue, maxValue = 1;

		public NSSliderCell () { }

		public virtual double MinValue { get => minValue; set { minValue = value; DoubleValue = DoubleValue; } }
		public virtual double MaxValue { get => maxValue; set { maxValue = value; DoubleValue = DoubleValue; } }
		public override double DoubleValue {
			get => base.DoubleValue;
			set => base.DoubleValue = Math.Max (minValue, Math.Min (maxValue, value));
		}
		public virtual bool Vertical => ControlView != null && ControlView.Frame.Height > ControlView.Frame.Width;

		public virtual CGRect BarRectFlipped (bool flipped)
		{
			var b = ControlView?.Bounds ?? CGRect.Empty;
			return Vertical ? new CGRect (b.GetMidX () - 2, b.Y, 4, b.Height) : new CGRect (b.X, b.GetMidY () - 2, b.Width, 4);
		}

		// the knob sits where the value is along the bar, a square as thick as the control
		public virtual CGRect KnobRectFlipped (bool flipped)
		{
			var b = ControlView?.Bounds ?? CGRect.Empty;
			var t = maxValue > minValue ? (DoubleValue - minValue) / (maxValue - minValue) : 0;
			if (Vertical) {
				var side = b.Width;
				var y = (flipped ? 1 - t : t) * (double)(b.Height - side);
				return new CGRect (b.X, b.Y + (nfloat)y, side, side);
			}
			var s = b.Height;
			return new CGRect (b.X + (nfloat)(t * (double)(b.Width - s)), b.Y, s, s);
		}

		public override void DrawWithFrame (CGRect cellFrame, NSView inView)
		{
			var flipped = inView?.IsFlipped ?? false;
			DrawBar (BarRectFlipped (flipped), flipped);
			DrawKnob (KnobRectFlipped (flipped));
		}

		/// <summary>
		/// Both draw nothing in this stub, unlike AppKit, where NSSliderCell paints the track and
		/// the knob.
		/// </summary>
		public virtual void DrawBar (CGRect aRect, bool flipped) { }
		public virtual void DrawKnob (CGRect knobRect) { }
	}

	public partial class NSPopUpButtonCell
	{
		public NSPopUpButtonCell () { }
	}
}

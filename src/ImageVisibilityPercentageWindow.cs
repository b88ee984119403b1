/*
 * Shows the shared drawing view's image in a zoom control inside this window, lets a slider set
 * that control's zoom scale, and posts a close notification from the Done button. The preview is
 * built once in AwakeFromNib, so the slider has an effect only if an image was present then.
 * convertImageToType encodes a CGImage into in-memory data in a format chosen from a file name's
 * suffix.
 */
using System;

using Foundation;
using AppKit;
using ImageIO;
using MobileCoreServices;
using CoreGraphics;

namespace PhotoEraser.Mac {
	[Register("ImageVisibilityPercentageWindow")]
	public partial class ImageVisibilityPercentageWindow : NSWindow {

		#region Private Variables
		/// <summary>
		/// Shared instances fetched in AwakeFromNib; zoomview is the preview control created there.
		/// </summary>
		PERImageDrawingView drawingView;
		PERZoomControlView zoomview;
		PERConstants constants;

		public static float lastUpdatedSliderValue;
		#endregion

		#region Constructors
		// Called when created from unmanaged code
		public ImageVisibilityPercentageWindow (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImageVisibilityPercentageWindow (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			drawingView = PERImageDrawingView.sharedObject ();
			constants = PERConstants.sharedObject ();

			// The preview is built only when the shared drawing view already holds an image;
			// otherwise zoomview stays null and sliderMoved does nothing.
			var imgToDisplay = drawingView.Image;
			if (imgToDisplay != null) {
				zoomview = new PERZoomControlView (imgToDisplay);
				// The preview fills the image view from its origin, and the slider starts at the
				// control's current scale so both agree from the start.
				zoomview.Frame = new CGRect (0, 0, percentageImageView.Frame.Width, percentageImageView.Frame.Height);
				percentageImageView.AddSubview (zoomview);

				percentageSlider.DoubleValue = zoomview.ZoomScale;
			}
		}

		/// <summary>
		/// Overridden with an empty body, so calls to Center leave the window where it is.
		/// </summary>
		public override void Center ()
		{
		}

		[Export ("sliderMoved:")]
		void SliderMoved (NSObject sender)
		{
			sliderMoved ();
		}

		public void sliderMoved ()
		{
			// With no image when AwakeFromNib ran, zoomview is null and there is nothing to zoom.
			if (zoomview != null)
				zoomview.ZoomScale = percentageSlider.FloatValue;
		}

		/// <summary>
		/// Picks the encoder from the suffix case-insensitively, first match wins: "photo.PNG"
		/// gives PNG, and "x.jpeg2000" passes the jpeg test because it does not end in ".jpeg". Any
		/// other suffix leaves the returned data empty. Each destination is created for exactly one
		/// image.
		/// </summary>
		NSData convertImageToType (CGImage image, string url)
		{
			var outData = new NSMutableData ();

			CGImageDestination destination = null;
			if (url.EndsWith (".png", StringComparison.CurrentCultureIgnoreCase))
				destination = CGImageDestination.Create (outData, UTType.PNG, 1);
			else if (url.EndsWith (".gif", StringComparison.CurrentCultureIgnoreCase))
				destination = CGImageDestination.Create (outData, UTType.GIF, 1);
			else if (url.EndsWith (".jpeg", StringComparison.CurrentCultureIgnoreCase))
				destination = CGImageDestination.Create (outData, UTType.JPEG, 1);
			else if (url.EndsWith (".jpeg2000", StringComparison.CurrentCultureIgnoreCase))
				destination = CGImageDestination.Create (outData, UTType.JPEG2000, 1);
			else if (url.EndsWith (".tiff", StringComparison.CurrentCultureIgnoreCase))
				destination = CGImageDestination.Create (outData, UTType.TIFF, 1);
			else if (url.EndsWith (".ico", StringComparison.CurrentCultureIgnoreCase))
				destination = CGImageDestination.Create (outData, UTType.ICO, 1);
			else if (url.EndsWith (".bmp", StringComparison.CurrentCultureIgnoreCase))
				destination = CGImageDestination.Create (outData, UTType.BMP, 1);
			
			if (destination != null) {
				// Close writes the encoded image into outData; before it the data holds nothing.
				destination.AddImage (image, (CGImageDestinationOptions)null);
				destination.Close ();
			}

			return outData;
		}

		[Export ("doneBtnClicked:")]
		void DoneBtnClicked (NSObject sender)
		{
			// Posts with no object; closing the panel is left to observers of this name.
			NSNotificationCenter.DefaultCenter.PostNotificationName (kCloseImageSliderPanelNotification, null);
		}

		/// <summary>
		/// Disposes each outlet and clears its reference so none is used after release.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (this.customViewOnSliderImageView != null) {
				this.customViewOnSliderImageView.Dispose ();
				this.customViewOnSliderImageView = null;
			}
			if (this.percentageImageView != null) {
				this.percentageImageView.Dispose ();
				this.percentageImageView = null;
			}
			if (this.percentageSlider != null) {
				this.percentageSlider.Dispose ();
				this.percentageSlider = null;
			}
			if (this.doneBtn != null) {
				this.doneBtn.Dispose ();
				this.doneBtn = null;
			}
		}
		#endregion

		#region Computed Properties
		[Outlet]
		AppKit.NSView customViewOnSliderImageView { get; set; }

		[Outlet]
		AppKit.NSButton doneBtn { get; set; }

		[Outlet]
		AppKit.NSImageView percentageImageView { get; set; }

		[Outlet]
		AppKit.NSSlider percentageSlider { get; set; }
		#endregion
	}
}

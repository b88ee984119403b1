/*
 * Controls one recent-file card loaded from the "RecentFileBrowserInternalItemView" nib. Each
 * property keeps its value and also pushes it into an outlet: name and info text, image, and the
 * box border and fill. A button switches the info area's height constraint between 68 and 150.
 * AwakeFromNib turns on the layers that BackgroundColor and the gradient need, so those must be
 * used only after the view has loaded.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("RecentFileBrowserInternalItemViewController")]
	public partial class RecentFileBrowserInternalItemViewController : NSViewController
	{
		#region Computed Properties
		public new RecentFileBrowserInternalItemView View {
			get { return (RecentFileBrowserInternalItemView)base.View; }
		}

		private NSAttributedString _fileName;
		public NSAttributedString FileName {
			get {
				return this._fileName;
			}
			set {
				this._fileName = value;
				this.filename.AttributedStringValue = value;
			}
		}

		private NSAttributedString _fileInfo;
		public NSAttributedString FileInfo {
			get {
				return this._fileInfo;
			}
			set {
				// A null value is ignored: the previous info text and stored value both stay.
				if(value != null){
					this._fileInfo = value;
					this.fileinfo.AttributedStringValue = value;
				}
			}
		}

		private NSImage _image;
		public NSImage Image {
			get {
				return this._image;
			}
			set {
				this._image = value;
				this.image.Image = value;
			}
		}

		/// <summary>
		/// There is no backing field; the color is read from and written to the box outlet
		/// directly.
		/// </summary>
		public NSColor BorderColor {
			get {
				return this.box.BorderColor;
			}
			set {
				this.box.BorderColor = value;
			}
		}

		public NSColor BackgroundColor {
			get {
				return this.box.FillColor;
			}
			set {
				this.box.FillColor = value;
				// This layer exists only because AwakeFromNib set WantsLayer on the container.
				this.imageInfoContainer.Layer.BackgroundColor = value.CGColor;
			}
		}

		private bool _imageInfoShowed;
		public bool ImageInfoShowed {
			get {
				return this._imageInfoShowed;
			}
			set {
				this._imageInfoShowed = value;
				// 150 points when expanded, 68 when collapsed.
				this.fileInfoHeight.Constant = value ? 150 : 68;
			}
		}
		#endregion

		#region Constructors

		public RecentFileBrowserInternalItemViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public RecentFileBrowserInternalItemViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public RecentFileBrowserInternalItemViewController () : base ("RecentFileBrowserInternalItemView", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
		#endregion

		#region Public Functions
		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			this.imageInfoContainer.WantsLayer = true;
			this.expandImageInfoBtnBackground.WantsLayer = true;

			var gradientLayer = new CAGradientLayer ();
			// The gradient's frame is set once from the current bounds and is not updated here
			// afterwards.
			gradientLayer.Frame = this.expandImageInfoBtnBackground.Layer.Bounds;
			var alphaColor = PERConstants.sharedObject().HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR.ColorWithAlphaComponent(0.3f).CGColor;
			var color = PERConstants.sharedObject().HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR.CGColor;
			// Two opaque stops and one at 30% alpha, so the background fades out toward the
			// gradient's end point.
			gradientLayer.Colors = new CGColor[] {color,color,alphaColor};
			this.expandImageInfoBtnBackground.Layer.AddSublayer (gradientLayer);

			this.expandImageInfoBtn.Activated += ToggleImageInfo;
		}
		#endregion

		#region Private Functions
		void ToggleImageInfo (object sender, EventArgs e)
		{
			this.ImageInfoShowed = !this.ImageInfoShowed;
		}
		#endregion
	}
}

/*
 * Header row view for the right panel that builds its content in code instead of using its nib
 * outlets. It shows a background image that fills the view, a 25-point disclosure triangle for the
 * open or closed state, and a white title label. configureHeaderView creates all three subviews
 * and pins them to this view with Auto Layout constraints. Each call adds a fresh set of subviews
 * and does not remove earlier ones.
 */
using System;
using System.Drawing;

using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("PERRightPanelheaderCell")]
	public class PERRightPanelheaderCell : NSView
	{
		#region Constructors

		// Called when created from unmanaged code
		public PERRightPanelheaderCell (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERRightPanelheaderCell (NSCoder coder) : base (coder)
		{
		}
		
		public PERRightPanelheaderCell () : base ()
		{

		}
		
		#endregion

		[Outlet]
		NSImageView CellBackgroundImage { get; set; }

		[Outlet]
		NSTextField headerLabel { get; set; }

		/// <summary>
		/// Subviews created by configureHeaderView, separate from the nib outlets above.
		/// </summary>
		AppKit.NSImageView backgroundImage;
		AppKit.NSTextField headerTitle;
		AppKit.NSImageView disclosureTriangleImage;

		public void configureHeaderView(string headerTitle,NSImage headerBackgroundImage,bool isOpen){
			backgroundImage = new NSImageView(this.Frame);

			// This is a work around to get the background image to the size that's displayed in the image
			backgroundImage.Image = headerBackgroundImage;
			// The image is resized to the view's current frame and drawn unscaled, so it appears
			// at that size; a later resize of the view does not resize the image.
			backgroundImage.Image.Size = this.Frame.Size;
			backgroundImage.ImageScaling = NSImageScale.None;

			this.AddSubview (backgroundImage);

			// Turning off autoresizing-mask translation lets the four edge constraints, not the
			// initial frame, stretch the background over the whole view.
			backgroundImage.TranslatesAutoresizingMaskIntoConstraints = false;
			this.AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Top, NSLayoutRelation.Equal,this,NSLayoutAttribute.Top,1f,0));
			this.AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Leading, NSLayoutRelation.Equal,this,NSLayoutAttribute.Leading,1f,0));
			this.AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal,this,NSLayoutAttribute.Trailing,1f,0));
			this.AddConstraint (NSLayoutConstraint.Create (backgroundImage, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,this,NSLayoutAttribute.Bottom,1f,0));

			// The constraints below replace this initial rect: leading inset 5, vertically
			// centred, fixed at 25 by 25.
			disclosureTriangleImage = new NSImageView (new CoreGraphics.CGRect (5, 25, 25, 25));

			if (isOpen) {
				disclosureTriangleImage.Image = ImageResource.SharedInstance().DISCLOSURE_OPEN ;
			} else {
				disclosureTriangleImage.Image = ImageResource.SharedInstance().DISCLOSURE_CLOSE;

			}
			this.AddSubview (disclosureTriangleImage);
			disclosureTriangleImage.TranslatesAutoresizingMaskIntoConstraints = false;
			this.AddConstraint (NSLayoutConstraint.Create (disclosureTriangleImage, NSLayoutAttribute.Leading, NSLayoutRelation.Equal,this,NSLayoutAttribute.Leading,1f,5));
			this.AddConstraint (NSLayoutConstraint.Create (disclosureTriangleImage, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,this,NSLayoutAttribute.CenterY,1f,0));
			this.AddConstraint (NSLayoutConstraint.Create (disclosureTriangleImage, NSLayoutAttribute.Width, NSLayoutRelation.Equal,null,NSLayoutAttribute.NoAttribute,0,25));
			this.AddConstraint (NSLayoutConstraint.Create (disclosureTriangleImage, NSLayoutAttribute.Height, NSLayoutRelation.Equal,null,NSLayoutAttribute.NoAttribute,0,25));

			// Leading 35 places the title after the triangle: a 5-point inset, plus the 25-point
			// width, plus a 5-point gap.
			this.headerTitle = new NSTextField(new CoreGraphics.CGRect (35, 25, 250, 30));
			this.headerTitle.AttributedStringValue = PERConstants.sharedObject ().getAttrStringButtonTitleWhite (headerTitle, 15, NSColor.White, NSTextAlignment.Left);
			// With bezel, editing and background turned off, the text field draws as a plain
			// label.
			this.headerTitle.Bezeled = false;
			this.headerTitle.Editable = false;
			this.headerTitle.DrawsBackground = false;

			this.AddSubview (this.headerTitle);
			this.headerTitle.TranslatesAutoresizingMaskIntoConstraints = false;
			this.AddConstraint (NSLayoutConstraint.Create (this.headerTitle, NSLayoutAttribute.Leading, NSLayoutRelation.Equal,this,NSLayoutAttribute.Leading,1f,35));
			// Constant 2 shifts the title's centre 2 points off the view's centre line.
			this.AddConstraint (NSLayoutConstraint.Create (this.headerTitle, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,this,NSLayoutAttribute.CenterY,1f,2));
			// Size constraints that involve only the title are installed on the title itself; 250
			// by 30 matches its initial rect.
			this.headerTitle.AddConstraint (NSLayoutConstraint.Create (this.headerTitle, NSLayoutAttribute.Width, NSLayoutRelation.Equal,null,NSLayoutAttribute.NoAttribute,0,250));
			this.headerTitle.AddConstraint (NSLayoutConstraint.Create (this.headerTitle, NSLayoutAttribute.Height, NSLayoutRelation.Equal,null,NSLayoutAttribute.NoAttribute,0,30));

		}

		/// <summary>
		/// Disposes the nib outlets' wrappers and clears them; this does not touch the subviews
		/// that configureHeaderView creates.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (headerLabel != null) {
				headerLabel.Dispose ();
				headerLabel = null;
			}

			if (CellBackgroundImage != null) {
				CellBackgroundImage.Dispose ();
				CellBackgroundImage = null;
			}
		}
	}
}

namespace PhotoEraser.Mac
{
	using System;
	using Foundation;
	using AppKit;

	[Register ("PERSwitchButtonInternal")]
	public class PERSwitchButtonInternal : NSView
	{
		// Called when created from unmanaged code
		public PERSwitchButtonInternal (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERSwitchButtonInternal (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}

	[Register ("PERSwitchButtonInternalController")]
	public class PERSwitchButtonInternalController : NSViewController
	{
		NSImage _image;
		public NSImage Image { 
			get { return _image; }
			set { 
				_image = value;
				if (button != null)
					button.Image = value;
			}
		}

		bool _isOn;
		public bool IsOn { 
			get { return _isOn; }
			set {
				_isOn = value;
				if (underline != null)
					underline.FillColor = value ? NSColor.FromRgba (22, 100, 139, 255) : NSColor.Clear;
			}
		}

		public event EventHandler<bool> Switched;

		// Called when created from unmanaged code
		public PERSwitchButtonInternalController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERSwitchButtonInternalController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public PERSwitchButtonInternalController () : base ("PERSwitchButtonInternal", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			button.Image = Image;
			IsOn = IsOn;
		}

		[Action ("buttonClicked:")]
		void buttonClicked (NSObject sender)
		{
			if (!IsOn) {
				IsOn = !IsOn;
				if (Switched != null) {
					Switched (this, IsOn);
				}
			}
		}

		// Shortcut for accesssing the view
		new public PERSwitchButtonInternal View {
			get { return (PERSwitchButtonInternal)base.View; }
		}

		[Outlet]
		NSButton button { get; set; }

		[Outlet]
		NSBox underline { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (button != null) {
				button.Dispose ();
				button = null;
			}

			if (underline != null) {
				underline.Dispose ();
				underline = null;
			}
		}
	}
}

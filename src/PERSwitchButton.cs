/*
 * Wraps the view of a PERSwitchButtonInternalController, pinned to all four edges. Image and IsOn
 * are passed on to the controller, and the controller's Switched event is raised again with this
 * view as sender. Image is exported under the key "image" and wraps its change in will and did
 * notifications, so key-value observers see updates. IsOn is exported but sends no notifications.
 */
using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register("PERSwitchButton")]
	public class PERSwitchButton: NSView
	{
		/// <summary>
		/// Owns the internal view and the switch state. Every property reads or writes through it.
		/// </summary>
		PERSwitchButtonInternalController _internalButtonController;
		public PERSwitchButton()
		{
			Initialize();
		}

		public PERSwitchButton(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public PERSwitchButton(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{
			_internalButtonController = new PERSwitchButtonInternalController();
			var internalView = _internalButtonController.View;
			AddSubview(internalView);
			// Without this, the autoresizing mask would add constraints that conflict with the
			// four edge constraints that keep the internal view filling this one.
			internalView.TranslatesAutoresizingMaskIntoConstraints = false;
			AddConstraints(new []    
			{
				NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Top, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Top, 
				                          1, 0),
			    NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Trailing, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Trailing, 
				                          1, 0),
			    NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Leading, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Leading, 
				                          1, 0),
			    NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Bottom, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Bottom, 
				                          1, 0)
			});
			// Raising the event again with this as sender means subscribers see the switch button
			// itself and never the internal controller. The Boolean argument is passed through
			// unchanged.
			_internalButtonController.Switched += (sender, e) => 
			{
				Switched?.Invoke(this, e);	
			};
		}

		[Export("image")]
		public NSImage Image
		{
			set
			{
				// The notifications bracket the assignment, so observers get the value from before
				// and after the change.
				WillChangeValue("image");
				_internalButtonController.Image = value;
				DidChangeValue("image");
			}

			get
			{
				return _internalButtonController.Image;
			}
		}

		[Export("isOn")]
		public bool IsOn
		{
			set
			{
				_internalButtonController.IsOn = value;
			}
			get
			{
				return _internalButtonController.IsOn;
			}
		}

		public event EventHandler<Boolean> Switched;
	}
}

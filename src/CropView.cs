/*
 * Hosts the view of a CropViewInternalController, pinned to all four edges, and presents the
 * controller's crop settings as its own properties. Each property reads or writes the controller
 * directly, so this view keeps no crop state of its own. Frame resizes are passed on so that the
 * controller can rescale the crop rectangle to the new size.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("CropView")]
	public class CropView: NSView
	{
		/// <summary>
		/// The controller creates the internal view. The view keeps the controller so that every
		/// property and Clear can reach it.
		/// </summary>
		CropViewInternalController _internalCropController;
		CropViewInternal _internalCropView;

		public CropView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public CropView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
		public CropView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		public CropView()
		{
			Initialize();
		}

		void Initialize()
		{
			// Every constructor calls Initialize, so each instance gets its own controller and
			// internal view, however it was created.
			_internalCropController = new CropViewInternalController();
			_internalCropView = _internalCropController.View;
			AddSubview(_internalCropView);
			// Without this, the autoresizing mask would add constraints of its own that conflict
			// with the four edge constraints below.
			_internalCropView.TranslatesAutoresizingMaskIntoConstraints = false;
			// Multiplier 1 and constant 0 on top, trailing, leading and bottom make the internal
			// view fill this view exactly as it resizes.
			AddConstraints(new [] 
			{
				NSLayoutConstraint.Create(_internalCropView, NSLayoutAttribute.Top, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Top, 
				                          1, 0),
				NSLayoutConstraint.Create(_internalCropView, NSLayoutAttribute.Trailing, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Trailing, 
				                          1, 0),
				NSLayoutConstraint.Create(_internalCropView, NSLayoutAttribute.Leading, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Leading, 
				                          1, 0),
				NSLayoutConstraint.Create(_internalCropView, NSLayoutAttribute.Bottom, 
				                          NSLayoutRelation.Equal, 
				                          this, NSLayoutAttribute.Bottom, 
				                          1, 0)
			});
		}

		public CGSize ImageSize
		{
			set
			{
				_internalCropController.ImageSize = value;
			}
			get
			{
				return _internalCropController.ImageSize;
			}
		}

		public int Angle
		{
			set
			{
				_internalCropController.Angle = value;
			}
			get 
			{
				return _internalCropController.Angle;
			}
		}

		/// <summary>
		/// Read-only here. The crop rectangle changes only through the controller.
		/// </summary>
		public CGRect CropRect
		{
			get
			{
				return _internalCropController.CropRect;	
			}
		}

		public CropFormat Format
		{
			set 
            {
                _internalCropController.Format = value;
            }
            get 
            {
                return _internalCropController.Format;
            }
		}

		public bool ShouldAllowToSetValue
		{
			set
			{
				_internalCropController.ShouldAllowToSetValue = value;
			}
			get
			{
				return _internalCropController.ShouldAllowToSetValue;
			}
		}

		public CropOrientation Orientation
		{
            set
            {
				_internalCropController.Orientation = value;
            }
            get
            {
				return _internalCropController.Orientation;
            }
		}

		public CGSize MinSize
		{
            get
            {
            	return _internalCropController.MinSize;
            }
		}

		public void Clear()
		{
			_internalCropController.Clear();
		}

		/// <summary>
		/// The base call comes first, so the frame is already updated when the controller rescales
		/// to newSize.
		/// </summary>
		public override void SetFrameSize(CGSize newSize)
		{
			base.SetFrameSize(newSize);
			_internalCropController.ScaleCropRect(newSize);
		}
	}
}

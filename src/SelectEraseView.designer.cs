namespace PhotoEraser.Mac
{
	using System;
	using Foundation;
	using AppKit;
	using CoreGraphics;

	[Register("SelectEraseInternalView")]
	public class SelectEraseInternalView : NSView
	{
		public SelectEraseInternalView(IntPtr handle) : base(handle)
		{
			this.Initialize();
		}

		[Export("initWithCoder:")]
		public SelectEraseInternalView(NSCoder coder) : base(coder)
		{
			this.Initialize();
		}

		void Initialize()
		{
		}
	}

	[Register("SelectEraseInternalViewController")]
	public class SelectEraseInternalViewController : NSViewController
	{
		CGSize _imageSize;
		int _brushSize = 30;
		float _zoom = 1;

		#region -- variables --
		#region size
		public new SelectEraseInternalView View
		{
			get
			{
				return (SelectEraseInternalView)base.View;
			}
		}

		public CGSize ImageSize
		{
			get
			{
				return _imageSize;
			}
			set
			{
				_imageSize = value;
				this.ApplySizeForSubviews();
			}
		}
		#endregion

		#region mask
		public CGImage MaskImage
		{
			get
			{
				return this.selectEraseMaskView.GetImage(false);
			}
		}

		public CGImage LastImage
		{
			get
			{
				return this.selectEraseMaskView.LastImage;
			}
			set
			{
				this.selectEraseMaskView.LastImage = value;
			}
		}
		#endregion

		#region erase and select
		public SelectEraseTool SelectedTool
		{
			get
			{
				return this.selectEraseMaskView.SelectedTool;
			}
			set
			{
				this.selectEraseMaskView.SelectedTool = value;
				this.ResetCursor();
			}
		}

		public int BrushSize
		{
			get
			{
				return _brushSize;
			}
			set
			{
				_brushSize = value;
				this.selectEraseMaskView.BrushSize = value;
				this.ResetCursor();
			}
		}

		public float Zoom
		{
			get
			{
				return _zoom;
			}
			set
			{
				_zoom = value;
				this.ResetCursor();
			}
		}
		#endregion
		#endregion

		void ApplySizeForSubviews()
		{
			this.selectEraseMaskView.ImageSize = this.ImageSize;
			this.ResetCursor();
		}

		#region -- constructors --
		public SelectEraseInternalViewController(IntPtr handle) : base(handle)
		{
			this.Initialize();
		}

		[Export("initWithCoder:")]
		public SelectEraseInternalViewController(NSCoder coder) : base(coder)
		{
			this.Initialize();
		}

		public SelectEraseInternalViewController() : base("SelectEraseInternalView", NSBundle.MainBundle)
		{
			this.Initialize();
		}

		void Initialize()
		{
		}
		#endregion

		#region events and action  --
		public enum SelectEraseTool
		{
			None,
			BrushErase,
			BrushSelect,
			RectangleSelect,
			PolygonSelect,
			CurveSelect
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.ResetCursor();

			WireEvents();
		}

		void WireEvents()
		{
			this.cursorView.OnDown += (sender, e) =>
			{
				this.selectEraseMaskView.MouseDownCatched(e);
			};

			this.cursorView.OnUp += (sender, e) =>
			{
				this.selectEraseMaskView.MouseUpCatched(e);
			};

			this.cursorView.OnDragged += (sender, e) =>
			{
				this.selectEraseMaskView.MouseDragCatched(e);
			};

			DisplayingImageModel.Instance.ImageChanged += OnImageChanged;
		}

		void OnImageChanged(object sender, NSImage e)
		{
		}
		#endregion

		#region -- properties --
		public nfloat CurrentBrushSize
		{
			get
			{
				return this.BrushSize * this.selectEraseMaskView.ContextScale * this.Zoom;
			}
		}
		#endregion

		void ResetCursor()
		{
			var width = this.BrushSize * this.selectEraseMaskView.ContextScale * this.Zoom;
			var cursorSize = new CGSize(Math.Max(width, 30), Math.Max(width, 30));
			var imageSize = new CGSize(Math.Max(width, 1), Math.Max(width, 1));
			var center = new CGPoint(cursorSize.Width / 2, cursorSize.Height / 2);
			var image = new NSImage(cursorSize);
			image.LockFocus();

			var path = new NSBezierPath();
			NSColor.Black.SetStroke();
			path.MoveTo(new CGPoint(center.X, center.Y + 10));
			path.LineTo(new CGPoint(center.X, center.Y - 10));
			path.Stroke();

			path.MoveTo(new CGPoint(center.X - 10, center.Y));
			path.LineTo(new CGPoint(center.X + 10, center.Y));
			path.Stroke();

			if (this.SelectedTool == SelectEraseTool.BrushErase ||
			   this.SelectedTool == SelectEraseTool.BrushSelect)
			{
				var bpath = new NSBezierPath();
				bpath.LineWidth = 3;
				var leftBottom = (new CGPoint(center.X - (imageSize.Width - 4) / 2, center.Y - (imageSize.Height - 4) / 2));
				bpath.AppendPathWithOvalInRect(new CGRect(leftBottom.X, leftBottom.Y, imageSize.Width - 4, imageSize.Height - 4));
				bpath.Stroke();

				var bpath2 = new NSBezierPath();
				NSColor.White.SetStroke();
				bpath2.LineWidth = 1;
				bpath2.AppendPathWithOvalInRect(new CGRect(leftBottom.X, leftBottom.Y, imageSize.Width - 4, imageSize.Height - 4));
				bpath2.Stroke();
			}


			image.UnlockFocus();
			this.cursorView.Cursor = new NSCursor(image, center);
		}

		#region -- components --
		public void Clear()
		{
			this.selectEraseMaskView.Clear();
		}

		internal void BackToImage(CGImage image)
		{
			this.selectEraseMaskView.BackToImage(image);
		}
		#endregion

		#region -- outlets --
		[Outlet]
		CursorView cursorView { get; set; }

		[Outlet]
		SelectEraseMaskView selectEraseMaskView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (this.selectEraseMaskView != null)
			{
				this.selectEraseMaskView.Dispose();
				this.selectEraseMaskView = null;
			}

			if (this.cursorView != null)
			{
				this.cursorView.Dispose();
				this.cursorView = null;
			}
		}
		#endregion
	}

	[Register("SelectEraseView")]
	public class SelectEraseView : NSView
	{
		SelectEraseInternalViewController _internalSelectEraseController;
		SelectEraseInternalView _v;
		#region -- variables --

		#region size
		public CGSize ImageSize
		{
			get
			{
				return _internalSelectEraseController.ImageSize;
			}
			set
			{
				_internalSelectEraseController.ImageSize = value;
			}
		}
		#endregion

		#region erase and select
		public SelectEraseInternalViewController.SelectEraseTool SelectedTool
		{
			get
			{
				return _internalSelectEraseController.SelectedTool;
			}
			set
			{
				_internalSelectEraseController.SelectedTool = value;
			}
		}

		public int BrushSize
		{
			get
			{
				return _internalSelectEraseController.BrushSize;
			}
			set
			{
				_internalSelectEraseController.BrushSize = value;
			}
		}

		public nfloat CurrentBrushSize
		{
			get
			{
				return _internalSelectEraseController.CurrentBrushSize;
			}
		}
		#endregion

		#region processing
		public CGImage MaskImage
		{
			get
			{
				return _internalSelectEraseController.MaskImage;
			}
		}

		public float Zoom
		{
			set
			{
				_internalSelectEraseController.Zoom = value;
			}
		}

		public CGImage LastImage
		{
			get
			{
				return _internalSelectEraseController.LastImage;
			}
			set
			{
				_internalSelectEraseController.LastImage = value;
			}
		}
		#endregion
		#endregion

		// constructor
		public SelectEraseView(IntPtr handle) : base(handle)
		{
			this.Initialize();
		}

		[Export("initWithCoder:")]
		public SelectEraseView(NSCoder coder) : base(coder)
		{
			this.Initialize();
		}

		[Export("initWithFrame:")]
		public SelectEraseView(CGRect frameRect) : base(frameRect)
		{
			this.Initialize();
		}

		public SelectEraseView()
		{
			this.Initialize();
		}

		void Initialize()
		{
			_internalSelectEraseController = new SelectEraseInternalViewController();
			_v = _internalSelectEraseController.View;
			this.AddSubview(_v);
			_v.TranslatesAutoresizingMaskIntoConstraints = false;
			this.AddConstraints(new[]{
				NSLayoutConstraint.Create(_v, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_v, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, 0),
				NSLayoutConstraint.Create(_v, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(_v, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
			});
		}

		internal void BackToImage(CGImage image)
		{
			_internalSelectEraseController.BackToImage(image);
		}

		// action
		public void Clear()
		{
			_internalSelectEraseController.Clear();
		}
	}
}

namespace PhotoEraser.Mac
{
	using System;
	using Foundation;
	using AppKit;
	using CoreGraphics;

	/// <summary>
	/// Owner of the CloneInternalView nib: a CloneMaskView under a CursorView, both filling the
	/// view. The cursor view's mouse events go to the mask view, which reads Zoom and sets Cursor
	/// here through its Controller property.
	/// </summary>
	[Register("CloneInternalViewController")]
	public class CloneInternalViewController : NSViewController
	{
		int _feather;

		public event EventHandler ImageModified = delegate { };

		#region -- constructors --
		public CloneInternalViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CloneInternalViewController(NSCoder coder) : base(coder)
		{
		}

		public CloneInternalViewController() : base("CloneInternalView", NSBundle.MainBundle)
		{
		}
		#endregion

		#region -- variables --
		public new CloneInternalView View
		{
			get
			{
				return (CloneInternalView)base.View;
			}
		}

		public NSImage Image
		{
			get
			{
				return this.cloneMaskView.Image;
			}
			set
			{
				this.cloneMaskView.Image = value;
			}
		}

		public bool OriginSetting
		{
			get
			{
				return this.cloneMaskView.OriginSetting;
			}
			set
			{
				this.cloneMaskView.OriginSetting = value;
			}
		}

		public int BrushSize
		{
			get
			{
				return this.cloneMaskView.BrushSize;
			}
			set
			{
				this.cloneMaskView.BrushSize = value;
			}
		}

		public nfloat CurrentBrushSize
		{
			get
			{
				return this.cloneMaskView.CurrentBrushSize;
			}
		}

		/// <summary>
		/// In percent; the mask view keeps it as a fraction, so the percentage is kept here.
		/// </summary>
		public int Feather
		{
			get
			{
				return _feather;
			}
			set
			{
				_feather = value;
				this.cloneMaskView.Feather = value;
			}
		}

		public bool IsAligned
		{
			get
			{
				return this.cloneMaskView.IsAligned;
			}
			set
			{
				this.cloneMaskView.IsAligned = value;
			}
		}

		public float Zoom { get; set; } = 1;

		public NSCursor Cursor
		{
			get
			{
				return this.cursorView.Cursor;
			}
			set
			{
				this.cursorView.Cursor = value;
			}
		}
		#endregion

		#region events and action  --
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.cloneMaskView.Controller = this;

			WireEvents();
		}

		void WireEvents()
		{
			this.cursorView.OnDown += (sender, e) => this.cloneMaskView.MouseDownCatched(e);
			this.cursorView.OnDragged += (sender, e) => this.cloneMaskView.MouseDragCatched(e);
			this.cursorView.OnMouseMoved += (sender, e) => this.cloneMaskView.MouseMoveCatched(e);
			this.cursorView.OnMouseEntered += (sender, e) => this.cloneMaskView.MouseEnterCatched(e);
			this.cursorView.OnMouseExited += (sender, e) => this.cloneMaskView.MouseExitCatched(e);

			this.cursorView.OnUp += (sender, e) =>
			{
				// A release paints only outside origin-setting mode; there it merges the stroke
				// into the image.
				var isPainting = !this.cloneMaskView.OriginSetting;
				this.cloneMaskView.MouseUpCatched(e);
				if (isPainting)
				{
					ImageModified(this, EventArgs.Empty);
				}
			};
		}
		#endregion

		#region -- components --
		public void Clear()
		{
			this.cloneMaskView.Clear();
		}

		public void BackToImage(CGImage image)
		{
			this.cloneMaskView.BackToImage(image);
		}
		#endregion

		#region -- outlets --
		[Outlet]
		CursorView cursorView { get; set; }

		[Outlet]
		CloneMaskView cloneMaskView { get; set; }
		#endregion
	}
}

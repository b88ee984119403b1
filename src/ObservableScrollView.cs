/*
 * A scroll view that raises Resized with the new size after every frame-size change. Initialize is
 * empty.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	[Register("ObservableScrollView")]
	public class ObservableScrollView: NSScrollView
	{
		public ObservableScrollView()
		{
			Initialize();
		}

		public ObservableScrollView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
		public ObservableScrollView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		void Initialize()
		{
			
		}

		public event EventHandler<CGSize> Resized;

		public override void SetFrameSize(CGSize newSize)
		{
			// The base call comes first, so handlers see the frame already changed.
			base.SetFrameSize(newSize);
            Resized?.Invoke(this, newSize);
		}
	}
}

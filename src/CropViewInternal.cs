/*
 * An NSView registered under its class name so nibs can create it. Both constructors call an empty
 * Initialize.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	[Register("CropViewInternal")]
	public class CropViewInternal: NSView
	{
		public CropViewInternal(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public CropViewInternal(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{
			
		}
	}
}

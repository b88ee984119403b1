/*
 * An abstract base for editing tools that declares reset, mouse-down, drag and up handlers, and a
 * cursor for a given location and zoom scale.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	public abstract class PERTool : NSObject
	{
		abstract public void Reset();

		abstract public void MouseDown(CGPoint point);
		abstract public void MouseDragged(CGPoint point);
		abstract public void MouseUp(CGPoint point);

		abstract public NSCursor Cursor(CGPoint location, float zoomScale);

		/// <summary>
		/// MaskImage returns null unless a tool overrides it.
		/// </summary>
		virtual public CGImage MaskImage
		{
			get { return null; }
		}
	}
}

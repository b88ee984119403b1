/*
 * A text field that handles Command key presses for cut, copy and paste itself by sending them to
 * the NSTextView that is first responder while the field is being edited.
 */
using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
    [Register ("PasteTextField")]
	public class PasteTextField : NSTextField
    {
		public PasteTextField (IntPtr handle) : base (handle)
		{
		}

		public PasteTextField ()
		{
		}

		public override bool BecomeFirstResponder ()
		{
			return base.BecomeFirstResponder();
		}

		public override bool PerformKeyEquivalent (NSEvent theEvent)
		{
			if (theEvent.Type == NSEventType.KeyDown && theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) && Window.FirstResponder is NSTextView) {
				var firstResponder = (NSTextView)Window.FirstResponder;
				var hasSelection = ((firstResponder.SelectedRange.Length>0)?true:false);
				var performed = false;
				var keyCode = theEvent.KeyCode;

				// Cut and copy act only on a non-empty selection, while paste acts even without
				// one.
				if (keyCode == 7 && hasSelection) {
					firstResponder.Cut (this);
					performed = true;
				}else if(keyCode == 8 && hasSelection){
					firstResponder.Copy (this);
					performed = true;
				}else if(keyCode == 9){
					firstResponder.Paste (this);
					performed = true;
				}

				if (performed) {
					return true;
				}
			}
				
			// Returning false passes any other key equivalent on so the rest of the responder
			// chain can handle it.
			return false;
		}
	}
}

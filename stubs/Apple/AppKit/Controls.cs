// Stand-in for Apple's AppKit controls: plain objects keeping their values in their cell. A click
// (PerformClick) raises Activated and sends the control's action (its nib action) to its target.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public enum NSFocusRingType : ulong { Default, None, Exterior }
	public enum NSBorderType : ulong { NoBorder, LineBorder, BezelBorder, GrooveBorder }
	public enum NSBoxType : ulong { Primary, Secondary, Separator, OldStyle, Custom }
	public enum NSTitlePosition : long { NoTitle, AboveTop, AtTop, BelowTop, AboveBottom, AtBottom, BelowBottom }
	public enum NSProgressIndicatorStyle : ulong { Bar, Spinning }

	public partial class NSView
	{
		public virtual NSFocusRingType FocusRingType { get; set; }
	}

	public partial class NSControl
	{
		NSCell cell;

		public NSControl () { }
		public NSControl (IntPtr handle) : base (handle) { }
		public NSControl (NSCoder coder) : base (coder) { }
		public NSControl (CGRect frameRect) : base (frameRect) { }

		internal virtual NSCell MakeCell () => new NSActionCell ();

		public virtual NSCell Cell {
			get => cell ?? (Cell = MakeCell ());
			set {
				cell = value;
				if (value != null)
					value.ControlView = this;
			}
		}

		public virtual string StringValue { get => Cell.StringValue; set => Cell.StringValue = value; }
		public virtual NSAttributedString AttributedStringValue { get => Cell.AttributedStringValue; set => Cell.AttributedStringValue = value; }
		public virtual double DoubleValue { get => Cell.DoubleValue; set => Cell.DoubleValue = value; }
		public virtual int IntValue { get => (int)DoubleValue; set => DoubleValue = value; }
		public virtual float FloatValue { get => (float)DoubleValue; set => DoubleValue = value; }
		public virtual bool Enabled { get => Cell.Enabled; set => Cell.Enabled = value; }
		public virtual NSTextAlignment Alignment { get => Cell.Alignment; set => Cell.Alignment = value; }
		public virtual bool Continuous { get => Cell.Continuous; set => Cell.Continuous = value; }
		public virtual NSObject Target { get; set; }
		public virtual Selector Action { get; set; }

		public event EventHandler Activated;

		// a click on an enabled control: Activated, then the action to the target (or up the responder chain)
		public virtual void PerformClick (NSObject sender)
		{
			if (!Enabled)
				return;
			Clicked ();
			Activated?.Invoke (this, EventArgs.Empty);
			if (Action != null)
				SendAction (Action, Target);
		}

		internal virtual void Clicked () { }

		// a control tracks the mouse itself and does not pass presses on to the views under it
		public override void MouseDown (NSEvent theEvent) { }
		public override void MouseDragged (NSEvent theEvent) { }
		public override void MouseUp (NSEvent theEvent) { }

		public virtual bool SendAction (Selector theAction, NSObject theTarget)
		{
			if (theTarget != null)
				return theTarget.PerformSelectorStandIn (theAction.Name, this);
			// With no target, this stub walks the responder chain from the control itself, unlike
			// AppKit, which starts at the key window's first responder and goes on to the window,
			// its delegate and the application.
			for (NSResponder r = this; r != null; r = r.NextResponder)
				if (r.PerformSelectorStandIn (theAction.Name, this))
					return true;
			return false;
		}

		public override void DrawRect (CGRect dirtyRect) => Cell.DrawWithFrame (Bounds, this);
	}

	public partial class NSButton
	{
		public NSButton () { }
		public NSButton (IntPtr handle) : base (handle) { }
		public NSButton (NSCoder coder) : base (coder) { }
		public NSButton (CGRect frameRect) : base (frameRect) { }

		internal override NSCell MakeCell () => new NSButtonCell ();
		NSButtonCell ButtonCell => (NSButtonCell)base.Cell;
		public new NSButtonCell Cell { get => ButtonCell; set => base.Cell = value; }

		public virtual string Title { get => ButtonCell.Title; set => ButtonCell.Title = value; }
		public virtual NSAttributedString AttributedTitle { get => ButtonCell.AttributedTitle; set => ButtonCell.AttributedTitle = value; }
		public virtual NSCellStateValue State { get => ButtonCell.State; set => ButtonCell.State = value; }
		public virtual NSImage Image { get => ButtonCell.Image; set => ButtonCell.Image = value; }
		public virtual bool Bordered { get => ButtonCell.Bordered; set => ButtonCell.Bordered = value; }
		public virtual bool Transparent { get => ButtonCell.Transparent; set => ButtonCell.Transparent = value; }
		public virtual bool ShowsBorderOnlyWhileMouseInside { get => ButtonCell.ShowsBorderOnlyWhileMouseInside; set => ButtonCell.ShowsBorderOnlyWhileMouseInside = value; }
		public virtual string KeyEquivalent { get => ButtonCell.KeyEquivalent; set => ButtonCell.KeyEquivalent = value; }
		public virtual NSEventModifierMask KeyEquivalentModifierMask { get => ButtonCell.KeyEquivalentModifierMask; set => ButtonCell.KeyEquivalentModifierMask = value; }

		public virtual void SetButtonType (NSButtonType aType) => ButtonCell.SetButtonType (aType);
		internal override void Clicked () => ButtonCell.Clicked ();

		// a press inside the button clicks it, as a tracked mouse-up inside does on a Mac
		public override void MouseDown (NSEvent theEvent) => PerformClick (this);
	}

	public partial class NSTextField
	{
		NSTextView editor;
		bool began;

		public NSTextField () { }
		public NSTextField (IntPtr handle) : base (handle) { }
		public NSTextField (NSCoder coder) : base (coder) { }
		public NSTextField (CGRect frameRect) : base (frameRect) { Editable = Selectable = Bezeled = true; }

		public virtual bool Editable { get => Cell.Editable; set => Cell.Editable = value; }
		public virtual bool Selectable { get => Cell.Selectable; set => Cell.Selectable = value; }
		public virtual bool Bezeled { get => Cell.Bezeled; set => Cell.Bezeled = value; }
		public virtual bool DrawsBackground { get; set; }
		public virtual bool AllowsEditingTextAttributes { get; set; }
		public virtual NSColor TextColor { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual NSText CurrentEditor => editor;

		public event EventHandler Changed;
		public event EventHandler EditingBegan;
		public event EventHandler EditingEnded;

		public override bool AcceptsFirstResponder () => Editable || Selectable;

		// a press on a link in a selectable field that allows editing text attributes opens it, as AppKit does;
		// no text is laid out here, so a press in the field is on the first link of its text
		public override void MouseDown (NSEvent theEvent)
		{
			if (!Selectable || !AllowsEditingTextAttributes)
				return;
			var link = Cell.AttributedStringValue.Runs.Select (r => r.Attributes.ObjectForKey (new NSString ("NSLink"))).OfType<NSUrl> ().FirstOrDefault ();
			if (link != null)
				NSWorkspace.SharedWorkspace.OpenUrl (link);
		}

		// editing goes through a field editor: text inserted there updates StringValue
		public virtual void SelectText (NSObject sender)
		{
			if (!AcceptsFirstResponder ())
				return;
			if (editor == null) {
				editor = new NSTextView { Value = StringValue, Editable = Editable, NextResponder = this };
				editor.TextChanged = text => {
					Cell.StringValue = text;
					if (!began) {
						began = true;
						EditingBegan?.Invoke (this, EventArgs.Empty);
					}
					Changed?.Invoke (this, EventArgs.Empty);
				};
			}
			editor.SelectAll (this);
		}
	}

	public partial class NSComboBox
	{
		readonly List<NSObject> items = new List<NSObject> ();
		nint selected = -1;

		public NSComboBox (CGRect frameRect) : base (frameRect) { }

		public event EventHandler SelectionChanged;

		public nint Count => items.Count;
		public nint SelectedIndex => selected;

		public void Add (NSObject item) => items.Add (item);

		public void RemoveAll ()
		{
			items.Clear ();
			selected = -1;
		}

		public void SelectItem (nint index)
		{
			selected = index >= 0 && index < items.Count ? index : -1;
			if (selected >= 0)
				StringValue = items [(int)selected].ToString ();
			SelectionChanged?.Invoke (this, EventArgs.Empty);
		}
	}

	public partial class NSImageView
	{
		public NSImageView () { }
		public NSImageView (IntPtr handle) : base (handle) { }
		public NSImageView (NSCoder coder) : base (coder) { }
		public NSImageView (CGRect frameRect) : base (frameRect) { }

		public virtual NSImage Image { get => Cell.Image; set => Cell.Image = value; }
		public virtual NSImageScale ImageScaling { get; set; }

		// an image view that is not editable, as none is here, passes a press on to its next responder
		public override void MouseDown (NSEvent theEvent) => NextResponder?.MouseDown (theEvent);
	}

	public partial class NSSlider
	{
		public NSSlider () { }
		public NSSlider (IntPtr handle) : base (handle) { }
		public NSSlider (CGRect frameRect) : base (frameRect) { }

		internal override NSCell MakeCell () => new NSSliderCell ();
		NSSliderCell SliderCell => (NSSliderCell)base.Cell;
		public new NSSliderCell Cell { get => SliderCell; set => base.Cell = value; }

		public virtual double MinValue { get => SliderCell.MinValue; set => SliderCell.MinValue = value; }
		public virtual double MaxValue { get => SliderCell.MaxValue; set => SliderCell.MaxValue = value; }
	}

	public partial class NSStepper
	{
		double minValue, maxValue = 59;

		public NSStepper (CGRect frameRect) : base (frameRect) { }

		public virtual double MinValue { get => minValue; set { minValue = value; DoubleValue = DoubleValue; } }
		public virtual double MaxValue { get => maxValue; set { maxValue = value; DoubleValue = DoubleValue; } }
		public virtual bool ValueWraps { get; set; } = true;

		public override double DoubleValue {
			get => base.DoubleValue;
			set => base.DoubleValue = Math.Max (minValue, Math.Min (maxValue, value));
		}
	}

	public partial class NSPopUpButton
	{
		NSMenu menu;
		NSMenuItem selectedItem;

		public NSPopUpButton () { }
		public NSPopUpButton (IntPtr handle) : base (handle) { }
		public NSPopUpButton (CGRect frameRect, bool flag) : base (frameRect) { PullsDown = flag; }

		internal override NSCell MakeCell () => new NSPopUpButtonCell ();
		public new NSPopUpButtonCell Cell { get => (NSPopUpButtonCell)base.Cell; set => base.Cell = value; }
		public virtual bool PullsDown { get; set; }

		public virtual NSMenu Menu {
			get => menu ?? (Menu = new NSMenu ());
			set {
				if (menu != null)
					menu.PopUp = null;
				menu = value;
				if (value != null)
					value.PopUp = this;
			}
		}

		public virtual NSMenuItem SelectedItem => selectedItem != null && Menu.IndexOf (selectedItem) >= 0 ? selectedItem : PullsDown ? null : Menu.ItemAt (0);

		public void AddItem (string title) => Menu.AddItem (new NSMenuItem (title));
		public void AddItems (string[] itemTitles)
		{
			foreach (var t in itemTitles)
				AddItem (t);
		}
		public void RemoveAllItems () => Menu.RemoveAllItems ();

		public void SelectItem (NSMenuItem item) => selectedItem = item;
		public void SelectItem (string title) => selectedItem = Menu.ItemWithTitle (title);

		// a pop-up list selects the item with that title (adding it when missing); a pull-down retitles its first item
		public void SetTitle (string aString)
		{
			if (PullsDown) {
				if (Menu.Count == 0)
					Menu.AddItem (new NSMenuItem (aString));
				else
					Menu.ItemAt (0).Title = aString;
				return;
			}
			if (Menu.ItemWithTitle (aString) == null)
				AddItem (aString);
			SelectItem (aString);
		}
	}

	public partial class NSProgressIndicator
	{
		double value;

		public NSProgressIndicator () { }

		public virtual double MinValue { get; set; }
		public virtual double MaxValue { get; set; } = 100;
		public virtual double DoubleValue { get => value; set => this.value = Math.Max (MinValue, Math.Min (MaxValue, value)); }
		public virtual bool Indeterminate { get; set; } = true;
		public virtual NSProgressIndicatorStyle Style { get; set; }

		/// <summary>
		/// StartAnimation and StopAnimation do nothing in this stub, unlike AppKit, where they
		/// start and stop the indicator's animation.
		/// </summary>
		public virtual void StartAnimation (NSObject sender) { }
		public virtual void StopAnimation (NSObject sender) { }
	}

	public partial class NSBox
	{
		NSView contentView;

		public NSBox () { }
		public NSBox (IntPtr handle) : base (handle) { }
		public NSBox (NSCoder coder) : base (coder) { }
		public NSBox (CGRect frameRect) : base (frameRect) { }

		public virtual NSBoxType BoxType { get; set; }
		public virtual NSBorderType BorderType { get; set; }
		public virtual NSTitlePosition TitlePosition { get; set; }
		public virtual NSColor BorderColor { get; set; }
		public virtual NSColor FillColor { get; set; }

		public virtual NSView ContentView {
			get => contentView;
			set {
				contentView?.RemoveFromSuperview ();
				contentView = value;
				if (value != null) {
					value.Frame = Bounds;
					AddSubview (value);
				}
			}
		}
	}
}

// Stand-in for Apple's AppKit menus and toolbars: plain objects keeping their items. Choosing a menu
// item (PerformClick) raises Activated and sends its action; an item of a pop-up button's menu with
// no action of its own selects itself there and clicks the pop-up button.
using System;
using System.Collections.Generic;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public partial class NSMenu
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem> ();

		public NSMenu () { }

		public virtual string Title { get; set; } = "";
		internal NSPopUpButton PopUp { get; set; }
		public nint Count => items.Count;

		public NSMenuItem ItemAt (nint index) => index >= 0 && index < items.Count ? items [(int)index] : null;
		public nint IndexOf (NSMenuItem item) => items.IndexOf (item);
		public NSMenuItem ItemWithTitle (string title) => items.Find (i => i.Title == title);

		public void AddItem (NSMenuItem newItem) => InsertItem (newItem, items.Count);

		public void InsertItem (NSMenuItem newItem, nint index)
		{
			newItem.Menu?.RemoveItem (newItem);
			items.Insert ((int)index, newItem);
			newItem.Menu = this;
		}

		public void RemoveItem (NSMenuItem item)
		{
			if (item != null && items.Remove (item))
				item.Menu = null;
		}

		public void RemoveAllItems ()
		{
			foreach (var i in items)
				i.Menu = null;
			items.Clear ();
		}
	}

	public partial class NSMenuItem
	{
		public NSMenuItem () { }
		public NSMenuItem (string title) { Title = title; }

		public virtual string Title { get; set; } = "";
		public virtual bool Hidden { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual NSImage Image { get; set; }
		public virtual NSObject RepresentedObject { get; set; }
		public virtual string KeyEquivalent { get; set; } = "";
		public virtual NSEventModifierMask KeyEquivalentModifierMask { get; set; } = NSEventModifierMask.CommandKeyMask;
		public virtual NSObject Target { get; set; }
		public virtual Selector Action { get; set; }
		public virtual NSMenu Menu { get; internal set; }

		public event EventHandler Activated;

		// Stand-in only: what choosing the item does on a Mac (NSMenu.PerformActionForItemAtIndex).
		public void PerformClick ()
		{
			if (!Enabled || Hidden)
				return;
			var popUp = Menu?.PopUp;
			if (popUp != null)
				popUp.SelectItem (this);
			Activated?.Invoke (this, EventArgs.Empty);
			if (Action != null)
				Target?.PerformSelectorStandIn (Action.Name, this);
			else if (popUp != null && Activated == null)
				popUp.PerformClick (popUp);
		}
	}

	public partial class NSToolbar
	{
		readonly List<NSToolbarItem> items = new List<NSToolbarItem> ();

		public virtual bool Visible { get; set; } = true;
		public virtual bool AllowsUserCustomization { get; set; }

		public virtual void RemoveItem (nint index) => items.RemoveAt ((int)index);
		// Stand-in only: how the nib loader puts an item it built into the toolbar.
		internal void AddItem (NSToolbarItem item) => items.Add (item);
	}
}

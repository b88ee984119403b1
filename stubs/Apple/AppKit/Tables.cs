// Stand-in for Apple's AppKit scroll, clip, collection, table and outline views and the array
// controller: the clip view's bounds origin is the scroll position; a collection view makes one item
// from its nib's item prototype per content object and selects the one clicked; an outline view keeps
// the flat row list its data source gives for the expanded items; an array controller keeps its
// content and selection and posts KVO for "selectionIndexes".
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSTableViewSelectionHighlightStyle : long { None = -1, Regular = 0, SourceList = 1 }

	public partial class NSScrollView
	{
		NSClipView contentView;

		public NSScrollView () { }
		public NSScrollView (IntPtr handle) : base (handle) { }
		public NSScrollView (CGRect frameRect) : base (frameRect) { }

		public virtual NSClipView ContentView {
			get => contentView ?? (ContentView = new NSClipView (Bounds));
			set {
				contentView?.RemoveFromSuperview ();
				contentView = value;
				if (value != null)
					AddSubview (value);
			}
		}

		public virtual NSView DocumentView { get => ContentView.DocumentView; set => ContentView.DocumentView = value; }

		/// <summary>
		/// Does nothing here; AppKit updates the scrollers to match the clip view's position.
		/// </summary>
		public virtual void ReflectScrolledClipView (NSClipView cView) { }

		// the clip view fills the scroll view
		public override void SetFrameSize (CGSize newSize)
		{
			base.SetFrameSize (newSize);
			if (contentView != null && contentView.TranslatesAutoresizingMaskIntoConstraints)
				contentView.Frame = new CGRect (CGPoint.Empty, newSize);
		}
	}

	public partial class NSClipView
	{
		NSView documentView;

		public NSClipView () { }
		public NSClipView (IntPtr handle) : base (handle) { }
		public NSClipView (CGRect frameRect) : base (frameRect) { }

		public virtual NSView DocumentView {
			get => documentView;
			set {
				documentView?.RemoveFromSuperview ();
				documentView = value;
				if (value != null)
					AddSubview (value);
				ScrollToPoint (Bounds.Location);
			}
		}

		public virtual void ScrollToPoint (CGPoint newOrigin)
		{
			SetBoundsOrigin (ConstrainBoundsRect (new CGRect (newOrigin, Bounds.Size)).Location);
		}

		// keeps the visible rect inside the document view
		public virtual CGRect ConstrainBoundsRect (CGRect proposedBounds)
		{
			if (documentView == null)
				return proposedBounds;
			var d = documentView.Frame;
			var r = proposedBounds;
			r.X = (nfloat)Math.Max ((double)d.X, Math.Min ((double)r.X, (double)(d.GetMaxX () - r.Width)));
			r.Y = (nfloat)Math.Max ((double)d.Y, Math.Min ((double)r.Y, (double)(d.GetMaxY () - r.Height)));
			return r;
		}

		public override void SetFrameSize (CGSize newSize)
		{
			bool changed = newSize != Frame.Size;
			base.SetFrameSize (newSize);
			if (changed)
				ScrollToPoint (Bounds.Location);
		}

		internal void DocumentFrameChanged () => ScrollToPoint (Bounds.Location);
	}

	public partial class NSCollectionViewItem : NSViewController
	{
		[Export ("representedObject")]
		public virtual NSObject RepresentedObject { get; set; }
	}

	public partial class NSCollectionView
	{
		NSObject[] content = new NSObject[0];
		NSIndexSet selection = new NSIndexSet ();
		NSArrayController boundController;
		readonly List<NSCollectionViewItem> items = new List<NSCollectionViewItem> ();

		// Stand-in only: the array controller the nib binds content (arrangedObjects) and selectionIndexes to;
		// the items follow its content.
		internal NSArrayController BoundController {
			get => boundController;
			set {
				if (value != boundController)
					value.AddObserver ("content", NSKeyValueObservingOptions.New, change => Tile ());
				boundController = value;
			}
		}

		// Stand-in only: makes an item for a represented object from the nib's item prototype.
		internal Func<NSObject, NSCollectionViewItem> MakeItem { get; set; }

		public override bool IsFlipped => true;
		public virtual NSColor[] BackgroundColors { get; set; }

		[Export ("content")]
		public virtual NSObject[] Content {
			get => BoundController?.ArrangedObjects () ?? content;
			set => content = value ?? new NSObject[0];
		}

		[Export ("selectionIndexes")]
		public virtual NSIndexSet SelectionIndexes {
			get => BoundController?.SelectionIndexes ?? selection;
			set {
				WillChangeValue ("selectionIndexes");
				selection = value ?? new NSIndexSet ();
				DidChangeValue ("selectionIndexes");
				BoundController?.SetSelectionIndexes (selection);
			}
		}

		// one item view per content object, in rows from the top left, each the size of the prototype's view
		void Tile ()
		{
			foreach (var item in items)
				item.View.RemoveFromSuperview ();
			items.Clear ();
			if (MakeItem == null)
				return;
			foreach (var o in Content) {
				var item = MakeItem (o);
				var size = item.View.Frame.Size;
				int columns = Math.Max (1, (int)(Frame.Width / size.Width));
				item.View.Frame = new CGRect (items.Count % columns * size.Width, items.Count / columns * size.Height, size.Width, size.Height);
				items.Add (item);
				AddSubview (item.View);
			}
		}

		// a click on an item selects it, a click beside the items clears the selection
		public override void MouseDown (NSEvent theEvent)
		{
			var p = ConvertPointFromView (theEvent.LocationInWindow, null);
			var index = items.FindIndex (item => item.View.Frame.Contains (p));
			// Clicks select here whatever the collection view's settings are; AppKit selects only
			// when the view is selectable, which is off by default.
			SelectionIndexes = index < 0 ? new NSIndexSet () : NSIndexSet.FromIndex (index);
		}
	}

	public partial class NSTableColumn
	{
		/// <summary>
		/// The identifier is dropped in this stub; AppKit keeps it as the column's Identifier.
		/// </summary>
		public NSTableColumn (string identifier) { }
	}

	public partial class NSTableView
	{
		readonly List<NSTableColumn> columns = new List<NSTableColumn> ();

		public override bool IsFlipped => true;
		public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual bool AllowsMultipleSelection { get; set; }
		public virtual nfloat RowHeight { get; set; } = 17;
		public virtual nint ClickedRow { get; internal set; } = -1;

		public virtual void AddColumn (NSTableColumn tableColumn) => columns.Add (tableColumn);
	}

	public partial class NSOutlineView
	{
		readonly List<NSObject> rows = new List<NSObject> ();
		readonly HashSet<NSObject> expanded = new HashSet<NSObject> (ReferenceEqualityComparer.Instance);
		NSOutlineViewDataSource dataSource;

		public virtual NSOutlineViewDelegate Delegate { get; set; }
		public virtual nfloat IndentationPerLevel { get; set; } = 16;

		public virtual NSOutlineViewDataSource DataSource {
			get => dataSource;
			set { dataSource = value; ReloadData (); }
		}

		public virtual nint RowCount => rows.Count;
		public virtual NSObject ItemAtRow (nint row) => row >= 0 && row < rows.Count ? rows [(int)row] : null;
		public virtual bool IsItemExpanded (NSObject item) => item != null && expanded.Contains (item);
		public virtual bool IsExpandable (NSObject item) => dataSource?.ItemExpandable (this, item) ?? false;
		/// <summary>
		/// Every row gives the same rect at the view's origin here; AppKit gives the disclosure
		/// triangle's rect within that row, indented for the item's level.
		/// </summary>
		public virtual CGRect FrameOfOutlineCellAtRow (nint row) => new CGRect (0, 0, IndentationPerLevel, RowHeight);

		public virtual void ExpandItem (NSObject item)
		{
			if (item != null && IsExpandable (item) && expanded.Add (item))
				Rebuild ();
		}

		public virtual void CollapseItem (NSObject item)
		{
			if (item != null && expanded.Remove (item))
				Rebuild ();
		}

		public virtual void ReloadData () => Rebuild ();

		void Rebuild ()
		{
			rows.Clear ();
			AddChildren (null);
		}

		void AddChildren (NSObject parent)
		{
			if (dataSource == null)
				return;
			var n = dataSource.GetChildrenCount (this, parent);
			for (nint i = 0; i < n; i++) {
				var child = dataSource.GetChild (this, i, parent);
				rows.Add (child);
				if (child != null && expanded.Contains (child))
					AddChildren (child);
			}
		}

	}

	public partial class NSOutlineViewDelegate
	{
		public virtual NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
		public virtual bool SelectionShouldChange (NSOutlineView outlineView) => true;
		public virtual nfloat GetRowHeight (NSOutlineView outlineView, NSObject item) => outlineView.RowHeight;
		public virtual bool ShouldShowOutlineCell (NSOutlineView outlineView, NSObject item) => true;
	}

	public partial class NSOutlineViewDataSource
	{
		public virtual nint GetChildrenCount (NSOutlineView outlineView, NSObject item) => 0;
		public virtual NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item) => null;
		public virtual bool ItemExpandable (NSOutlineView outlineView, NSObject item) => false;
	}

	public partial class NSController
	{
	}

	public partial class NSObjectController
	{
		NSObject content;

		[Export ("content")]
		public virtual NSObject Content {
			get => content;
			set {
				WillChangeValue ("content");
				content = value;
				ContentChanged ();
				DidChangeValue ("content");
			}
		}

		internal virtual void ContentChanged () { }
	}

	public partial class NSArrayController
	{
		public static readonly nuint NotFound = (nuint)nint.MaxValue;
		List<NSObject> selected = new List<NSObject> ();

		IEnumerable<NSObject> Items => Content as NSArray ?? (IEnumerable<NSObject>)Array.Empty<NSObject> ();

		/// <summary>
		/// The arranged objects are the content in its own order here; AppKit applies the
		/// controller's sort descriptors and filter predicate.
		/// </summary>
		public NSObject[] ArrangedObjects () => Items.ToArray ();
		public NSObject[] SelectedObjects => selected.ToArray ();

		[Export ("selectionIndexes")]
		public virtual NSIndexSet SelectionIndexes {
			get {
				var all = ArrangedObjects ();
				return NSIndexSet.FromArray (selected.Select (o => (nuint)Array.IndexOf (all, o)).ToArray ());
			}
			set => SetSelectionIndexes (value);
		}

		public virtual nuint SelectionIndex {
			get => selected.Count == 0 ? NotFound : (nuint)Array.IndexOf (ArrangedObjects (), selected [0]);
			set => SetSelectionIndex (value);
		}

		public bool SetSelectionIndex (nuint index) => SetSelectionIndexes (index == NotFound ? new NSIndexSet () : NSIndexSet.FromIndex ((nint)index));

		public bool SetSelectionIndexes (NSIndexSet indexes)
		{
			var all = ArrangedObjects ();
			Select ((indexes?.ToArray () ?? new nuint[0]).Where (i => i < (nuint)all.Length).Select (i => all [(int)i]));
			// Always true in this stub; AppKit returns whether the selection changed.
			return true;
		}

		// every selection change goes through here and posts KVO for selectionIndexes
		void Select (IEnumerable<NSObject> objects)
		{
			var now = objects.Distinct ().ToList ();
			if (now.SequenceEqual (selected))
				return;
			WillChangeValue ("selectionIndexes");
			selected = now;
			DidChangeValue ("selectionIndexes");
		}

		// new content keeps the selected objects it still holds; an empty selection stays empty
		internal override void ContentChanged () => Select (selected.Where (o => Items.Contains (o)).ToList ());

		// takes the objects out of the selection (not out of the content)
		public virtual void RemoveSelectedObjects (NSObject[] objects) => Select (selected.Where (o => !objects.Contains (o)));
	}
}

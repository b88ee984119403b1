/*
 * Builds and drives a right-panel outline view of three expandable tool headers, each with one
 * child row that holds that tool's settings panel. The data source returns header templates at the
 * root and each header's title NSString as its child. The delegate turns headers into header cells
 * and children into the shared crop, select-and-erase or clone sub-views, and it sets the drawing
 * view's selected tool whenever a child view is built. No row is ever selected: clicks are handled
 * in SelectionShouldChange as accordion-style toggling, with each header's isOpen kept in step. A
 * select-and-erase notification forces a reload.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	public class PEROutlineViewController : NSViewController
	{
		customOutlineView PERRightPanelOutlineView;
		/// <summary>
		/// Row heights for header and child rows. GetView uses them to size views and GetRowHeight
		/// returns them, except that the select-and-erase child height is read live from its
		/// controller.
		/// </summary>
		const float headerHeight = 75.0f;
		const float cropSubviewHeight = 135.0f;
		const float selectEraseSubviewHeight = 160.0f;
		const float clonningSubviewHeight = 260.0f;

		/// <summary>
		/// This constructor does not call configureOutlineView, so PERRightPanelOutlineView stays
		/// null until configureOutlineView is called. Every other method here needs that call
		/// first.
		/// </summary>
		public PEROutlineViewController (IntPtr handle) : base (handle)
		{
		
		}

		public PEROutlineViewController(CGRect frame) {
			configureOutlineView (frame);
		}

		/// <summary>
		/// Each call adds a separate observer on the default center, and every registered observer
		/// reloads the outline view once per notification.
		/// </summary>
		void registerObserver() {
			NSNotificationCenter.DefaultCenter.AddObserver (new NSString (PERSelectEraseSubViewController.kUpdateSelectEraseSubviewNotification), UpdateOutlineView);
		}

		void UpdateOutlineView (NSNotification notification)
		{
			PERRightPanelOutlineView.ReloadData ();
		}//UpdateOutlineView.

		/// <summary>
		/// Order matters here: the delegate and data source must be set before ResetSelection,
		/// because it walks the rows they produce. There is a single column, so each row is one
		/// full-width view.
		/// </summary>
		public void configureOutlineView(CGRect frame) {
			PERRightPanelOutlineView = new customOutlineView ();
			PERRightPanelOutlineView.Frame = frame;
			PERRightPanelOutlineView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			PERRightPanelOutlineView.BackgroundColor = NSColor.FromCGColor (PERConstants.sharedObject().DARK_BACKGROUND_COLOR);
			PERRightPanelOutlineView.FocusRingType = NSFocusRingType.None;
			registerObserver ();
			NSTableColumn tableColumn = new NSTableColumn ("Values");
			PERRightPanelOutlineView.AddColumn (tableColumn);
			PERRightPanelOutlineView.Delegate = new OutlineViewDelegate ();
			PERRightPanelOutlineView.DataSource = new OutlineViewDataSource ();
			ResetSelection ();

		}//configureOutlineView.

		/// <summary>
		/// Collapses every header, then opens only the select-and-erase one. RowCount is re-read on
		/// each pass, so collapsing a header removes its child row before the next index is read.
		/// Trace with select-and-erase open: rows are [SE, SE child, CROP, CLONE] with count 4. At
		/// i = 0 SE collapses, the count drops to 3, and i = 1 and i = 2 then reach CROP and CLONE.
		/// The direct cast therefore relies on every row it reaches being a header.
		/// </summary>
		public void ResetSelection() {
			HeaderDataSourceTemplate header = null;
			for (nint i = 0; i < PERRightPanelOutlineView.RowCount; i++) {
				HeaderDataSourceTemplate objectTemplate = (HeaderDataSourceTemplate)PERRightPanelOutlineView.ItemAtRow (i);
				if (objectTemplate.headerTitle.Equals (LocalizationExtensions.ForKey("SELECT & ERASE"))) {
					header = objectTemplate;
				}
				objectTemplate.isOpen = false;
				PERRightPanelOutlineView.CollapseItem (objectTemplate);
			}
			if (header != null) {
				header.isOpen = true;
				PERRightPanelOutlineView.ExpandItem (header);
			}

			PERRightPanelOutlineView.ReloadData ();
			// The crop controller is reset whether or not the select-and-erase header was found.
			PERCropSubViewController.sharedObject ().Reset ();
		}//ResetSelection.

		/// <summary>
		/// Closes only the cloning header and clears the drawing view's tool; the other headers are
		/// left as they are. The `as` cast skips child rows, which are NSStrings. The reload and
		/// crop reset run even when no cloning header is visible.
		/// </summary>
		public void CollapseCloningTool() {
			HeaderDataSourceTemplate header = null;
			for (nint i = 0; i < PERRightPanelOutlineView.RowCount; i++) {
				HeaderDataSourceTemplate objectTemplate = PERRightPanelOutlineView.ItemAtRow (i) as HeaderDataSourceTemplate;
				if (objectTemplate != null && objectTemplate.headerTitle.Equals (LocalizationExtensions.ForKey("CLONING TOOL"))) {
					header = objectTemplate;
					break;
				}
			}
			if (header != null) {
				header.isOpen = false;
				PERRightPanelOutlineView.CollapseItem (header);
				PERImageDrawingView.sharedObject().SelectedTool = null;
			}
			PERRightPanelOutlineView.ReloadData ();
			PERCropSubViewController.sharedObject ().Reset ();
		}

		/// <summary>
		/// Each call returns a new clip view wrapping the same outline view, which resizes with its
		/// superview in both directions.
		/// </summary>
		public NSView getOutlineView() {
			return new NSClipView (PERRightPanelOutlineView.Frame) {
					AutoresizingMask = (NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable),
					DocumentView = PERRightPanelOutlineView
				};
		}//getOutlineView.

		class customOutlineView : NSOutlineView {

			public customOutlineView ()
			{
				AllowsMultipleSelection = false;	
			}

			/// <summary>
			/// Returning an empty rect gives the disclosure triangle no space, and zero indentation
			/// lets child rows start at the left edge, so header cells handle their own open and
			/// closed look.
			/// </summary>
			public override CGRect FrameOfOutlineCellAtRow (nint row)
			{
				IndentationPerLevel = 0.0f;

				return new CGRect (0.0f, 0.0f, 0.0f, 0.0f);
			}

		}//customOutlineView.

		class OutlineViewDelegate : NSOutlineViewDelegate  {

			/// <summary>
			/// Matching uses the exact runtime type, so subclasses of either type fall through and
			/// get a null view. Headers get a new cell on every call, while children reuse the
			/// singleton controllers' views. Building a child view also sets SelectedTool, so the
			/// active tool follows the child row most recently laid out. A child title matching no
			/// case leaves subView null.
			/// </summary>
			public override NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				NSView subView = null;
				if (item.GetType () == typeof(HeaderDataSourceTemplate)) {
					var dataSource = (HeaderDataSourceTemplate) item;
					subView = new PERRightPanelheaderCell();
					subView.Frame = new CGRect(0.0f,0.0f,PERConstants.sharedObject().RIGHT_PANEL_WIDTH,headerHeight);
					((PERRightPanelheaderCell)subView).configureHeaderView (dataSource.headerTitle, dataSource.headerBackgroundImage,dataSource.isOpen);
				} else if (item.GetType() == typeof(NSString)) {
					// Children carry the header's localized title (see GetChild), so each case
					// compares with its key's localized text.
					switch ((string)(NSString)item) {
					case var title when title == LocalizationExtensions.ForKey("CROP"):
						{

							var subViewController = PERCropSubViewController.sharedObject ();
							subViewController.SetFrame (new CGRect (0.0f, 0.0f, PERConstants.sharedObject ().RIGHT_PANEL_WIDTH, cropSubviewHeight));
							subView = subViewController.View;
							PERImageDrawingView.sharedObject ().SelectedTool = PERImageDrawingView.sharedObject ().CropTool;

						}
						break;
					case var title when title == LocalizationExtensions.ForKey("SELECT & ERASE"):
						{

							var subViewController = PERSelectEraseSubViewController.sharedObject ();
							subViewController.SetFrame (new CGRect(0.0f,0.0f,PERConstants.sharedObject().RIGHT_PANEL_WIDTH,selectEraseSubviewHeight));
							subView = subViewController.View;
							PERImageDrawingView.sharedObject().SelectedTool = PERImageDrawingView.sharedObject().SelectAndEraseTool;
						}
						break;
					case var title when title == LocalizationExtensions.ForKey("CLONING TOOL"):
						{
							var subViewController = PERCloneSubViewController.sharedObject();
							subViewController.SetFrame (new CGRect(0.0f,0.0f,PERConstants.sharedObject().RIGHT_PANEL_WIDTH,clonningSubviewHeight));
							subView = subViewController.View;
							PERImageDrawingView.sharedObject().SelectedTool = PERImageDrawingView.sharedObject().CloneTool;
						}
						break;
					}
				}

				return subView;
			}//GetView.


		

			/// <summary>
			/// Always returns false so AppKit never selects a row. ClickedRow is a visible-row
			/// index, and its meaning depends on which header is open, at most one at a time. With
			/// headers SE, CROP and CLONE: with none open the rows are 0 SE, 1 CROP, 2 CLONE; with
			/// SE open, 0 SE, 1 SE child, 2 CROP, 3 CLONE; with CROP open, 0 SE, 1 CROP, 2 CROP
			/// child, 3 CLONE; with CLONE open, 0 SE, 1 CROP, 2 CLONE, 3 CLONE child. Each case
			/// works out which header was hit from this layout and ignores clicks on child rows.
			/// </summary>
			public override bool SelectionShouldChange (NSOutlineView outlineView)
			{
				bool open = false;
				int clickedRow = (int)outlineView.ClickedRow;
				switch (clickedRow) {
				// Row 0 is always the SE header. Collapsing row 0 first makes rows 1 and 2 CROP
				// and CLONE before they are read. The clicked header's state is read before the
				// collapse, so the click toggles it.
				case 0:
					open = outlineView.IsItemExpanded (outlineView.ItemAtRow (0));
					outlineView.CollapseItem (outlineView.ItemAtRow (0));
					outlineView.CollapseItem (outlineView.ItemAtRow (1));
					outlineView.CollapseItem (outlineView.ItemAtRow (2));

					((HeaderDataSourceTemplate)outlineView.ItemAtRow (0)).isOpen = !open;
					((HeaderDataSourceTemplate)outlineView.ItemAtRow (1)).isOpen = false;
					((HeaderDataSourceTemplate)outlineView.ItemAtRow (2)).isOpen = false;

					if (!open) {
						outlineView.ExpandItem (outlineView.ItemAtRow (0));
					}
					break;

				case 1:
					// Row 1 is the CROP header only when SE is closed; otherwise it is the SE
					// child and the click is ignored.
					if (outlineView.IsItemExpanded (outlineView.ItemAtRow (0)) == false) {
						

						outlineView.CollapseItem(outlineView.ItemAtRow (0));
						open = outlineView.IsItemExpanded (outlineView.ItemAtRow (1));
						outlineView.CollapseItem(outlineView.ItemAtRow (1));
						outlineView.CollapseItem(outlineView.ItemAtRow (2));

						((HeaderDataSourceTemplate)outlineView.ItemAtRow (1)).isOpen = !open;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (0)).isOpen = false;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (2)).isOpen = false;

						if(!open){
							outlineView.ExpandItem (outlineView.ItemAtRow (1));
						}
					}
					break;

				case 2:
					// With SE open, row 2 is CROP; once row 0 collapses, CROP moves to row 1,
					// which is the row then toggled.
					if (outlineView.IsItemExpanded (outlineView.ItemAtRow (0))) {
						

						outlineView.CollapseItem(outlineView.ItemAtRow (0));
						open = outlineView.IsItemExpanded (outlineView.ItemAtRow (1));
						outlineView.CollapseItem(outlineView.ItemAtRow (1));
						outlineView.CollapseItem(outlineView.ItemAtRow (2));

						((HeaderDataSourceTemplate)outlineView.ItemAtRow (1)).isOpen = !open;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (0)).isOpen = false;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (2)).isOpen = false;

						if(!open){
							outlineView.ExpandItem (outlineView.ItemAtRow (1));
						}

					} else if (outlineView.IsItemExpanded (outlineView.ItemAtRow (1)) == false) {

						outlineView.CollapseItem(outlineView.ItemAtRow (0));
						outlineView.CollapseItem(outlineView.ItemAtRow (1));
						open = outlineView.IsItemExpanded (outlineView.ItemAtRow (2));
						outlineView.CollapseItem(outlineView.ItemAtRow (2));

						((HeaderDataSourceTemplate)outlineView.ItemAtRow (2)).isOpen = !open;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (0)).isOpen = false;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (1)).isOpen = false;

						if(!open){
							outlineView.ExpandItem (outlineView.ItemAtRow (2));
						}

					}
					break;

				case 3:
					// Row 3 is the CLONE header only if SE or CROP was open; collapsing that
					// header moves CLONE to row 2. With neither open, row 3 is the CLONE child or
					// no row at all, and the click is ignored.
					bool expanded = false;
					if(outlineView.IsItemExpanded (outlineView.ItemAtRow (0))){
						outlineView.CollapseItem(outlineView.ItemAtRow (0));
						expanded = true;
					}
					if (outlineView.IsItemExpanded (outlineView.ItemAtRow (1))) {
						outlineView.CollapseItem(outlineView.ItemAtRow (1));
						expanded = true;
					}
					if (expanded == true) {
						open = outlineView.IsItemExpanded (outlineView.ItemAtRow (2));
						outlineView.CollapseItem(outlineView.ItemAtRow (2));

						((HeaderDataSourceTemplate)outlineView.ItemAtRow (2)).isOpen = !open;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (0)).isOpen = false;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow (1)).isOpen = false;

						if(!open){
							outlineView.ExpandItem (outlineView.ItemAtRow (2));
						}

					}
					break;
				}


				// The reload redraws the header cells with their new isOpen values. It also runs
				// when ClickedRow is -1 or matches no case.
				outlineView.ReloadData ();
				return false;
			}//SelectionShouldChange.

			/// <summary>
			/// Gets the row height.
			/// </summary>
			/// <returns>The row height.</returns>
			/// <param name="outlineView">Outline view.</param>
			/// <param name="item">Item.</param>
			public override nfloat GetRowHeight (NSOutlineView outlineView, NSObject item)
			{
				nfloat height = headerHeight;
				// The select-and-erase child height is read on each call, so the reload from the
				// notification observer picks up a changed panel height.
				if (item.GetType () == typeof(NSString)) {
					switch ((string)(NSString)item) {
					case var title when title == LocalizationExtensions.ForKey("CROP"):
						height = cropSubviewHeight;
						break;
					case var title when title == LocalizationExtensions.ForKey("SELECT & ERASE"):
						height = PERSelectEraseSubViewController.CurrentViewHeight;
						break;
					case var title when title == LocalizationExtensions.ForKey("CLONING TOOL"):
						height = clonningSubviewHeight;
						break;
					}
				} else {
					height = headerHeight;
				}
				return height;
			}

			/// <summary>
			/// The disclosure cell is reported but gets an empty frame from
			/// customOutlineView.FrameOfOutlineCellAtRow.
			/// </summary>
			public override bool ShouldShowOutlineCell (NSOutlineView outlineView, NSObject item)
			{
				return true;
			}
		}//OutlineViewDelegate.

		class OutlineViewDataSource : NSOutlineViewDataSource {

			/// <summary>
			/// Built once in the constructor and kept for the data source's lifetime, so the header
			/// objects and their isOpen flags persist across reloads.
			/// </summary>
			NSMutableArray headerDataSourceArray;

			public OutlineViewDataSource ()
			{
				FillHeaderDataSourceArray ();
			}//init OutlineViewDataSource.

			public override nint GetChildrenCount (NSOutlineView outlineView, NSObject item)
			{
				if (item == null) {
					// The fixed root count of 3 must match the three entries added in
					// FillHeaderDataSourceArray and the row indices hard-coded in
					// SelectionShouldChange.
					return 3;
				}else if(item.GetType() == typeof(HeaderDataSourceTemplate)){
					return 1;
				}
				return 0;
			}

			/// <summary>
			/// Gets the child.
			/// </summary>
			/// <returns>The child.</returns>
			/// <param name="outlineView">Outline view.</param>
			/// <param name="childIndex">Child index.</param>
			/// <param name="item">Item.</param>
			public override NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item)
			{
				if (item == null) {
					// Root children come from the array by index, so array order is display order.
					return headerDataSourceArray.GetItem<NSObject>((nuint)childIndex);
				} else {
					// The child is the header's title as an NSString, kept by the header because
					// the outline view does not retain its items. Row type and tool are both
					// chosen from this string.
					return ((HeaderDataSourceTemplate)item).headerChild;
				}
			}//GetChild.

			/// <summary>
			/// Tells whether the item can be expanded.
			/// </summary>
			/// <returns><c>true</c> for a header item, <c>false</c> otherwise.</returns>
			/// <param name="outlineView">Outline view.</param>
			/// <param name="item">Item.</param>
			public override bool ItemExpandable (NSOutlineView outlineView, NSObject item)
			{
				// The exact type test means only headers expand; the NSString children are leaves.
				if (item.GetType () == typeof(HeaderDataSourceTemplate)) {
					return true;
				}
				return false;
			}//ItemExpandable.

			void FillHeaderDataSourceArray ()
			{
				// All three headers start closed; configureOutlineView's ResetSelection then opens
				// select-and-erase.
				bool isHeaderOpen = false;
				if (headerDataSourceArray == null) {
					headerDataSourceArray = new NSMutableArray ();

				}

				// The order SE, CROP, CLONE fixes the header positions that SelectionShouldChange
				// relies on.
				headerDataSourceArray.Add (new HeaderDataSourceTemplate (LocalizationExtensions.ForKey("SELECT & ERASE"), ImageResource.SharedInstance().SELECT_ERASE_BG, isHeaderOpen));
				headerDataSourceArray.Add (new HeaderDataSourceTemplate(LocalizationExtensions.ForKey("CROP"), ImageResource.SharedInstance().CROP_BG, isHeaderOpen));
				headerDataSourceArray.Add (new HeaderDataSourceTemplate(LocalizationExtensions.ForKey("CLONING TOOL"), ImageResource.SharedInstance().CLONE_BG, isHeaderOpen));
			}//FillHeaderDataSourceArray.
		}//OutlineViewDataSource.
	}

}

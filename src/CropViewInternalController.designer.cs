using Foundation;

namespace PhotoEraser.Mac
{
	[Register ("CropViewInternalController")]
	partial class CropViewInternalController
	{
		[Outlet]
		AppKit.NSLayoutConstraint bottomOffsetConstraint { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint constraintRightMidCursorWidth { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint constraintTopMidCursorWidth { get; set; }

		[Outlet]
		CursorView cornerB { get; set; }

		[Outlet]
		CursorView cornerBl { get; set; }

		[Outlet]
		CursorView cornerBr { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint cornerDragAreaSize { get; set; }

		[Outlet]
		CursorView cornerL { get; set; }

		[Outlet]
		CursorView cornerR { get; set; }

		[Outlet]
		CursorView cornerT { get; set; }

		[Outlet]
		CursorView cornerTl { get; set; }

		[Outlet]
		CursorView cornerTr { get; set; }

		[Outlet]
		CursorView cropMoveRegion { get; set; }

		[Outlet]
		AppKit.NSTextField cropSizeLabel { get; set; }

		[Outlet]
		AppKit.NSView innerGridContainer { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint labelBottomConstraint { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint labelLeadingConstraint { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint leftOffsetConstraint { get; set; }

		[Outlet]
		CropViewOverlayView overlay { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint rightOffsetConstraint { get; set; }

		[Outlet]
		CursorView rotateBl { get; set; }

		[Outlet]
		CursorView rotateBr { get; set; }

		[Outlet]
		CursorView rotateTl { get; set; }

		[Outlet]
		CursorView rotateTr { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint topOffsetConstraint { get; set; }

		[Outlet]
		CursorView viewCursorHand { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (bottomOffsetConstraint != null) {
				bottomOffsetConstraint.Dispose ();
				bottomOffsetConstraint = null;
			}

			if (cornerB != null) {
				cornerB.Dispose ();
				cornerB = null;
			}

			if (cornerBl != null) {
				cornerBl.Dispose ();
				cornerBl = null;
			}

			if (cornerBr != null) {
				cornerBr.Dispose ();
				cornerBr = null;
			}

			if (cornerDragAreaSize != null) {
				cornerDragAreaSize.Dispose ();
				cornerDragAreaSize = null;
			}

			if (cornerL != null) {
				cornerL.Dispose ();
				cornerL = null;
			}

			if (cornerR != null) {
				cornerR.Dispose ();
				cornerR = null;
			}

			if (cornerT != null) {
				cornerT.Dispose ();
				cornerT = null;
			}

			if (cornerTl != null) {
				cornerTl.Dispose ();
				cornerTl = null;
			}

			if (cornerTr != null) {
				cornerTr.Dispose ();
				cornerTr = null;
			}

			if (cropMoveRegion != null) {
				cropMoveRegion.Dispose ();
				cropMoveRegion = null;
			}

			if (cropSizeLabel != null) {
				cropSizeLabel.Dispose ();
				cropSizeLabel = null;
			}

			if (innerGridContainer != null) {
				innerGridContainer.Dispose ();
				innerGridContainer = null;
			}

			if (labelBottomConstraint != null) {
				labelBottomConstraint.Dispose ();
				labelBottomConstraint = null;
			}

			if (labelLeadingConstraint != null) {
				labelLeadingConstraint.Dispose ();
				labelLeadingConstraint = null;
			}

			if (leftOffsetConstraint != null) {
				leftOffsetConstraint.Dispose ();
				leftOffsetConstraint = null;
			}

			if (overlay != null) {
				overlay.Dispose ();
				overlay = null;
			}

			if (rightOffsetConstraint != null) {
				rightOffsetConstraint.Dispose ();
				rightOffsetConstraint = null;
			}

			if (rotateBl != null) {
				rotateBl.Dispose ();
				rotateBl = null;
			}

			if (rotateBr != null) {
				rotateBr.Dispose ();
				rotateBr = null;
			}

			if (rotateTl != null) {
				rotateTl.Dispose ();
				rotateTl = null;
			}

			if (rotateTr != null) {
				rotateTr.Dispose ();
				rotateTr = null;
			}

			if (topOffsetConstraint != null) {
				topOffsetConstraint.Dispose ();
				topOffsetConstraint = null;
			}

			if (constraintTopMidCursorWidth != null) {
				constraintTopMidCursorWidth.Dispose ();
				constraintTopMidCursorWidth = null;
			}

			if (constraintRightMidCursorWidth != null) {
				constraintRightMidCursorWidth.Dispose ();
				constraintRightMidCursorWidth = null;
			}

			if (viewCursorHand != null) {
				viewCursorHand.Dispose ();
				viewCursorHand = null;
			}
		}
	}
}

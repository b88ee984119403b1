/*
 * An NSView loaded from a XIB that carries two outlets, the array controller holding the listed
 * file models and the collection view showing them. Its selection index is only a pass-through to
 * that controller.
 */
using System;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace PhotoEraser.Mac {
	[Register("FileBrowserView")]
	public partial class FileBrowserView : NSView {
		private string _folderPath;

		public nint SelectionIndex {
			get {
				// Converts between the signed nint used here and the controller's unsigned index;
				// the selection itself lives only in the controller.
				return (nint)fileArrayController.SelectionIndex;
			}

			set {
				fileArrayController.SelectionIndex = (nuint)value;
			}
		}

		public string folderPath {
			get {
				return _folderPath;
			}

			set {
				_folderPath = value;
			}
		}

		#region Private Methods
		// Called when created from unmanaged code
		public FileBrowserView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FileBrowserView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		/// <summary>
		/// Disposes each outlet and clears the reference so it is not used after release.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (this.fileArrayController != null) {
				this.fileArrayController.Dispose ();
				this.fileArrayController = null;
			}
			if (this.fileCollectionView != null) {
				this.fileCollectionView.Dispose ();
				this.fileCollectionView = null;
			}
		}
		#endregion

		#region Computed Properties
		[Outlet]
		public NSArrayController fileArrayController { get; set; }

		[Outlet]
		public NSCollectionView fileCollectionView { get; set; }
		#endregion
	}
}

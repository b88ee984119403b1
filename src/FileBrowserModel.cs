/*
 * Wraps one image file path as an Objective-C object whose exported properties a collection view
 * item binds to by key. It exposes the file name, an image, a 45-pixel square thumbnail, a
 * percent-escaped file URL, a detail tooltip and a selection flag. icon and SmallIcon are rebuilt
 * from the stored path on every read and fall back to the workspace icon for the file when loading
 * fails. The fileName and selected setters raise key-value change notifications so bound views
 * refresh.
 */
using System;
using System.IO;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

using PhotoEditor.Shared;

namespace PhotoEraser.Mac {

	[Register("FileBrowserModel")]
	public class FileBrowserModel : NSObject {
		/// <summary>
		/// Full path as given to the constructor or the fileName setter; null after the
		/// parameterless constructor.
		/// </summary>
		private string _fileName;

		private bool _selected;
		
		private NSAttributedString _imageToolTip;
		public static string kDeleteFromRecentFilesArrayNotification = "DeleteFromRecentFilesArrayNotification";

		#region Constructors
		public FileBrowserModel ()
		{
		}

		public FileBrowserModel (string filename)
		{
			_fileName = filename;
			selected = false;
		}
		#endregion

		#region Computed Properties
		[Export("fileName")]
		public string fileName {
			get {
				// Reads return only the last path component, so "/Users/x/a.png" gives "a.png",
				// while the setter stores the whole value it is given.
				return Path.GetFileName (_fileName);
			}

			set {
				this.WillChangeValue ("fileName");
				_fileName = value;
				this.DidChangeValue ("fileName");
			}
		}

		[Export("icon")]
		public NSImage icon {
			get {
				try{
					return new NSImage (_fileName);
				} catch (Exception) {
					return NSWorkspace.SharedWorkspace.IconForFile (_fileName);
				}
			}
		}

		[Export("SmallIcon")]
		public NSImage SmallIcon {
			get {
				try { 
					NSImage icon = new NSImage (_fileName);

					// Scales the image to fill a 45 by 45 square, keeping its aspect ratio and
					// centring it, so the longer side is cropped. A 90 x 45 image gets height 45,
					// width 45 * 90 / 45 = 90 and x = (45 - 90) / 2 = -22.5, so 22.5 points fall
					// off each side.
					int maxPixelSize = 45;
					using CGBitmapContext context = CGBitmapContextExtensions.CreateRgbaBitmapContext(maxPixelSize, maxPixelSize); // Create Bitmap Context
					nfloat width, height, x, y;
					
					if (icon.Size.Width > icon.Size.Height) {
						height = maxPixelSize;
						y = 0;
						width = maxPixelSize * icon.Size.Width / icon.Size.Height;
						x = (maxPixelSize - width) / 2;
					} else if (icon.Size.Width < icon.Size.Height) {
						width = maxPixelSize;
						x = 0;
						height = maxPixelSize * icon.Size.Height / icon.Size.Width;
						y = (maxPixelSize - height) / 2;
					} else {
						width = height = maxPixelSize;
						x = y = 0;
					}

					context.DrawImage(new CGRect(x, y, width, height), icon.CGImage);
					return new NSImage(context.ToImage(), new CGSize(maxPixelSize, maxPixelSize));
				} catch (Exception) {
					return NSWorkspace.SharedWorkspace.IconForFile (_fileName); 
				}
			}
		}

		[Export("filePath")]
		public string filePath {
			get {
				return (new NSString ("file://" + _fileName)).CreateStringByAddingPercentEscapes (NSStringEncoding.UTF8).ToString ();
			}
		}

		[Export("imageToolTip")]
		public NSAttributedString imageToolTip {
			get {
				NSMutableAttributedString str = new NSMutableAttributedString ();
				try {
					// Any exception in these lines, for example a file with no extension where
					// Remove(0, 1) has nothing to remove, drops what was built and yields an empty
					// string. Labels use the regular font, values the light one.
					NSColor color = NSColor.FromCGColor (PERConstants.sharedObject ().HOME_SCREEN_TEXT_SELECTION_COLOR);
					int fontSize = 10;
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (LocalizationExtensions.ForKey ("Folder: "), fontSize, color, NSTextAlignment.Left, "Helvetica Neue Regular"));
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (Path.GetDirectoryName (_fileName) + "\n", fontSize, color, NSTextAlignment.Left, "Helvetica Neue Light"));
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (LocalizationExtensions.ForKey ("Format: "), fontSize, color, NSTextAlignment.Left, "Helvetica Neue Regular"));
					// Strips the leading dot and upper-cases the extension, so ".png" reads "PNG
					// image".
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (Path.GetExtension (_fileName).Remove (0, 1).ToUpper () + " image\n", fontSize, color, NSTextAlignment.Left, "Helvetica Neue Light"));
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (LocalizationExtensions.ForKey ("Dimensions: "), fontSize, color, NSTextAlignment.Left, "Helvetica Neue Regular"));
					// The size comes from the image's bitmap, in pixels, not from its size in points.
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (icon.CGImage.Width.ToString () + " x " + icon.CGImage.Height.ToString () + "px \n", fontSize, color, NSTextAlignment.Left, "Helvetica Neue Light"));
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (LocalizationExtensions.ForKey ("File Size: "), fontSize, color, NSTextAlignment.Left, "Helvetica Neue Regular"));
					str.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (NSByteCountFormatter.Format ((long)NSFileManager.DefaultManager.GetAttributes (_fileName).Size.Value, NSByteCountFormatterCountStyle.File), fontSize, color, NSTextAlignment.Left, "Helvetica Neue Light"));
				} catch (Exception e) {
					Console.WriteLine ("Exception: {0}", e.Message);

					str = null;
					str = new NSMutableAttributedString ();
				}

				// The tooltip is rebuilt on every read; the field only keeps the latest result.
				_imageToolTip = str;
				return _imageToolTip;
			}
		}

		[Export("selected")]
		public bool selected {
			get {
				return _selected;
			}

			set {
				// The change notifications let bindings such as a highlighted cell update when the
				// controller flips this flag.
				this.WillChangeValue ("selected");
				_selected = value;
				this.DidChangeValue ("selected");
			}
		}
		#endregion

		[Action("buttonClicked:")]
		public void buttonClicked(NSObject sender) {
			// Posts the sender's ToString text as the notification object, so observers receive a
			// string rather than the sender.
			NSNotificationCenter.DefaultCenter.PostNotificationName (kDeleteFromRecentFilesArrayNotification, new NSString(sender.ToString()));
		}

	}
}

/*
 * Keeps an app status number in a property list under the user's Application Support folder and
 * renders images with a pattern watermark. The constructor builds the file path and creates its
 * folders. requestActivation, resetEraserM, activateEraserM and updateEraserM each replace the
 * whole file with a one-entry dictionary under key "d". requestActivation and updateEraserM then
 * launch the application two path levels above the main bundle. eraserMStatus reads the value
 * back, and didBecomeActive sets isActivated only when it equals 846. sharedObject hands out one
 * lazily created instance.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace PhotoEraser.Mac
{
	public class ActivationHelper:NSObject
	{
		/// <summary>
		/// Folder under the first user-domain Application Support URL; the plist sits one folder
		/// deeper.
		/// </summary>
		private string _syromexPath;
		private string _eraserInfoDictionaryPath;
		public bool isActivated;
		static ActivationHelper singleInstance;

		public ActivationHelper ()
		{			
			_syromexPath = NSFileManager.DefaultManager.GetUrls(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.UserDomainMask)[0].Path + "/syromex";
			_eraserInfoDictionaryPath = _syromexPath + "/Photo Eraser";
			if (!NSFileManager.DefaultManager.FileExists(_eraserInfoDictionaryPath)) {
				// Passing true creates intermediate directories, so both nested folders are made
				// in one call on first run.
				NSFileManager.DefaultManager.CreateDirectory(_eraserInfoDictionaryPath,true, (NSFileAttributes)null);
			}

			// From here on this field holds the plist file path rather than its folder.
			_eraserInfoDictionaryPath = _eraserInfoDictionaryPath + "/com.syromex.macos.PhotoEraserM.plist";
		}

		public void requestActivation(){
			var mutableDic = new NSMutableDictionary ();
			mutableDic.Add (new NSString ("d"), new NSNumber (1));
			// Atomic write goes through a temporary file, so a reader sees either the old or the
			// new dictionary, never a partial one.
			mutableDic.WriteToFile (_eraserInfoDictionaryPath,true);
			startLauncher ();
		}

		public void startAppWithIdentifier(string identifier){
			NSWorkspace workspace = NSWorkspace.SharedWorkspace;
			NSWorkspaceLaunchOptions options = 0;
			nint identifier2 = IntPtr.Zero;
			NSAppleEventDescriptor descriptor = new NSAppleEventDescriptor ();

			workspace.LaunchApp (identifier, options, descriptor, identifier2);
		}

		public void startLauncher(){
			NSWorkspace workspace = NSWorkspace.SharedWorkspace;
			var identifier2 = IntPtr.Zero;
			var descriptor = new NSAppleEventDescriptor ();

			// Two components are stripped from the bundle path: "/a/b/c.app" becomes "/a", which
			// is then launched as an application.
			var url = new NSUrl(new NSString(NSBundle.MainBundle.BundlePath).DeleteLastPathComponent().DeleteLastPathComponent(),true);
			var error = new NSError ();
			workspace.LaunchApplication (url, NSWorkspaceLaunchOptions.Default | NSWorkspaceLaunchOptions.Async, new NSDictionary (), error);
		}

		/// <summary>
		/// A missing file yields 0, so a fresh install reads the same as after resetEraserM.
		/// </summary>
		public int eraserMStatus(){
			if (!NSFileManager.DefaultManager.FileExists (_eraserInfoDictionaryPath)) {
				return 0;
			}
			var dictionary = new NSDictionary (_eraserInfoDictionaryPath);
			var number = (NSNumber)dictionary.ObjectForKey (new NSString ("d"));
			return number.Int16Value;
		}

		public void resetEraserM(){
			var mutableDic = new NSMutableDictionary ();
			mutableDic.Add (new NSString ("d"), new NSNumber (0));
			mutableDic.WriteToFile (_eraserInfoDictionaryPath,true);
		}

		public void activateEraserM(){
			var mutableDic = new NSMutableDictionary ();
			mutableDic.Add (new NSString ("d"), new NSNumber (846));
			// Only this writer sets the in-memory flag; the others leave it until didBecomeActive
			// re-reads the file.
			isActivated = true;
			mutableDic.WriteToFile (_eraserInfoDictionaryPath,true);
		}

		public void updateEraserM(){
			var mutableDic = new NSMutableDictionary ();
			mutableDic.Add (new NSString ("d"), new NSNumber (3));
			mutableDic.WriteToFile (_eraserInfoDictionaryPath,true);
			startLauncher ();
		}

		/// <summary>
		/// The first call creates the instance, and every later call returns that same object with
		/// its cached paths.
		/// </summary>
		public static ActivationHelper sharedObject()
		{
			if (singleInstance == null) {
				singleInstance = new ActivationHelper ();
			}
			return singleInstance;
		}

		/// <summary>
		/// Renders the source into a new RGBA bitmap of the same size, then erases a tiled pattern
		/// from it at 35% strength.
		/// </summary>
		public CGImage watermarkImageWithImage(CGImage backgroundCGImage){
			NSImage cgImage = new NSImage (backgroundCGImage,CGSize.Empty);

			NSData data = NSData.FromFile (NSBundle.MainBundle.ResourcePath + "/images/wm");
			NSColor color = NSColor.FromPatternImage (new NSImage (data));

			NSImage markImage = imageWithColor (color, cgImage.Size);

			// The two zero arguments let AppKit compute bytes per row and bits per pixel from the
			// 8-bit, 4-sample, alpha, non-planar layout.
			NSBitmapImageRep imageRep = new NSBitmapImageRep (IntPtr.Zero, (nint)cgImage.Size.Width, (nint)cgImage.Size.Height, 8, 4, true, false, NSColorSpace.DeviceRGB, 0, 0);

			NSGraphicsContext grCtx = NSGraphicsContext.FromBitmap (imageRep);
			grCtx.CGContext.InterpolationQuality = CGInterpolationQuality.High;
			// Making this the current context sends the following NSImage draw calls into
			// imageRep.
			NSGraphicsContext.CurrentContext = grCtx;

			CGRect rect = new CGRect (0, 0, cgImage.Size.Width, cgImage.Size.Height);

			// When the resource is not exactly 32250 bytes, the still-empty bitmap is returned and
			// the source image is never drawn.
			if(data.Length != 32250){
				return imageRep.CGImage;
			}

			cgImage.Draw (rect);
			// DestinationOut removes destination pixels where the mark is opaque, scaled here by a
			// fraction of 0.35.
			markImage.DrawInRect (rect, rect, NSCompositingOperation.DestinationOut, 0.35f);

			return imageRep.CGImage;
		}

		/// <summary>
		/// Fills a bitmap of the given size with the color; for a pattern color, DrawSwatchInRect
		/// tiles the pattern image.
		/// </summary>
		public NSImage imageWithColor(NSColor color,CGSize size) {
			NSBitmapImageRep imageRep = new NSBitmapImageRep (IntPtr.Zero, (nint)size.Width, (nint)size.Height, 8, 4, true, false, NSColorSpace.DeviceRGB, 0, 0);
			((NSImageRep)imageRep).Size = size;
				
			NSGraphicsContext grCtx = NSGraphicsContext.FromBitmap(imageRep);
			grCtx.CGContext.InterpolationQuality = CGInterpolationQuality.High;
			grCtx.SaveGraphicsState ();
			NSGraphicsContext.CurrentContext = grCtx;

			color.DrawSwatchInRect (new CGRect (0, 0, size.Width, size.Height));

			grCtx.RestoreGraphicsState ();

			NSImage image = new NSImage (size);
			image.AddRepresentation (imageRep);

			return image;
		}

		/// <summary>
		/// Re-reads the file each time, so the flag follows values written by the other methods or
		/// by another process.
		/// </summary>
		public void didBecomeActive(){
			if (this.eraserMStatus () == 846) {
				isActivated = true;
			} else {
				isActivated = false;
			}
		}
	}
}

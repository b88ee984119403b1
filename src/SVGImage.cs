/*
 * Turns vector data into an NSImage under a Style by passing both to a new PocketSVG instance on
 * each call.
 */
using AppKit;
using Foundation;
namespace PhotoEraser.Mac
{
	public class SVGImage
	{
		public static NSImage GetImage(Style style,string data){
			return new PocketSVG().GetNSImageForVector(style,data);
		}//GetImage.
	}//SVGImage.
}

/*
 * Looks up a key in the main bundle's localized strings, as a string extension.
 */
using Foundation;

namespace PhotoEraser.Mac
{
	public static class LocalizationExtensions
	{
		public static string ForKey(this string translateKey)
		{
			return NSBundle.MainBundle.LocalizedString (translateKey, null);	
		}//ForKey.
	}//class LocalizationExtensions
}

// Stand-in for Apple's MobileCoreServices: the image type identifiers the program saves with.
namespace MobileCoreServices
{
	public static partial class UTType
	{
		public const string PNG = "public.png";
		public const string JPEG = "public.jpeg";
		public const string JPEG2000 = "public.jpeg-2000";
		public const string GIF = "com.compuserve.gif";
		public const string TIFF = "public.tiff";
		public const string ICO = "com.microsoft.ico";
		public const string BMP = "com.microsoft.bmp";
	}
}

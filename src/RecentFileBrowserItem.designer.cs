using Foundation;

namespace PhotoEraser.Mac
{
	partial class RecentFileBrowserItem
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}

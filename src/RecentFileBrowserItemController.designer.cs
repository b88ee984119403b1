using Foundation;

namespace PhotoEraser.Mac
{
	partial class RecentFileBrowserItemController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}

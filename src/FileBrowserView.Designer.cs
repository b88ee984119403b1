using AppKit;
using Foundation;

namespace PhotoEraser.Mac {
	public partial class FileBrowserView {
	}
}

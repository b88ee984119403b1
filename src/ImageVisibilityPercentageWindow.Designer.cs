using Foundation;

namespace PhotoEraser.Mac {
	public partial class ImageVisibilityPercentageWindow {
		public static string kCloseImageSliderPanelNotification = "CloseImageSliderPanelNotification";
	}
}

using Foundation;

namespace PhotoEraser.Mac
{
	partial class PERStepperInternal
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}

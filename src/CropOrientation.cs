/*
 * Two crop orientations, with Portrait numbered 0 and Landscape 1.
 */
namespace PhotoEraser.Mac
{
    public enum CropOrientation
    {
        Portrait = 0,
        Landscape,
    }
}

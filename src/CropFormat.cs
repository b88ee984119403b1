/*
 * Crop choices numbered from 0: Custom, Original, then width-by-height ratios, wider ones before
 * taller ones.
 */
namespace PhotoEraser.Mac
{
    public enum CropFormat
    {
        Custom = 0,
        Original = 1,

        Format1_1,
        Format3_2,
        Format4_3,
        Format5_4,
        Format7_5,
        Format16_9,

        Format2_3,
        Format3_4,
        Format4_5,
        Format5_7,
        Format9_16,
    }
}

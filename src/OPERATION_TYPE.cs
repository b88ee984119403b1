/*
 * Four operation kinds with codes 1 to 4; no member has the value 0.
 */
namespace PhotoEraser.Mac
{
    public enum OPERATION_TYPE
    {
        LASSO_SELECT = 1,
        BRUSH_SELECT = 2,
        FIX_SELECT = 3,
        ERASE = 4,
    }
}

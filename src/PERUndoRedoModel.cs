using CoreGraphics;
using Foundation;
using static PhotoEraser.Mac.PEREditorScreenController;

namespace PhotoEraser.Mac
{
    /// <summary>
    /// One saved editor state. Constructors without a tool leave Tool at the enum's zero value.
    /// MaskImage stays null unless passed in. IsOperationPerformed is true only when the third
    /// constructor is given true.
    /// </summary>
    public class PERUndoRedoModel
    {
        /// Mask image used to undo the target subject using the select and erase tool. This is null when tool is different than Select and Erase tool.
        CGImage _maskImage;
        /// Image used to undo the target subject(original image).
        CGImage _image;
        /// To keep a track of if any erase operation is performed on 'Image'.
        bool _isOperationPerformed;

        /// <summary>
        /// Fixed at construction; the controller compares it with SelectErase.
        /// </summary>
        readonly EditorTool _tool;

        public PERUndoRedoModel(EditorTool tool, CGImage maskImage, CGImage image)
        {
            this._tool = tool;
            this._maskImage = maskImage;
            this._image = image;
            _isOperationPerformed = false;
        }

        public PERUndoRedoModel(CGImage maskImage, CGImage image)
        {
            this._maskImage = maskImage;
            this._image = image;
            _isOperationPerformed = false;
        }

        public PERUndoRedoModel(EditorTool tool, CGImage image, bool isOperationPerformed)
        {
            this._tool = tool;
            this._image = image;
            _isOperationPerformed = isOperationPerformed;
        }

        public PERUndoRedoModel(EditorTool tool, CGImage image)
        {
            this._tool = tool;
            this._image = image;
            _isOperationPerformed = false;
        }

        public PERUndoRedoModel(CGImage image)
        {
            this._image = image;
            _isOperationPerformed = false;
        }

        public EditorTool Tool
        {
            get
            {
                return _tool;
            }
        }

        public CGImage Image
        {
            get
            {
                return this._image;
            }
        }

        public CGImage MaskImage
        {
            get
            {
                return this._maskImage;
            }
        }

        public bool IsOperationPerformed
        {
            get
            {
                return this._isOperationPerformed;
            }
        }
    }
}

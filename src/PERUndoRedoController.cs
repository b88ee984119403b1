using System;
using System.Collections;
using AVFoundation;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
    /// <summary>
    /// Two stacks of PERUndoRedoModel states. Every change to them posts
    /// kUpdateUndoRedoBtnStateNotification so the buttons can follow CanUndo and CanRedo.
    /// </summary>
    public class PERUndoRedoController
    {
        /// To keep a track of undo stack.
        Stack _undoStack;
        /// To keep a track of redo stack.
        Stack _redoStack;

        /// Name of the Notification posted to change state of undo redo buttons when required.
        static public string kUpdateUndoRedoBtnStateNotification = "UpdateUndoRedoBtnStateNotification";

        private PERUndoRedoController() 
        {
            _undoStack = new Stack();
            _redoStack = new Stack();
        }

        /// Gives the shared object if created if not creates one.
        static PERUndoRedoController singleInstance = null;
        /// <summary>
        /// Created on first call, and all callers share the same two stacks.
        /// </summary>
        static public PERUndoRedoController sharedObject()
        {
            if(singleInstance == null)
            {
                singleInstance = new PERUndoRedoController();
            }
            return singleInstance;
        }


        /// Used to inset objects into either Undo or Redo stack.
        public void Add(PERUndoRedoModel obj)
        {
            // A null model is ignored. A new edit makes the redo history unreachable, so it is
            // cleared.
            if(obj != null)
            {
                _undoStack.Push(obj);
                _redoStack.Clear();
                NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateUndoRedoBtnStateNotification, null);
            }
        }

        public void Clear()
        {
            _undoStack.Clear();
            _redoStack.Clear();
            NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateUndoRedoBtnStateNotification, null);
            // Also posts the select-and-erase panel's state notification with 0.
            NSNotificationCenter.DefaultCenter.PostNotificationName(PERSelectEraseSubpanelViewController.kButtonChangeStateNotification, new NSNumber(0));
        }

        /// Performs undo action.
        public PERUndoRedoModel Undo(PERUndoRedoModel current)
        {
            if (CanUndo())
            {
                var obj = (PERUndoRedoModel)_undoStack.Pop();
                // A popped Select Erase state itself goes onto the redo stack; for any other
                // tool, the caller's current state does, under the popped state's tool. Either
                // way, the popped state is returned for the caller to apply.
                if(obj.Tool == PEREditorScreenController.EditorTool.SelectErase)
                {
                    if (obj != null)
                    {
                        _redoStack.Push(obj);
                    }
                }
                else if (current != null)
                {
                    _redoStack.Push(new PERUndoRedoModel(obj.Tool, current.MaskImage, current.Image));
                }
                NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateUndoRedoBtnStateNotification, null);
                return obj;
            }
            else
            {
                Console.WriteLine("Cannot Undo!!!");
                return null;
            }
        }

        /// Performs redo action.
        public PERUndoRedoModel Redo(PERUndoRedoModel current)
        {
            if (CanRedo())
            {
                var obj = (PERUndoRedoModel)_redoStack.Pop();
                // Mirror of Undo: moves the popped state or the caller's current state onto the
                // undo stack.
                if(obj.Tool == PEREditorScreenController.EditorTool.SelectErase)
                {
                    if(obj != null)
                    {
                        _undoStack.Push(obj);
                    }
                }
                else if (current != null)
                {
                    _undoStack.Push(new PERUndoRedoModel(obj.Tool, current.MaskImage, current.Image));
                }
                NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateUndoRedoBtnStateNotification, null);
                return obj;
            }
            else
            {
                Console.WriteLine("Cannot Redo!!!");
                return null;
            }
        }


        /// Checks if undo action can be performed or not.
        public bool CanUndo()
        {
            return _undoStack.Count > 0;
        }

        /// Checks if redo action can be performed or not.
        public bool CanRedo()
        {
            return _redoStack.Count > 0;
        }

        /// As name suggests, it checks if redo buffer has an image on which we have performed an erase operation.
        public bool checkIfNextErasedImage()
        {
            // Peeks only; the redo stack is not changed.
            if (_redoStack.Count > 0 && ((PERUndoRedoModel)_redoStack.Peek()).IsOperationPerformed)
            {
                return true;
            }
            return false;
        }
    }

}

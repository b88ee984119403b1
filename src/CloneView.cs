/*
 * Hosts a CloneInternalViewController's view as a subview pinned to all four edges, and passes
 * image, brush, feather, alignment, zoom, clear and undo-restore calls straight through to that
 * controller. The controller's ImageModified event is re-raised here with this view as the sender,
 * so callers subscribe to the view and never see the controller. Every constructor runs
 * Initialize, so the controller exists before any property is read.
 */
using System;
using CoreGraphics;
using Foundation;
using PhotoEraser.Mac;

using AppKit;
using AVFoundation;

namespace PhotoEraser.Mac
{
    [Register("CloneView")]
    public class CloneView : NSView
    {
        /// <summary>
        /// Created once per view in Initialize; every property and method below reads or writes
        /// this controller's state, and this view keeps none of its own.
        /// </summary>
        private CloneInternalViewController _internalCloneController;

        /// <summary>
        /// Starts with an empty delegate so raising the event with no subscribers does not throw.
        /// </summary>
        public event EventHandler ImageModified = delegate { };

        public CloneView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public CloneView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        [Export("initWithFrame:")]
        public CloneView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public CloneView()
        {
            Initialize();
        }

        void Initialize()
        {
            _internalCloneController = new CloneInternalViewController();

            var internalNSView = _internalCloneController.View;

            AddSubview(internalNSView);

            // Without this, constraints generated from the autoresizing mask would conflict with
            // the four explicit edge constraints added next.
            internalNSView.TranslatesAutoresizingMaskIntoConstraints = false;

            // Multiplier 1 and constant 0 on top, trailing, leading and bottom make the embedded
            // view exactly fill this view and follow it when it resizes.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(internalNSView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(internalNSView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create(internalNSView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(internalNSView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
            });

            _internalCloneController.ImageModified += (s, e) =>
            {
                // Forwards the controller's event arguments unchanged; only the sender is
                // replaced.
                ImageModified(this, e);
            };
        }

        public NSImage Image
        {
            get
            {
                return _internalCloneController.Image;
            }
            set
            {
                _internalCloneController.Image = value;
            }
        }

        public bool OriginSetting
        {
            get
            {
                return _internalCloneController.OriginSetting;
            }
            set
            {
                _internalCloneController.OriginSetting = value;
            }
        }

        public int BrushSize
        {
            get
            {
                return _internalCloneController.BrushSize;
            }
            set
            {
                _internalCloneController.BrushSize = value;
            }
        }

        /// <summary>
        /// Read-only: the controller alone decides this value.
        /// </summary>
        public nfloat CurrentBrushSize => _internalCloneController.CurrentBrushSize;

        public int Feather
        {
            get
            {
                return _internalCloneController.Feather;
            }
            set
            {
                _internalCloneController.Feather = value;
            }
        }

        public bool IsAligned
        {
            get
            {
                return _internalCloneController.IsAligned;
            }
            set
            {
                _internalCloneController.IsAligned = value;
            }
        }

        public void Clear()
        {
            _internalCloneController.Clear();
        }

        /// <summary>
        /// Write-only; callers cannot read the zoom back through this view.
        /// </summary>
        public float Zoom
        {
            set
            {
                _internalCloneController.Zoom = value;
            }
        }

        public void BackToImage(CGImage maskImage)
        {
            _internalCloneController.BackToImage(maskImage);
        }
    }


    /// <summary>
    /// A plain NSView registered under this Objective-C name; its Initialize is empty, so it adds
    /// nothing beyond NSView.
    /// </summary>
    [Register("CloneInternalView")]
    public class CloneInternalView : NSView
    {
        public CloneInternalView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public CloneInternalView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }
    }
}

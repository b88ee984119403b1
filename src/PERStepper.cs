/*
 * Embeds the view of a PERStepperInternalController, pinned to all four edges. All stepper state
 * lives in that controller: the properties here only pass through to it, and its events are
 * re-raised with this view as sender. The controller is created and its view loaded in Initialize
 * before the forwarding handlers are attached. Any event the controller raises while its view
 * loads is therefore not forwarded.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("PERStepper")]
	public class PERStepper : NSView
	{
        #region Computed Properties
        /// <summary>
        /// The controller that owns the value, bounds and format. It is kept in a field so the
        /// forwarding properties can reach it after Initialize.
        /// </summary>
        private PERStepperInternalController _internalStepperController;
        private PERStepperInternal _v;

        /// <summary>
        /// ValueChanged fires on every Value assignment, including programmatic and clamped ones.
        /// Activated fires only after an arrow click changes the value.
        /// </summary>
        public event EventHandler ValueChanged;
        public event EventHandler Activated;
        #endregion

        #region Constructors

        public PERStepper (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public PERStepper (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        [Export ("initWithFrame:")]
        public PERStepper (CGRect frameRect) : base (frameRect)
        {
            Initialize ();
        }

        public PERStepper ()
        {
            Initialize ();
        }

        void Initialize ()
        {
            //InternalController
            var viewController = new PERStepperInternalController ();
            _internalStepperController = viewController;
            _v = viewController.View;

            this.AddSubview (_v);
            // Without this, the autoresizing mask would produce constraints that conflict with the
            // edge pins added below.
            _v.TranslatesAutoresizingMaskIntoConstraints = false;
            this.AddConstraints (new[] {
                NSLayoutConstraint.Create (_v, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create (_v, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create (_v, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create (_v, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });

            // The event is re-raised with this view as sender, so subscribers never see the
            // internal controller.
            _internalStepperController.ValueChanged += (object sender, EventArgs e) => {
                ValueChanged?.Invoke(this,e);
            };
            _internalStepperController.Activated += (object sender, EventArgs e) => {
                Activated?.Invoke(this,e);
            };
        }
        #endregion

        public string FormatString
        {
            get {
                return this._internalStepperController.FormatString;        
            }
            set {
                this._internalStepperController.FormatString = value;
            }
        }

        /// <summary>
        /// The controller clamps the value into MinValue..MaxValue. With min 1 and max 5, assigning
        /// 9 stores 5 and still raises ValueChanged.
        /// </summary>
        public int Value
        {
            get {
                return this._internalStepperController.Value;
            }
            set {
                this._internalStepperController.Value = value;
            }
        }

        /// <summary>
        /// Changing a bound does not re-clamp the current value, so set the bounds before assigning
        /// Value.
        /// </summary>
        public int MinValue
        {
            get {
                return this._internalStepperController.MinValue;
            }
            set {
                this._internalStepperController.MinValue = value;
            }
        }

        public int MaxValue
        {
            get {
                return this._internalStepperController.MaxValue;
            }
            set {
                this._internalStepperController.MaxValue = value;
            }
        }
    }
}

/*
 * Loads the "PERStepperInternal" nib, styles the text field and arrow buttons, and keeps a clamped
 * integer shown through FormatString. The arrow actions step by one inside the bounds. Each
 * accepted step raises ValueChanged, through the Value setter, and then Activated.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("PERStepperInternalController")]
	public partial class PERStepperInternalController : NSViewController
	{
        /// <summary>
        /// Both events start with an empty handler, so the arrow actions can invoke Activated
        /// without a null check.
        /// </summary>
        public event EventHandler ValueChanged = delegate { };
        public event EventHandler Activated = delegate { };

		#region Constructors

		public PERStepperInternalController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public PERStepperInternalController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public PERStepperInternalController () : base ("PERStepperInternal", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		//OVERRIDE
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			this.textField.TextColor = PERConstants.sharedObject().CONTROL_TINT_COLOR;
			this.stepperArrowUp.Cell.Image = ImageResource.SharedInstance().STEPPER_ARROW_UP;
			this.stepperArrowDown.Cell.Image = ImageResource.SharedInstance().STEPPER_ARROW_DOWN;

			this.textField.Editable = false;
			// The format has to be set before Value is assigned, because the setter formats the
			// value with it.
			this.FormatString = "{0}";

			// The field is made non-editable above, so this only runs if editing is re-enabled
			// elsewhere.
			this.textField.EditingBegan += (object sender, EventArgs e) => {
                this.textField.BackgroundColor = NSColor.Clear;
            };

            // Min and Max are both 0 here, so this yields 0 and raises ValueChanged.
            this.Value = 0;
		}

		#endregion

        private int _value;
        public string FormatString { get; set; }
        public int Value {
            get {
                return _value;
            }
            set {
                // The maximum is applied before the minimum, so an inverted range ends at
                // MinValue. For example, with min 5, max 3 and value 4, the value first becomes 3
                // and then 5.
                if (value > MaxValue) {
                    value = MaxValue;
                }
                if (value < MinValue) {
                    value = MinValue;
                }
                _value = value;
                // String.Format throws on a null FormatString, so the format must be set before
                // the first assignment.
                this.textField.StringValue = String.Format(this.FormatString, value);
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public new PERStepperInternal View {
            get { return (PERStepperInternal)base.View; }
        }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        partial void stepperArrowDownClicked (NSObject sender)
        {
            // The bound is checked first, so a click at the limit leaves the value alone and
            // raises no events.
            if (Value - 1 >= MinValue) {
                Value--;
                Activated.Invoke(this, EventArgs.Empty);
            }
        }

        partial void stepperArrowUpClicked (NSObject sender)
        {
            if (Value + 1 <= MaxValue) {
                Value++;
                Activated.Invoke(this, EventArgs.Empty);
            }
        }
	}
}

/*
 * Keeps a crop box inside the image view as four edge insets, held in layout constraints, and
 * rebuilds CropRect from them after every change. Format sets width/height ratios that
 * ResetCropRect uses to lay out a centred box of that ratio. The drag handles wired in WireEvents
 * move edges through MoveCropRectBy and then re-fit the other edges to the ratio. Each CropRect
 * assignment pushes the rect to the overlay and normally refreshes the pixel-size label and handle
 * sizes. ApplyRotationAngle reads the shared model's angle and shrinks or shifts the box so it
 * stays inside the turned picture, and CropRectScaled maps the box back to image pixels.
 */
namespace PhotoEraser.Mac
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CoreGraphics;
	using Foundation;
	using AppKit;
	using PhotoEditor.Shared;
	
	public partial class CropViewInternalController : NSViewController
	{
		//In image coordinates
		CGSize _imageSize;
		/// <summary>
		/// Stored by the Angle setter; ApplyRotationAngle reads the angle from DisplayingImageModel
		/// rather than from this field.
		/// </summary>
		int _angle;
		CropFormat _format;
		bool _shouldAllowToSetValue; //Needed to handle this case: CropFormat = original, rotate image 90 times and back
		CropOrientation _orientation;
		/// <summary>
		/// X is the left inset and Y is the top inset, so Y counts down from the view's top edge;
		/// ApplyRotationAngle flips it to a bottom-up origin before testing it against the turned
		/// outline.
		/// </summary>
		CGRect _cropRect;
		/// <summary>
		/// Width divided by height of the target format: -1 marks Custom, and 1 is the default and
		/// also the result for any format the Calculate methods do not list, such as Format1_1.
		/// </summary>
		float _widthToHeightRelation = 1;
		float _heightToWidthRelation = 1;
		/// <summary>
		/// One-shot switch: when it is false, the next CropRect assignment skips the label refresh
		/// and sets it back to true.
		/// </summary>
		bool _shouldUpdateLabel = true;
		/// <summary>
		/// Empty means no earlier size is known; ScaleCropRect scales only when a previous size was
		/// recorded here, and Clear empties it again.
		/// </summary>
		CGSize _oldSize = CGSize.Empty;
		
		#region Constructors
		
		// Called when created from unmanaged code
		public CropViewInternalController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public CropViewInternalController(NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{}
		
		// Call to load from the XIB/NIB file
		public CropViewInternalController() : base ("CropViewInternal", NSBundle.MainBundle)
		{
			Initialize ();
		}
		
		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Set before wiring so the first Format assignment runs its full reset even if the
			// value equals the field's default.
			_shouldAllowToSetValue = true;

			WireEvents();
		}

		//In view coordinates
		public CGSize MinSize
		{
			get
			{
				// Worked values: Custom and Original give 1×1; Format16_9 (ratio 1.78) gives
				// 1.78×1; Format9_16 (ratio 0.5625) gives 1×1.78; Format1_1 (ratio 1) gives 1×1.
				CGSize targetMinSize = new CGSize(1f, 1f);

				if (Format == CropFormat.Custom || Format == CropFormat.Original)
					return targetMinSize;

				// A ratio of 0 or below, such as Custom's -1, falls back to the 1×1 minimum.
				if (_widthToHeightRelation > 0)
					if (_widthToHeightRelation < 1)
					{
						return new CGSize(targetMinSize.Width, targetMinSize.Width / _widthToHeightRelation);
					}
					else
					{
						return new CGSize(targetMinSize.Width * _widthToHeightRelation, targetMinSize.Width);
					}
				else
					return targetMinSize;
			}
		}

		//In view coordinates
		public CGSize Size
		{
			get
			{
				return View.Bounds.Size;
			}
		}

		//In image coordinates
		public CGSize ImageSize
		{
			get
			{
				return _imageSize;
			}
			set
			{
				_imageSize = value;

				// The ratio fields are not recomputed here; they change only when Format or
				// Orientation is set, so the reset uses the ratios already stored.
				ResetCropRect();
			}
		}

		public int Angle
		{
			get
			{
				return _angle;
			}
			set
			{
				_angle = value;

				ApplyRotationAngle();
			}
		}

		public CropFormat Format
		{
			get
			{
				return _format;
			}
			set
			{
				// With the flag false, assigning the current format again does nothing; with it
				// true (after AwakeFromNib or Clear) one assignment always runs and then clears
				// the flag.
				if (!_shouldAllowToSetValue && _format == value)
				{
					return;
				}

				_format = value;

				// Ratios must be refreshed before ResetCropRect, which reads both fields to size
				// the new box.
				_widthToHeightRelation = CalculateWidthToHeightRelation();
				_heightToWidthRelation = CalculateHeightToWidthRelation();

				_shouldAllowToSetValue = false;

				ResetCropRect();
			}
		}

		public bool ShouldAllowToSetValue
		{
			get { return _shouldAllowToSetValue; }
			set { _shouldAllowToSetValue = value; }
		}

		public CropOrientation Orientation
		{
			get
			{
				return _orientation;
			}
			set
			{
				_orientation = value;

				// Both Calculate methods switch on Format and ImageSize, so the ratios are rebuilt
				// from those before the box is reset.
				_widthToHeightRelation = CalculateWidthToHeightRelation();
				_heightToWidthRelation = CalculateHeightToWidthRelation();

				ResetCropRect();
			}
		}

		//In image coordinates
		public CGRect CropRectScaled
		{
			get
			{
				// Uses the width ratio alone for both axes. Example: image 4000 wide in an
				// 800-point view gives scale 5, so (10, 20, 100, 50) becomes (50, 100, 500, 250),
				// still measured from the top.
				var scale = ImageSize.Width / Size.Width;
				var x = (int)Math.Round(CropRect.X * scale);
				var y = (int)Math.Round(CropRect.Y * scale);
				var w = (int)Math.Round(CropRect.Width * scale);
				var h = (int)Math.Round(CropRect.Height * scale);

				return new CGRect(x, y, w, h);
			}
		}

		//In view coordinates
		public CGRect CropRect
		{
			get
			{
				return _cropRect;
			}
			set
			{
				_cropRect = value;

				// The overlay is updated before the label so both reflect the same rect on one
				// assignment.
				UpdateCropOverlay();
				if (_shouldUpdateLabel)
				{
					UpdateCropSizeLabelValue();
				}
				else
				{
					_shouldUpdateLabel = true;
				}
				UpdateCropRotateView();
			}
		}

		#region UI Constraints

		nfloat Top
		{
			get
			{
				return this.topOffsetConstraint.Constant;
			}
			set
			{
				// Insets are clamped at 0, so writing a negative value puts that edge on the
				// view's edge instead of past it.
				topOffsetConstraint.Constant = (nfloat)Math.Max(value, 0);
			}
		}

		nfloat Left
		{
			get
			{
				return this.leftOffsetConstraint.Constant;
			}
			set
			{
				leftOffsetConstraint.Constant = (nfloat)Math.Max(value, 0);
			}
		}

		nfloat Bottom
		{
			get
			{
				return this.bottomOffsetConstraint.Constant;
			}
			set
			{
				bottomOffsetConstraint.Constant = (nfloat)Math.Max(value, 0);
			}
		}

		nfloat Right
		{
			get
			{
				return this.rightOffsetConstraint.Constant;
			}
			set
			{
				rightOffsetConstraint.Constant = (nfloat)Math.Max(value, 0);
			}
		}

		nfloat Width
		{
			get
			{
				// The view width is truncated to an integer before the insets are taken off: 800.6
				// wide with Left 100 and Right 50 gives 650.
				return (int)this.Size.Width - Left - Right;
			}
		}

		nfloat Height
		{
			get
			{
				return (int)Size.Height - Top - Bottom;
			}
		}

		#endregion

		public new CropViewInternal View
		{
			get { return (CropViewInternal)base.View; }
		}

		/// <summary>
		/// Original reads the image size, so a 3000×2000 image gives 1.5; fixed formats use their
		/// stated ratio.
		/// </summary>
		float CalculateWidthToHeightRelation()
		{
			switch (Format)
			{
				case CropFormat.Custom:
					return -1;

				case CropFormat.Original:
					return (float)(ImageSize.Width / ImageSize.Height);

				case CropFormat.Format16_9:
					return 16f / 9f;

				case CropFormat.Format9_16:
					return 9f / 16f;

				case CropFormat.Format3_2:
					return 3f / 2f;

				case CropFormat.Format2_3:
					return 2f / 3f;

				case CropFormat.Format4_3:
					return 4f / 3f;

				case CropFormat.Format3_4:
					return 3f / 4f;

				case CropFormat.Format4_5:
					return 4f / 5f;

				case CropFormat.Format5_4:
					return 5f / 4f;

				case CropFormat.Format7_5:
					return 7f / 5f;

				case CropFormat.Format5_7:
					return 5f / 7f;
			}
			return 1;
		}

		/// <summary>
		/// Each case returns the reciprocal of the matching case in CalculateWidthToHeightRelation,
		/// and Custom again gives -1.
		/// </summary>
		float CalculateHeightToWidthRelation()
		{
			switch (Format)
			{
				case CropFormat.Custom:
					return -1;

				case CropFormat.Original:
					return (float)(ImageSize.Height / ImageSize.Width);

				case CropFormat.Format16_9:
					return 9f / 16f;

				case CropFormat.Format9_16:
					return 16f / 9f;

				case CropFormat.Format3_2:
					return 2f / 3f;

				case CropFormat.Format2_3:
					return 3f / 2f;

				case CropFormat.Format4_3:
					return 3f / 4f;

				case CropFormat.Format3_4:
					return 4f / 3f;

				case CropFormat.Format4_5:
					return 5f / 4f;

				case CropFormat.Format5_4:
					return 4f / 5f;

				case CropFormat.Format5_7:
					return 7f / 5f;

				case CropFormat.Format7_5:
					return 5f / 7f;
			}
			return 1;
		}

		/// <summary>
		/// Custom keeps the current insets, and Original is not in the switch, so its insets stay 0
		/// and the box covers the whole view.
		/// </summary>
		void ResetCropRect()
		{
			var viewWidth = View.Frame.Width;
			var viewHeight = View.Frame.Height;

			nfloat newTop = 0;
			nfloat newLeft = 0;
			nfloat newRight = 0;
			nfloat newBottom = 0;

			switch (Format)
			{
				case CropFormat.Custom:
					newLeft = this.Left;
					newRight = this.Right;
					newTop = this.Top;
					newBottom = this.Bottom;
					break;

				case CropFormat.Format1_1:
					// The square uses the shorter side and starts in the top-left corner; the
					// centring step below moves it to the middle.
					int size = (int)Math.Min(viewWidth, viewHeight);
					newBottom = (int)(viewHeight - size);
					newRight = (int)(viewWidth - size);
					break;
					
				case CropFormat.Format3_2:
				case CropFormat.Format4_3:
				case CropFormat.Format5_4:
				case CropFormat.Format7_5:
				case CropFormat.Format16_9:
					// Wide formats fit the width first. For a 800×600 view at 16:9, Bottom is 600
					// − 800×0.5625 = 150 and Right stays 0.
					newBottom = (int)(viewHeight - viewWidth * _heightToWidthRelation);
					// When the width-first box is taller than the view, the height is fitted
					// instead: a 1000×500 view at 16:9 gives Bottom -62, so Bottom becomes 0 and
					// Right becomes 1000 − 500×1.78 = 111.
					if (newBottom < 0)
					{
						newBottom = 0;
						newRight = (int)(viewWidth - viewHeight * _widthToHeightRelation);
					}
					break;
					
				case CropFormat.Format2_3:
				case CropFormat.Format3_4:
				case CropFormat.Format4_5:
				case CropFormat.Format5_7:
				case CropFormat.Format9_16:
					// Tall formats fit the height first: a 800×600 view at 2:3 gives Right = 800 −
					// 600×0.667 = 400.
					newRight = (int)(viewWidth - viewHeight * _widthToHeightRelation);
					if (newRight < 0)
					{
						newRight = 0;
						newBottom = (int)(viewHeight - viewWidth * _heightToWidthRelation);
					}
					break;
			}

			Top = newTop;
			Left = newLeft;
			Right = newRight;
			Bottom = newBottom;

			if (Format != CropFormat.Custom && Format != CropFormat.Original)
			{
				// Top is still 0 here, so it becomes half the vertical slack; the 16:9 example
				// gets Top 75, and subtracting it from Bottom leaves Bottom 75 and Height 450
				// unchanged.
				Top = ((int)(Size.Height - Height) / 2);
				Left = ((int)(Size.Width - Width) / 2);
				Right -= Left;
				Bottom -= Top;
			}

			CropRect = new CGRect(Left, Top, Width, Height);

			// A box placed while the picture is turned is fitted onto it as a turn fits it.
			ApplyRotationAngle();
		}

		void UpdateCropSizeLabelValue()
		{
			// Image pixels per view point, taken from the heights.
			var scale = ImageSize.Height / View.Bounds.Height;
			// Subtracting 0.1 shifts the rounding point, so 500.55 becomes 500.45 and shows as
			// 500.
			var cropWidth = (int)Math.Round(scale * CropRect.Width - 0.1);
			var cropHeight = (int)Math.Round(scale * CropRect.Height - 0.1);

			cropSizeLabel.StringValue = string.Format("{0} x {1} px", cropWidth, cropHeight);

			// When the box is within 18 points of the label's size in either direction, the label
			// is placed by the free room around the box; otherwise the final branch places it.
			if (Width < cropSizeLabel.Bounds.Width + 18 || Height < cropSizeLabel.Bounds.Height + 18)
			{
				if (Top < cropSizeLabel.Bounds.Height + 10)							//label can't fit on top
				{
					labelBottomConstraint.Constant = -(cropSizeLabel.Bounds.Height + 10);

					if (Right - cropSizeLabel.Bounds.Width <= 0)	//rounding to the right boundary of View
					{
						labelLeadingConstraint.Constant = -cropSizeLabel.Bounds.Width - 5;
					}
					else
					{
						labelLeadingConstraint.Constant = Width;
					}
				}
				else if (Right - cropSizeLabel.Bounds.Width <= 0)						//label should be in the upper right corner
				{
					if (Left - cropSizeLabel.Bounds.Width >= 0)						//rounding to the left boundary of View, but can fit at the left
					{
						labelLeadingConstraint.Constant = -cropSizeLabel.Bounds.Width - 5;
					}
					else															//label doesn't fit on the left or right
					{
						labelLeadingConstraint.Constant = 6;
					}

					if (Bottom < cropSizeLabel.Bounds.Height + 10)					//link to the top at inner grid in this case
					{
						if (CropRect.Height < cropSizeLabel.Bounds.Height + 10)		//hide label since it doesn't fit
						{
							labelBottomConstraint.Constant = 0;
						}
						else
						{
							labelBottomConstraint.Constant = -(cropSizeLabel.Bounds.Height + 10);
						}
					}
					else
					{
						labelBottomConstraint.Constant = -(cropSizeLabel.Bounds.Height + 10);
					}
				}
				else
				{
					labelBottomConstraint.Constant = 0;
					labelLeadingConstraint.Constant = 6;
				}
			}
			else
			{																		//label in the upper left corner
				labelBottomConstraint.Constant = -(cropSizeLabel.Bounds.Height + 10);
				labelLeadingConstraint.Constant = 6;
			}

			// Height is tested first, so it wins when both sides are under 130. Example: Height 99
			// and Width 200 give corner areas of 30, a top middle handle of 200 − 60 + 10 = 150
			// and a right one of 99 − 60 + 10 = 49.
			if (Height < 130)
			{
				cornerDragAreaSize.Constant = Height / 3.3f;
				constraintTopMidCursorWidth.Constant = Width - 2 * Height / 3.3f + 10;
				constraintRightMidCursorWidth.Constant = Height - 2 * Height / 3.3f + 10;
			}
			else if (Width < 130)
			{
				cornerDragAreaSize.Constant = Width / 3f;
				constraintTopMidCursorWidth.Constant = Width - 2 * Width / 3.3f + 10;
				constraintRightMidCursorWidth.Constant = Height - 2 * Width / 3.3f + 10;
			}
			else
			{
				// Large boxes get 45-point corners, and the middle handles leave 40 points at each
				// end.
				cornerDragAreaSize.Constant = 45f;
				constraintTopMidCursorWidth.Constant = Width - 80;
				constraintRightMidCursorWidth.Constant = Height - 80;
			}
		}

		void UpdateCropOverlay()
		{
			overlay.CropRect = CropRect;
		}

		void UpdateCropRotateView()
		{
		}

		void WireEvents()
		{
			// The shared model's events drive the Format and Angle setters, so a format or angle
			// change made elsewhere resets or fits this box.
			DisplayingImageModel.Instance.CropFormatChanged += (s, e) => Format = e;
			DisplayingImageModel.Instance.AngleChanged += (s, e) => Angle = e;

			cornerTl.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DL;
			cornerTl.OnDragOffset += (sender, e) =>
			{
				// Clamped so Left can drop at most to 0: with Left 20 and e.X 30 the offset is -20
				// and Left ends at 0; with e.X 5 it is -5 and Left ends at 15.
				int offsetLeft = -(int)(Left - e.X > 0 ? e.X : Left);
				int offsetTop = (int)(Top + e.Y > 0 ? e.Y : Top);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(offsetLeft, offsetTop, out horizontalOffsetAligned, out verticalOffsetAligned);

				// The dragged edges move first, capped by MinSize; the ratio fit below then
				// corrects the other edges.
				MoveCropRectBy(horizontalOffsetAligned, verticalOffsetAligned, 0, 0);

				// Ratio fit for this corner, for example 16:9 with Width 320 and Height 200: Top
				// grows by 20 so Height is 180, and Left then changes by 320 − 180×16/9, which
				// truncates to 0.
				if (Format != CropFormat.Custom && Format != CropFormat.Original)
				{
					Top += (int)(Height - Width * _heightToWidthRelation);
					if (Top < 0)
					{
						Top = 0;
					}
					else
					{
						Left += (int)(Width - Height * _widthToHeightRelation);
						if (Left < 0)
						{
							Left = 0;
						}
					}
				}

				// Every handler ends by assigning CropRect, because MoveCropRectBy only moves the
				// insets and does not refresh the overlay or label.
				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cornerT.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_VR;
			cornerT.OnDragOffset += (sender, e) =>
			{
				int offsetTop = (int)(Top + e.Y > 0 ? e.Y : Top);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(0, offsetTop, out horizontalOffsetAligned, out verticalOffsetAligned);

				MoveCropRectBy(horizontalOffsetAligned, verticalOffsetAligned, 0, 0);

				// Runs only while Top is off the view edge. The width is corrected at Left first;
				// once Left reaches 0 the rest goes to Right, and when both sides sit at 0 the
				// height gives way by moving Top.
				if (Format != CropFormat.Custom && Format != CropFormat.Original && Top != 0)
				{
					Left += (int)(Width - Height * _widthToHeightRelation);
					if (Left <= 0)
					{
						Left = 0;
						if (Right != 0)
						{
							Right += (int)(Width - Height * _widthToHeightRelation);
							if (Right <= 0)
							{
								Right = 0;
								Top += (int)(Height - Width * _heightToWidthRelation);
								if (Top < 0)
								{
									Top = 0;
								}
							}
						}
						else
						{
							Top += (int)(Height - Width * _heightToWidthRelation);
							if (Top < 0)
							{
								Top = 0;
							}
						}
					}
				}

				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cornerTr.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DR;
			cornerTr.OnDragOffset += (sender, e) =>
			{
				int offsetRight = (int)(Right + e.X > 0 ? e.X : Right);
				int offsetTop = (int)(Top + e.Y > 0 ? e.Y : Top);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(offsetRight, offsetTop, out horizontalOffsetAligned, out verticalOffsetAligned);

				// The right inset is the third argument, so this corner changes Top and Right
				// only.
				MoveCropRectBy(0, verticalOffsetAligned, horizontalOffsetAligned, 0);

				// Same fit as the top-left corner, applied to Top and Right.
				if (Format != CropFormat.Custom && Format != CropFormat.Original)
				{
					Top += (int)(Height - Width * _heightToWidthRelation);
					if (Top < 0)
					{
						Top = 0;
					}
					else
					{
						Right += (int)(Width - Height * _widthToHeightRelation);
						if (Right < 0)
						{
							Right = 0;
						}
					}
				}

				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cornerBr.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DL;
			cornerBr.OnDragOffset += (sender, e) =>
			{
				int offsetRight = (int)(Right + e.X > 0 ? e.X : Right);
				int offsetBottom = -(int)(Bottom - e.Y > 0 ? e.Y : Bottom);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(offsetRight, offsetBottom, out horizontalOffsetAligned, out verticalOffsetAligned);

				MoveCropRectBy(0, 0, horizontalOffsetAligned, verticalOffsetAligned);

				// Same fit applied to Bottom and Right, as this corner moves those edges.
				if (Format != CropFormat.Custom && Format != CropFormat.Original)
				{
					Bottom += (int)(Height - Width * _heightToWidthRelation);
					if (Bottom < 0)
					{
						Bottom = 0;
					}
					else
					{
						Right += (int)(Width - Height * _widthToHeightRelation);
						if (Right < 0)
						{
							Right = 0;
						}
					}
				}

				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cornerB.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_VR;
			cornerB.OnDragOffset += (sender, e) =>
			{
				int offsetBottom = -(int)(Bottom - e.Y > 0 ? e.Y : Bottom);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(0, offsetBottom, out horizontalOffsetAligned, out verticalOffsetAligned);

				MoveCropRectBy(horizontalOffsetAligned, 0, 0, verticalOffsetAligned);

				// Mirror of the top edge: the width is corrected at Right first, then Left, then
				// the height at Bottom.
				if (Format != CropFormat.Custom && Format != CropFormat.Original && Bottom != 0)
				{
					Right += (int)(Width - Height * _widthToHeightRelation);
					if (Right <= 0)
					{
						Right = 0;
						if (Left != 0)
						{
							Left += (int)(Width - Height * _widthToHeightRelation);
							if (Left <= 0)
							{
								Left = 0;
								Bottom += (int)(Height - Width * _heightToWidthRelation);
								if (Bottom < 0)
								{
									Bottom = 0;
								}
							}
						}
						else
						{
							Bottom += (int)(Height - Width * _heightToWidthRelation);
							if (Bottom < 0)
							{
								Bottom = 0;
							}
						}
					}
				}

				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cornerBl.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DR;
			cornerBl.OnDragOffset += (sender, e) =>
			{
				int offsetLeft = -(int)(Left - e.X > 0 ? e.X : Left);
				int offsetBottom = -(int)(Bottom - e.Y > 0 ? e.Y : Bottom);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(offsetLeft, offsetBottom, out horizontalOffsetAligned, out verticalOffsetAligned);

				MoveCropRectBy(horizontalOffsetAligned, 0, 0, verticalOffsetAligned);

				// Same fit applied to Bottom and Left.
				if (Format != CropFormat.Custom && Format != CropFormat.Original)
				{
					Bottom += (int)(Height - Width * _heightToWidthRelation);
					if (Bottom < 0)
					{
						Bottom = 0;
					}
					else
					{
						Left += (int)(Width - Height * _widthToHeightRelation);
						if (Left < 0)
						{
							Left = 0;
						}
					}
				}

				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cornerL.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_HR;
			cornerL.OnDragOffset += (sender, e) =>
			{
				int offsetLeft = -(int)(Left - e.X > 0 ? e.X : Left);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(offsetLeft, 0, out horizontalOffsetAligned, out verticalOffsetAligned);

				MoveCropRectBy(horizontalOffsetAligned, verticalOffsetAligned, 0, 0);

				// The height is corrected at Top first, then Bottom, and once both are at 0 the
				// width gives way at Left.
				if (Format != CropFormat.Custom && Format != CropFormat.Original && Left != 0)
				{
					Top += (int)(Height - Width * _heightToWidthRelation);
					if (Top <= 0)
					{
						Top = 0;
						if (Bottom != 0)
						{
							Bottom += (int)(Height - Width * _heightToWidthRelation);
							if (Bottom <= 0)
							{
								Bottom = 0;
								Left += (int)(Width - Height * _widthToHeightRelation);
								if (Left < 0)
								{
									Left = 0;
								}
							}
						}
						else
						{
							Left += (int)(Width - Height * _widthToHeightRelation);
							if (Left < 0)
							{
								Left = 0;
							}
						}
					}
				}

				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cornerR.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_HR;
			cornerR.OnDragOffset += (sender, e) =>
			{
				int offsetRight = (int)(Right + e.X > 0 ? e.X : Right);

				int horizontalOffsetAligned;
				int verticalOffsetAligned;
				AlignOffsetsDueOrientationAndFormat(offsetRight, 0, out horizontalOffsetAligned, out verticalOffsetAligned);

				MoveCropRectBy(0, verticalOffsetAligned, horizontalOffsetAligned, 0);

				// Mirror of the left edge, but the height is corrected at Bottom first and then
				// Top before Right gives way.
				if (Format != CropFormat.Custom && Format != CropFormat.Original && Right != 0)
				{
					Bottom += (int)(Height - Width * _heightToWidthRelation);
					if (Bottom <= 0)
					{
						Bottom = 0;
						if (Top != 0)
						{
							Top += (int)(Height - Width * _heightToWidthRelation);
							if (Top <= 0)
							{
								Top = 0;
								Right += (int)(Width - Height * _widthToHeightRelation);
								if (Right < 0)
								{
									Right = 0;
								}
							}
						}
						else
						{
							Right += (int)(Width - Height * _widthToHeightRelation);
							if (Right < 0)
							{
								Right = 0;
							}
						}
					}
				}

				CropRect = new CGRect(Left, Top, Width, Height);
			};

			cropMoveRegion.Cursor = NSCursor.OpenHandCursor;
			cropMoveRegion.OnDragOffset += (sender, e) =>
			{
				// Moving keeps the size: the two-argument MoveCropRectBy shifts opposite insets by
				// equal amounts, and the cursor shows a closed hand until OnUp restores the open
				// one.
				var offsetX = (int)e.X;
				var offsetY = (int)e.Y;
				cropMoveRegion.Cursor = NSCursor.ClosedHandCursor;
				MoveCropRectBy(offsetX, offsetY);
			};

			cropMoveRegion.OnUp += (sender, e) =>
			{
				cropMoveRegion.Cursor = NSCursor.OpenHandCursor;
			};



			// The closure captures these locals, so each rotation drag is measured from the angle
			// read when the mouse went down, by the steps added up since then.
			int startAngle = Angle;
			CGPoint dragOffset = CGPoint.Empty;

			rotateTl.Cursor = ImageResource.SharedInstance().CURSOR_ROTATE_DL;
			rotateTl.OnDown += (s, e) =>
			{
				startAngle = Angle;
				dragOffset = CGPoint.Empty;
			};
			rotateTl.OnDragOffset += (sender, e) =>
			{
				nfloat width = rotateTl.Frame.Width;
				nfloat height = rotateTl.Frame.Height;

				dragOffset = new CGPoint(dragOffset.X + e.X, dragOffset.Y + e.Y);
				int newOffsetX = (int)dragOffset.X;
				int newOffsetY = (int)dragOffset.Y;

				// The summed drag is taken as a fraction of the handle size: on a 40×40 handle a
				// drag of (20, 10) gives max(0.5, 0.25) × 90 = 45, so the angle set is the start
				// angle minus 45.
				int newAngle = (int)(Math.Max(newOffsetX / width, newOffsetY / height) * 90);

				Console.WriteLine(newAngle);

				// The angle goes to the shared model rather than to Angle directly; this
				// controller follows angle changes through the AngleChanged subscription above.
				DisplayingImageModel.Instance.Angle = startAngle - newAngle;
			};

			rotateTr.Cursor = ImageResource.SharedInstance().CURSOR_ROTATE_DR;
			rotateBl.Cursor = ImageResource.SharedInstance().CURSOR_ROTATE_DR_INV;
			rotateBr.Cursor = ImageResource.SharedInstance().CURSOR_ROTATE_DL_INV;

			// Entering a handle applies its resize cursor again.
			cornerTl.OnMouseEntered += (sender, e) =>
			{
				cornerTl.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DL;
			};
			cornerT.OnMouseEntered += (sender, e) =>
			{
				cornerT.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_VR;
			};
			cornerTr.OnMouseEntered += (sender, e) =>
			{
				cornerTr.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DR;
			};
			cornerBr.OnMouseEntered += (sender, e) =>
			{
				cornerBr.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DL;
			};
			cornerB.OnMouseEntered += (sender, e) =>
			{
				cornerB.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_VR;
			};
			cornerBl.OnMouseEntered += (sender, e) =>
			{
				cornerBl.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_DR;
			};
			cornerL.OnMouseEntered += (sender, e) =>
			{
				cornerL.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_HR;
			};
			cornerR.OnMouseEntered += (sender, e) =>
			{
				cornerR.Cursor = ImageResource.SharedInstance().CURSOR_RESIZE_HR;
			};
			// Entering this view restores the open-hand cursor on the move region.
			viewCursorHand.OnMouseEntered += (sender, e) =>
			{
				cropMoveRegion.Cursor = NSCursor.OpenHandCursor;
			};
		}

		//In view coordinates
		void AlignOffsetsDueOrientationAndFormat(int horizontalOffset, int verticalOffset, out int horizontalOffsetAligned, out int verticalOffsetAligned)
		{
			horizontalOffsetAligned = horizontalOffset;
			verticalOffsetAligned = verticalOffset;
		}

		/// <summary>
		/// A positive offset moves that edge inward. Each Math.Min caps the inset so at least
		/// MinSize remains: 800 wide with Left 100, Right 100 and minimum 1 allows at most 599.
		/// Left is updated before Right's cap is computed, so Right's cap uses the new Left.
		/// </summary>
		void MoveCropRectBy(int leftOffset, int topOffset, int rightOffset, int bottomOffset)
		{
			var minSize = MinSize;

			nfloat oldLeft = Left;
			nfloat oldRight = Right;
			nfloat oldTop = Top;
			nfloat oldBottom = Bottom;
			nfloat oldWidth = Width;
			nfloat oldHeight = Height;

			Left += Math.Min(leftOffset, (int)(Size.Width - Right - minSize.Width - Left));
			Top += Math.Min(topOffset, (int)(Size.Height - Bottom - minSize.Height - Top));

			Right += Math.Min(rightOffset, (int)(Size.Width - Left - minSize.Width - Right));
			Bottom += Math.Min(bottomOffset, (int)(Size.Height - Top - minSize.Height - Bottom));

			// Snaps Right to the view edge when it is within 3 points and the box grew by less
			// than 3, for example Right 2 with 1 point of growth.
			if (Right <= 3 && oldWidth < Width && Width - oldWidth < 3)
			{
				Right = 0;
			}

			if (Top <= 3 && oldHeight < Height && Height - oldHeight < 3)
			{
				Top = 0;
			}

			// If a side would measure 0 image pixels, that axis is put back. With a 400-pixel
			// image in an 800-point view (scale 0.5), Width 1 gives 0, so Left and Right are
			// restored.
			nfloat scaleWithImage = ImageSize.Width / View.Bounds.Width;

			int cropWidthWithImage = (int)(scaleWithImage * Width);
			int cropHeightWithImage = (int)(scaleWithImage * Height);

			if (cropWidthWithImage == 0)
			{
				Left = oldLeft;
				Right = oldRight;
			}
			if (cropHeightWithImage == 0)
			{
				Top = oldTop;
				Bottom = oldBottom;
			}
		}

		/// <summary>
		/// Positive x lowers Left and raises Right, and positive y raises Top and lowers Bottom.
		/// Overshoot is trimmed so the box stops at the view edge: Left 10 and x 25 give newLeft
		/// -15, x becomes 10, and Left ends at 0.
		/// </summary>
		void MoveCropRectBy(int x, int y)
		{
			nfloat newRight = Right + x;
			nfloat newLeft = Left - x;
			nfloat newTop = Top + y;
			nfloat newBottom = Bottom - y;

			if (newLeft < 0)
			{
				x += (int)newLeft;
			}
			if (newRight < 0)
			{
				x -= (int)newRight;
			}
			if (newTop < 0)
			{
				y -= (int)newTop;
			}
			if (newBottom < 0)
			{
				y += (int)newBottom;
			}

			Left -= x;
			Right += x;
			Top += y;
			Bottom -= y;

			// The size is unchanged, because both insets on each axis move by the same trimmed
			// amount.
			CropRect = new CGRect(Left, Top, Width, Height);
		}

		public void ScaleCropRect(CGSize newSize)
		{
			if (_oldSize != CGSize.Empty)
			{
				// The width ratio scales all four insets: going from 800 to 400 wide turns Left
				// 100 into 50.
				nfloat scale = newSize.Width / _oldSize.Width;
			
				Left *= scale;
				if (Left < 0)
				{
					Left = 0;
				}

				Right *= scale;
				if (Right < 0)
				{
					Right = 0;
				}
				
				Top *= scale;
				if (Top < 0)
				{
					Top = 0;
				}
				
				Bottom *= scale;
				if (Bottom < 0)
				{
					Bottom = 0;
				}

				// Zero offsets still apply the MinSize caps, so if scaling left less than the
				// minimum, the negative room pulls the insets back out.
				MoveCropRectBy(0, 0, 0, 0);
				CropRect = new CGRect(Left, Top, Width, Height);
			}
			// The first call only records the size, so the insets start scaling from the second
			// call on.
			_oldSize = newSize;
		}

		void ApplyRotationAngle()
		{
			var angle = DisplayingImageModel.Instance.Angle;
			// At angle 0 the box and insets stay as they are.
			if (angle == 0)
			{
				return;
			}

			var transform = CGAffineTransform.MakeRotation(angle / 180.0f * (float) Math.PI);
			transform.TransformRect(View.Bounds);

			nfloat w = View.Bounds.Width;
			nfloat h = View.Bounds.Height;

			var halfWidth = w / 2.0;
			var halfHeight = h / 2.0;

			var delta = transform.TransformPoint(new CGPoint(0, h));
			transform.Translate((float)-halfWidth, (float)-halfHeight);
			delta = transform.TransformPoint(new CGPoint(0, h));

			var originalCenter = new CGPoint(halfWidth, halfHeight);

			// v1–v4 are the view's corners passed through MathExtentions.RotatePoint with the
			// angle and the view centre.
			var v1 = MathExtentions.RotatePoint(new CGPoint(0, h), angle, originalCenter);
			var v2 = MathExtentions.RotatePoint(new CGPoint(w, h), angle, originalCenter);
			var v3 = MathExtentions.RotatePoint(new CGPoint(0, 0), angle, originalCenter);
			var v4 = MathExtentions.RotatePoint(new CGPoint(w, 0), angle, originalCenter);

			var xValues = new nfloat[] { v1.X, v2.X, v3.X, v4.X };
			var yValues = new nfloat[] { v1.Y, v2.Y, v3.Y, v4.Y };

			var widthMaxDist = xValues.Max() - xValues.Min();
			var heightMaxDist = yValues.Max() - yValues.Min();

			// The smaller ratio lets the turned outline fit both directions: extents of 600×800 in
			// an 800×600 view give min(1.33, 0.75) = 0.75.
			var scaleX = w / widthMaxDist;
			var scaleY = h / heightMaxDist;
			var scale = (float)Math.Min(scaleX, scaleY);

			// Scaling multiplies the coordinates, which moves the outline toward the origin; the
			// translation below moves its middle back onto the view centre.
			v1 = new CGPoint(v1.X * scale, v1.Y * scale);
			v2 = new CGPoint(v2.X * scale, v2.Y * scale);
			v3 = new CGPoint(v3.X * scale, v3.Y * scale);
			v4 = new CGPoint(v4.X * scale, v4.Y * scale);

			xValues = new nfloat[] { v1.X, v2.X, v3.X, v4.X };
			yValues = new nfloat[] { v1.Y, v2.Y, v3.Y, v4.Y };

			var viewRotatedInnerRect = CGRect.FromLTRB(xValues.Min(), yValues.Min(), xValues.Max(), yValues.Max());
			var midRotatedViewX = viewRotatedInnerRect.GetMidX();
			var midRotatedViewY = viewRotatedInnerRect.GetMidY();

			var translateX = (float)(originalCenter.X - midRotatedViewX);
			var translateY = (float)(originalCenter.Y - midRotatedViewY);

			var adjustedV1 = new CGPoint(v1.X + translateX, v1.Y + translateY);
			var adjustedV2 = new CGPoint(v2.X + translateX, v2.Y + translateY);
			var adjustedV3 = new CGPoint(v3.X + translateX, v3.Y + translateY);
			var adjustedV4 = new CGPoint(v4.X + translateX, v4.Y + translateY);

			// In outline order (top-left, top-right, bottom-right, bottom-left) for ContainsPoint.
			var points = new [] { adjustedV1, adjustedV2, adjustedV4, adjustedV3 };

			// Flips to a bottom-up origin to match the outline points: with h 600, Top 50 and
			// Height 200 the rect's y is 350.
			var cropRect = new CGRect(Left, h - Top - Height, Width, Height);

			var minX = cropRect.GetMinX();
			var maxX = cropRect.GetMaxX();
			var minY = cropRect.GetMinY();
			var maxY = cropRect.GetMaxY();

			var bl = new CGPoint(minX, minY);
			var br = new CGPoint(maxX, minY);
			var tr = new CGPoint(maxX, maxY);
			var tl = new CGPoint(minX, maxY);

			var cp = points.ToList();

			// The outline corners are taken by extreme coordinates: highest Y (top) first, then
			// lowest Y (bottom), then the larger X (right), and the remaining corner (left) is
			// last. The equality test uses Single.Epsilon, so near-ties at 0 or 90 degrees may pick
			// a different corner.
			var topCorner = cp.First(point => Math.Abs(point.Y - cp.Max(p => p.Y)) < Single.Epsilon);
			cp.Remove(topCorner);

			var bottomCorner = cp.First(point => Math.Abs(point.Y - cp.Min(p => p.Y)) < Single.Epsilon);
			cp.Remove(bottomCorner);

			var rightCorner = cp.First(point => Math.Abs(point.X - cp.Max(p => p.X)) < Single.Epsilon);
			cp.Remove(rightCorner);

			var leftCorner = cp.First();

			var innerRect = CoreGraphics.CGRect.FromLTRB(
				(nfloat) Math.Max(topCorner.X, leftCorner.X),
				(nfloat)Math.Max(leftCorner.Y, rightCorner.Y),
				(nfloat)Math.Min(rightCorner.X, bottomCorner.X),
				(nfloat)Math.Min(bottomCorner.Y, topCorner.Y)
			);

			// A box of a fixed format keeps its ratio: each corner is turned back by the angle, and
			// the box shrinks about the centre by the smallest factor that brings all four onto the
			// outline, which is the view turned and scaled by scale.
			if (Format != CropFormat.Custom)
			{
				// Starting at 1 means the box can only shrink here, never grow.
				var factor = 1.0;
				foreach (var corner in new[] { tl, tr, br, bl })
				{
					var back = MathExtentions.RotatePoint(corner, -angle, originalCenter);
					// Per corner, the room from the centre to the outline is divided by the
					// corner's distance: halfWidth 400, scale 0.75 and a turned-back corner 500
					// from the centre give 300 / 500 = 0.6.
					factor = Math.Min(factor, Math.Min(scale * halfWidth / Math.Abs(back.X - halfWidth), scale * halfHeight / Math.Abs(back.Y - halfHeight)));
				}

				// Each inset moves toward the centre: with halfWidth 400, Left 0 and factor 0.6,
				// Left becomes 160.
				Left = (nfloat)(halfWidth - factor * (halfWidth - Left));
				Right = (nfloat)(halfWidth - factor * (halfWidth - Right));
				Top = (nfloat)(halfHeight - factor * (halfHeight - Top));
				Bottom = (nfloat)(halfHeight - factor * (halfHeight - Bottom));

				CropRect = new CGRect(Left, Top, Width, Height);
			}
			else if (!ContainsRect(points, new[] { tl, tr, br, bl }))
			{
				// Only the first corner found outside, in the order tl, tr, bl, br, is handled on
				// one call.
				if (!ContainsPoint(points, tl))
				{
					// x_tl and x_tr are where the horizontal line at the corner's height meets the
					// outline edges on each side of topCorner; the y values are read on the edges
					// at those x positions.
					var x_tl = GetXIntermediatePoint(topCorner, leftCorner, (float)tl.Y);
					var x_tr = GetXIntermediatePoint(topCorner, rightCorner, (float)tl.Y);
					var y_tl = GetYIntermediatePoint(topCorner, leftCorner, x_tl);
					var y_bl = GetYIntermediatePoint(leftCorner, bottomCorner, x_tl);
					var y_tr = GetYIntermediatePoint(rightCorner, bottomCorner, x_tr);

					var realXOffset = (int)Math.Abs(tl.X - x_tl);
					var realYOffset = (int)Math.Abs(tl.Y - y_tl);

					// The box is first shifted by the gaps rather than shrunk; the Max calls below
					// then raise Right and Bottom where the shifted box would cross the outline on
					// the far side.
					nfloat newLeft = Left + realXOffset;
					nfloat newRight = Right - realXOffset;
					nfloat newTop = Top + realYOffset;
					nfloat newBottom = Bottom - realYOffset;

					Left = newLeft;
					// Right-side crossings become insets as w − x, while y values in the bottom-up
					// space are already distances from the bottom and serve as Bottom insets
					// directly.
					Right = (int)Math.Max(w - x_tr, newRight);
					Top = newTop;
					Bottom = (int)Math.Max(Math.Max(y_bl, y_tr), newBottom);

					CropRect = new CGRect(Left, Top, Width, Height);
				}
				else if (!ContainsPoint(points, tr))
				{
					// Mirror of the case above for the top-right corner: the box shifts left and
					// down, and Left and Bottom are raised to the crossings.
					var x_tl = GetXIntermediatePoint(topCorner, leftCorner, (float)tr.Y);
					var x_tr = GetXIntermediatePoint(topCorner, rightCorner, (float)tr.Y);
					var y_tl = GetYIntermediatePoint(topCorner, leftCorner, x_tl);
					var y_bl = GetYIntermediatePoint(leftCorner, bottomCorner, x_tl);
					var y_tr = GetYIntermediatePoint(rightCorner, bottomCorner, x_tr);

					var realXOffset = (int)Math.Abs(tr.X - x_tr);
					var realYOffset = (int)Math.Abs(tr.Y - y_tl);

					nfloat newLeft = Left - realXOffset;
					nfloat newRight = Right + realXOffset;
					nfloat newTop = Top + realYOffset;
					nfloat newBottom = Bottom - realYOffset;

					Left = (int)Math.Max(x_tl, newLeft);
					Right = newRight;
					Top = newTop;
					Bottom = (int)Math.Max(Math.Max(y_bl, y_tr), newBottom);

					CropRect = new CGRect(Left, Top, Width, Height);
				}
				else if (!ContainsPoint(points, bl))
				{
					// For a bottom corner the horizontal line is cut against the edges on each
					// side of bottomCorner.
					var x_tr = GetXIntermediatePoint(bottomCorner, leftCorner, (float)bl.Y);
					var x_br = GetXIntermediatePoint(bottomCorner, rightCorner, (float)bl.Y);
					var y_tr = GetYIntermediatePoint(bottomCorner, leftCorner, x_tr);
					var y_tl = GetYIntermediatePoint(topCorner, leftCorner, x_tr);
					var y_bl = GetYIntermediatePoint(topCorner, rightCorner, x_br);

					var realXOffset = (int)Math.Abs(bl.X - x_tr);
					var realYOffset = (int)Math.Abs(bl.Y - y_tr);

					nfloat newLeft = Left + realXOffset;
					nfloat newRight = Right - realXOffset;
					nfloat newTop = Top - realYOffset;
					nfloat newBottom = Bottom + realYOffset;

					Left = newLeft;
					Right = (int)Math.Max(w - x_br, newRight);
					// h minus the lower crossing turns a bottom-up y into a Top inset.
					Top = (int)Math.Max(h - Math.Min(y_tl, y_bl), newTop);
					Bottom = newBottom;

					CropRect = new CGRect(Left, Top, Width, Height);
				}
				else if (!ContainsPoint(points, br))
				{
					// Mirror of the bottom-left case: the box shifts left and up, and Left and Top
					// are raised to the crossings.
					var x_tr = GetXIntermediatePoint(bottomCorner, leftCorner, (float)br.Y);
					var x_br = GetXIntermediatePoint(bottomCorner, rightCorner, (float)br.Y);
					var y_tr = GetYIntermediatePoint(bottomCorner, leftCorner, x_tr);
					var y_tl = GetYIntermediatePoint(topCorner, leftCorner, x_tr);
					var y_bl = GetYIntermediatePoint(topCorner, rightCorner, x_br);

					var realXOffset = (int)Math.Abs(br.X - x_br);
					var realYOffset = (int)Math.Abs(br.Y - y_tr);

					nfloat newLeft = Left - realXOffset;
					nfloat newRight = Right + realXOffset;
					nfloat newTop = Top - realYOffset;
					nfloat newBottom = Bottom + realYOffset;

					Left = (int)Math.Max(x_tr, newLeft);
					Right = newRight;
					Top = (int)Math.Max(h - Math.Min(y_tl, y_bl), newTop);
					Bottom = newBottom;

					CropRect = new CGRect(Left, Top, Width, Height);
				}
			}

			UpdateCropRotateView();
		}

		/// <summary>
		/// Even-odd ray test. length holds the previous vertex and starts at the last one, so the
		/// closing edge is checked too. For the square (0,0)–(10,10) and the point (5,5), only the
		/// left edge crosses left of x = 5, so the result is true. Points on the outline may fall
		/// either way.
		/// </summary>
		bool ContainsPoint(CGPoint[] path, CGPoint point)
		{
			int index1, index2, length = path.Length - 1;
			bool contains = false;
			for (index1 = 0; index1 < path.Length; index1++)
			{
				if ((path[index1].Y < point.Y && path[length].Y >= point.Y)
					|| (path[length].Y < point.Y && path[index1].Y >= point.Y))
				{
					if (path[index1].X <= point.X || path[length].X <= point.X)
					{
						contains ^= path[index1].X + (point.Y - path[index1].Y) / (path[length].Y - path[index1].Y)
							* (path[length].X - path[index1].X) < point.X;
					}
				}
				length = index1;
			}

			return contains;
		}

		bool ContainsRect(CGPoint[] path, CGPoint[] cropRectPoints)
		{
			// True only when all the given corners pass ContainsPoint.
			return cropRectPoints.All(p => ContainsPoint(path, p));
		}

		float GetXIntermediatePoint(CGPoint p1, CGPoint p2, float y)
		{
			// Returns the x at height y on the line through p1 and p2: for (0,0), (10,20) and y =
			// 5 it gives 2.5. Equal Y values mean division by zero in floating point.
			return (float)((y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X);
		}

		float GetYIntermediatePoint(CGPoint p1, CGPoint p2, float x)
		{
			// Returns the y at position x on the line through p1 and p2; equal X values mean
			// division by zero in floating point.
			return (float)((p2.Y - p1.Y) * (x - p1.X) / (p2.X - p1.X) + p1.Y);
		}

		internal void Clear()
		{
			nfloat viewWidth = View.Bounds.Width;
			nfloat viewHeight = View.Bounds.Height;

			double midWidthOfView = viewWidth / 2.0;
			double midHeightOfView = viewHeight / 2.0;
			var width = this.MinSize.Width;
			// MinSize.Width is used for both axes. In an 800×600 view with a 1×1 minimum, Left and
			// Right become 399 and Top and Bottom 299, leaving a 2×2 box at the centre.
			Left = Right = (int)(midWidthOfView - width / 2);
			Top = Bottom = (int)(midHeightOfView - width / 2);
			

			CropRect = new CGRect(Left, Top, Width, Height);

			// Re-arms the Format setter and forgets the old size, so the next format assignment
			// always resets the box and the next ScaleCropRect only records the size.
			_shouldAllowToSetValue = true;
			_oldSize = CGSize.Empty;
		}
	}
}

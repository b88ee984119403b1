// Stand-in for Apple's AppKit auto layout: NSLayoutConstraint keeps its state, and a view places the
// constrained subviews from the equal-relation constraints on them (edges, size, centre, intrinsic size).
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSLayoutAttribute : long { NoAttribute, Left, Right, Top, Bottom, Leading, Trailing, Width, Height, CenterX, CenterY, LastBaseline, Baseline = LastBaseline, FirstBaseline }

	public enum NSLayoutRelation : long { LessThanOrEqual = -1, Equal = 0, GreaterThanOrEqual = 1 }

	public partial class NSLayoutConstraint
	{
		nfloat constant;
		bool active;

		public static NSLayoutConstraint Create (NSObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, NSObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
			=> new NSLayoutConstraint { FirstItem = view1, FirstAttribute = attribute1, Relation = relation, SecondItem = view2, SecondAttribute = attribute2, Multiplier = multiplier, constant = constant };

		public NSObject FirstItem { get; private set; }
		public NSLayoutAttribute FirstAttribute { get; private set; }
		public NSLayoutRelation Relation { get; private set; }
		public NSObject SecondItem { get; private set; }
		public NSLayoutAttribute SecondAttribute { get; private set; }
		public nfloat Multiplier { get; private set; } = 1;
		internal NSView Owner { get; set; }

		public nfloat Constant {
			get => constant;
			set {
				constant = value;
				// The change is laid out at once; AppKit only marks the views as needing layout
				// for its next pass.
				if (active)
					Relayout ();
			}
		}

		// Active installs the constraint on the closest common ancestor of its items
		public bool Active {
			get => active;
			set {
				if (value == active)
					return;
				if (value)
					(Owner ?? CommonAncestor ())?.AddConstraint (this);
				else
					Owner?.RemoveConstraint (this);
			}
		}

		internal void Installed (NSView owner) { Owner = owner; active = owner != null; }

		NSView CommonAncestor ()
		{
			var first = FirstItem as NSView;
			if (!(SecondItem is NSView second))
				return first;
			for (var a = first; a != null; a = a.Superview)
				for (var b = second; b != null; b = b.Superview)
					if (a == b)
						return a;
			return null;
		}

		internal void Relayout ()
		{
			(FirstItem as NSView)?.Superview?.LayoutConstrained ();
			(SecondItem as NSView)?.Superview?.LayoutConstrained ();
		}
	}

	public partial class NSView
	{
		readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint> ();
		bool translatesAutoresizingMask = true;
		int layingOut;

		/// <summary>
		/// This is only a flag read by the layout pass; unlike AppKit, no constraints are made from
		/// the autoresizing mask.
		/// </summary>
		public virtual bool TranslatesAutoresizingMaskIntoConstraints {
			get => translatesAutoresizingMask;
			set => translatesAutoresizingMask = value;
		}

		public virtual void AddConstraint (NSLayoutConstraint constraint)
		{
			if (constraint.Owner != null)
				constraint.Owner.constraints.Remove (constraint);
			constraints.Add (constraint);
			constraint.Installed (this);
			constraint.Relayout ();
		}

		public virtual void AddConstraints (NSLayoutConstraint[] constraints)
		{
			foreach (var c in constraints)
				AddConstraint (c);
		}

		public virtual void RemoveConstraint (NSLayoutConstraint constraint)
		{
			if (constraints.Remove (constraint)) {
				constraint.Installed (null);
				constraint.Relayout ();
			}
		}

		public virtual void RemoveConstraints (NSLayoutConstraint[] constraints)
		{
			foreach (var c in constraints)
				RemoveConstraint (c);
		}

		public static readonly nfloat NoIntrinsicMetric = -1;
		public virtual CGSize IntrinsicContentSize => new CGSize (NoIntrinsicMetric, NoIntrinsicMetric);
		/// <summary>
		/// The superview is laid out at once, where AppKit defers the work to its next layout pass.
		/// </summary>
		public virtual void InvalidateIntrinsicContentSize () => Superview?.LayoutConstrained ();
		public virtual void Layout () => LayoutConstrained ();

		/// <summary>
		/// Every view is laid out on each call; AppKit skips views not marked as needing layout.
		/// </summary>
		public virtual void LayoutSubtreeIfNeeded ()
		{
			Layout ();
			foreach (var v in subviews)
				v.LayoutSubtreeIfNeeded ();
		}

		// Places every subview that has constraints or an intrinsic size; a few passes let
		// siblings that refer to each other settle.
		internal void LayoutConstrained ()
		{
			if (layingOut > 0 || subviews.Count == 0)
				return;
			layingOut++;
			try {
				for (int pass = 0; pass < 4; pass++) {
					bool moved = false;
					foreach (var v in subviews.ToArray ()) {
						var f = v.ConstrainedFrame (this);
						if (f != v.frame) {
							v.Frame = f;
							moved = true;
						}
					}
					if (!moved)
						break;
				}
			} finally {
				layingOut--;
			}
		}

		CGRect ConstrainedFrame (NSView container)
		{
			var f = frame;
			var found = new Dictionary<NSLayoutAttribute, nfloat> ();
			var inverse = new Dictionary<NSLayoutAttribute, nfloat> ();
			foreach (var c in container.constraints.Concat (constraints)) {
				// Of the inequalities, only a view's own ≥ constant is kept, raised to its current
				// width (or else height), and every other one is skipped. For the same attribute,
				// a later constraint overwrites an earlier one, where AppKit solves them all
				// together by priority.
				if (c.FirstItem == this && c.SecondItem == null && c.Relation == NSLayoutRelation.GreaterThanOrEqual)
					found [c.FirstAttribute] = (nfloat)Math.Max ((double)c.Constant, (double)(c.FirstAttribute == NSLayoutAttribute.Width ? f.Width : f.Height));
				else if (c.Relation != NSLayoutRelation.Equal)
					continue;
				else if (c.FirstItem == this && c.SecondItem == null)
					found [c.FirstAttribute] = c.Constant;
				else if (c.FirstItem == this && c.SecondItem is NSView second && !second.IsDescendantOf (this))
					found [Axis (c.FirstAttribute)] = c.Multiplier * Value (second, c.SecondAttribute, container) + c.Constant;
				else if (c.SecondItem == this && c.FirstItem is NSView other && !other.IsDescendantOf (this) && c.Multiplier != 0)
					inverse [Axis (c.SecondAttribute)] = (Value (other, c.FirstAttribute, container) - c.Constant) / c.Multiplier;
			}
			// a view with an intrinsic size takes it even when the nib left its autoresizing on
			var intrinsic = IntrinsicContentSize;
			if (found.Count == 0 && inverse.Count == 0 && translatesAutoresizingMask && intrinsic.Width <= 0 && intrinsic.Height <= 0)
				return f;
			if (intrinsic.Width > 0 && !found.ContainsKey (NSLayoutAttribute.Width))
				found [NSLayoutAttribute.Width] = intrinsic.Width;
			if (intrinsic.Height > 0 && !found.ContainsKey (NSLayoutAttribute.Height))
				found [NSLayoutAttribute.Height] = intrinsic.Height;
			// a constraint that places another view from this one only fills an axis left open
			foreach (var kv in inverse)
				if (!found.ContainsKey (kv.Key) && found.Keys.Count (k => IsHorizontal (k) == IsHorizontal (kv.Key)) < 2)
					found [kv.Key] = kv.Value;
			if (found.TryGetValue (NSLayoutAttribute.Width, out var w))
				f.Width = w;
			if (found.TryGetValue (NSLayoutAttribute.Height, out var h))
				f.Height = h;
			Place (found, NSLayoutAttribute.Leading, NSLayoutAttribute.Trailing, NSLayoutAttribute.CenterX, NSLayoutAttribute.Width, ref f.Location.X, ref f.Size.Width);
			// the y axis is placed downward from the container's top edge, whatever IsFlipped
			bool flipped = container.IsFlipped;
			var top = Down (container, flipped ? f.Y : f.GetMaxY ());
			if (Place (found, NSLayoutAttribute.Top, NSLayoutAttribute.Bottom, NSLayoutAttribute.CenterY, NSLayoutAttribute.Height, ref top, ref f.Size.Height))
				f.Y = flipped ? top : Down (container, top) - f.Height;
			return f;
		}

		public bool IsDescendantOf (NSView aView)
		{
			for (var v = this; v != null; v = v.Superview)
				if (v == aView)
					return true;
			return false;
		}

		static bool IsHorizontal (NSLayoutAttribute a) => a == NSLayoutAttribute.Leading || a == NSLayoutAttribute.Trailing || a == NSLayoutAttribute.Width || a == NSLayoutAttribute.CenterX;

		/// <summary>
		/// Leading and trailing are always read as left and right, where AppKit swaps them for
		/// right-to-left layout.
		/// </summary>
		static NSLayoutAttribute Axis (NSLayoutAttribute a) => a == NSLayoutAttribute.Left ? NSLayoutAttribute.Leading : a == NSLayoutAttribute.Right ? NSLayoutAttribute.Trailing : a;

		static bool Place (Dictionary<NSLayoutAttribute, nfloat> found, NSLayoutAttribute min, NSLayoutAttribute max, NSLayoutAttribute center, NSLayoutAttribute size, ref nfloat origin, ref nfloat length)
		{
			bool hasMin = found.TryGetValue (min, out var lo), hasMax = found.TryGetValue (max, out var hi), hasCenter = found.TryGetValue (center, out var mid);
			if (hasMin && hasMax && !found.ContainsKey (size))
				length = (nfloat)Math.Max (0, (double)(hi - lo));
			if (hasMin)
				origin = lo;
			else if (hasMax)
				origin = hi - length;
			else if (hasCenter)
				origin = mid - length / 2;
			return hasMin || hasMax || hasCenter;
		}

		// a y in the container's coordinates as a distance down from its top edge (and back)
		static nfloat Down (NSView container, nfloat y) => container.IsFlipped ? y : container.Bounds.GetMaxY () - y;

		// an attribute of a view, in the container's coordinates (y attributes measured down)
		static nfloat Value (NSView view, NSLayoutAttribute a, NSView container)
		{
			var r = view == container ? container.Bounds : view.Superview == container ? view.frame : container.ConvertRectFromView (view.Bounds, view);
			bool flipped = container.IsFlipped;
			switch (Axis (a)) {
			case NSLayoutAttribute.Leading: return r.X;
			case NSLayoutAttribute.Trailing: return r.GetMaxX ();
			case NSLayoutAttribute.Width: return r.Width;
			case NSLayoutAttribute.Height: return r.Height;
			case NSLayoutAttribute.CenterX: return r.GetMidX ();
			case NSLayoutAttribute.CenterY: return Down (container, r.GetMidY ());
			case NSLayoutAttribute.Top: return Down (container, flipped ? r.Y : r.GetMaxY ());
			case NSLayoutAttribute.Bottom: return Down (container, flipped ? r.GetMaxY () : r.Y);
			// Baselines read as 0 here, where AppKit takes them from the view's text baseline.
			default: return 0;
			}
		}
	}
}

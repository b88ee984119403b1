// Stand-in for Apple's Foundation strings and numbers: NSString, NSNumber, NSRange, NSCharacterSet,
// NSAttributedString (text runs with their attribute dictionaries) and NSByteCountFormatter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Foundation
{
	public enum NSStringEncoding : ulong { UTF8 = 4 }

	public enum NSByteCountFormatterCountStyle : long { File, Memory, Decimal, Binary }

	public struct NSRange
	{
		public nint Location;
		public nint Length;

		public NSRange (nint start, nint len) { Location = start; Length = len; }
	}

	public partial class NSString
	{
		readonly string value;

		public static readonly NSString Empty = new NSString ("");

		public NSString (string str) { value = str ?? throw new ArgumentNullException (nameof (str)); }

		public static implicit operator string (NSString str) => str?.value;
		public static explicit operator NSString (string str) => str == null ? null : new NSString (str);

		public override string ToString () => value;
		public override bool IsEqual (NSObject anObject) => anObject is NSString s && s.value == value;
		public override int GetHashCode () => value.GetHashCode ();

		public NSString DeleteLastPathComponent ()
		{
			var s = value.Length > 1 ? value.TrimEnd ('/') : value;
			int i = s.LastIndexOf ('/');
			return new NSString (i < 0 ? "" : i == 0 ? "/" : s.Substring (0, i));
		}

		// Escapes what may not stand in a URL, leaving the reserved characters as they are.
		public NSString CreateStringByAddingPercentEscapes (NSStringEncoding encoding)
		{
			// The encoding argument is not read in this stub: the text is always turned into UTF-8
			// bytes, whatever encoding is passed.
			var sb = new StringBuilder ();
			foreach (var b in Encoding.UTF8.GetBytes (value))
				sb.Append (b < 128 && (char.IsLetterOrDigit ((char)b) || "!$&'()*+,-./:;=?@_~#[]".IndexOf ((char)b) >= 0) ? ((char)b).ToString () : "%" + b.ToString ("X2"));
			return new NSString (sb.ToString ());
		}
	}

	public partial class NSNumber
	{
		internal readonly object Value; // bool, long or double

		public NSNumber (bool value) { Value = value; }
		public NSNumber (int value) { Value = (long)value; }
		public NSNumber (long value) { Value = value; }
		public NSNumber (float value) { Value = (double)value; }
		public NSNumber (double value) { Value = value; }

		public static NSNumber FromFloat (float value) => new NSNumber (value);

		public bool BoolValue => DoubleValue != 0;
		public short Int16Value => (short)Int64Value;
		public int Int32Value => (int)Int64Value;
		public long Int64Value => Value is double d ? (long)d : Value is bool b ? (b ? 1 : 0) : (long)Value;
		public double DoubleValue => Value is double d ? d : Int64Value;
		public string StringValue => Value is double d ? d.ToString ("R", CultureInfo.InvariantCulture) : Int64Value.ToString (CultureInfo.InvariantCulture);

		public static implicit operator NSNumber (int value) => new NSNumber (value);
		public static explicit operator bool (NSNumber source) => source.BoolValue;

		public override string ToString () => StringValue;
		public override bool IsEqual (NSObject anObject) => anObject is NSNumber n && n.DoubleValue == DoubleValue;
		public override int GetHashCode () => DoubleValue.GetHashCode ();
	}

	public partial class NSCharacterSet
	{
		string characters;

		public static NSCharacterSet FromString (string aString) => new NSCharacterSet { characters = aString };

		public bool Contains (char character) => characters.IndexOf (character) >= 0;
	}

	public partial class NSAttributedString
	{
		// The text as runs, each with the attributes it was given (font, colours, paragraph style, ...).
		internal List<(string Text, NSDictionary Attributes)> Runs = new List<(string, NSDictionary)> ();

		public NSAttributedString () { }
		public NSAttributedString (string str) : this (str, (NSDictionary)null) { }
		public NSAttributedString (string str, NSDictionary attributes) { Runs.Add ((str, attributes ?? new NSDictionary ())); }
		public NSAttributedString (NSAttributedString other) { Runs.AddRange (other.Runs); }

		public string Value => string.Concat (Runs.Select (r => r.Text));
		public nint Length => Value.Length;

		public override string ToString () => Value;
	}

	public partial class NSMutableAttributedString
	{
		public NSMutableAttributedString () { }
		public NSMutableAttributedString (NSAttributedString other) : base (other) { }

		public void Append (NSAttributedString attrString) => Runs.AddRange (attrString.Runs.ToList ());

		// The new text takes the attributes of the first character it replaces.
		public void Replace (NSRange range, string newValue)
		{
			int from = (int)range.Location, to = from + (int)range.Length, start = 0;
			NSDictionary attributes = null;
			var before = new List<(string Text, NSDictionary Attributes)> ();
			var after = new List<(string Text, NSDictionary Attributes)> ();
			foreach (var r in Runs) {
				int end = start + r.Text.Length;
				if (from > start)
					before.Add ((r.Text.Substring (0, Math.Min (r.Text.Length, from - start)), r.Attributes));
				if (end > to)
					after.Add ((r.Text.Substring (Math.Max (0, to - start)), r.Attributes));
				if (attributes == null && from >= start && from < end)
					attributes = r.Attributes;
				start = end;
			}
			before.Add ((newValue, attributes ?? Runs.LastOrDefault ().Attributes ?? new NSDictionary ()));
			Runs = before.Concat (after).Where (r => r.Text.Length > 0).ToList ();
		}
	}

	public partial class NSByteCountFormatter
	{
		// As macOS writes sizes: bytes whole, KB whole, MB to one decimal, GB and up to two.
		public static string Format (long byteCount, NSByteCountFormatterCountStyle countStyle)
		{
			double unit = countStyle == NSByteCountFormatterCountStyle.Memory || countStyle == NSByteCountFormatterCountStyle.Binary ? 1024 : 1000;
			// This stub always writes with the invariant culture, so the decimal mark is a dot on
			// every system, where Apple's formatter follows the user's locale; zero also comes out
			// as "0 bytes", where Apple's, by default, writes "Zero KB".
			if (Math.Abs (byteCount) < unit)
				return byteCount == 1 ? "1 byte" : byteCount + " bytes";
			string[] units = { "KB", "MB", "GB", "TB", "PB" };
			double v = byteCount / unit;
			int i = 0;
			for (; Math.Abs (Math.Round (v, Math.Min (i, 2))) >= unit && i < units.Length - 1; i++)
				v /= unit;
			return Math.Round (v, Math.Min (i, 2)).ToString ("0.##", CultureInfo.InvariantCulture) + " " + units[i];
		}
	}
}

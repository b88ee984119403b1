// Stand-in for Apple's Foundation collections: NSArray and NSDictionary over managed lists, and the
// XML property-list format that NSDictionary files, Info.plist and NSUserDefaults use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Foundation
{
	public partial class NSArray : IEnumerable<NSObject>
	{
		internal readonly List<NSObject> Items = new List<NSObject> ();

		// uint where the Mac has nuint: the program compares it with int counters as well as nuint ones.
		public uint Count => (uint)Items.Count;

		public T GetItem<T> (nuint index) where T : class => (T)(object)Items[(int)index];

		public static NSArray FromNSObjects (params NSObject[] items)
		{
			var array = new NSArray ();
			array.Items.AddRange (items);
			return array;
		}

		public IEnumerator<NSObject> GetEnumerator () => Items.ToList ().GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
	}

	public partial class NSMutableArray
	{
		public void Add (NSObject obj) => Items.Add (obj);
		public void AddObjects (params NSObject[] objects) => Items.AddRange (objects);
		public void Insert (NSObject obj, nint index) => Items.Insert ((int)index, obj);
		public void ReplaceObject (nint index, NSObject withObject) => Items[(int)index] = withObject;
		public void RemoveObject (nint index) => Items.RemoveAt ((int)index);
		/// <summary>
		/// On an empty array this throws ArgumentOutOfRangeException, where Apple raises an
		/// Objective-C range exception.
		/// </summary>
		public void RemoveLastObject () => Items.RemoveAt (Items.Count - 1);
		public void RemoveAllObjects () => Items.Clear ();
	}

	public partial class NSDictionary
	{
		internal readonly Dictionary<NSObject, NSObject> Items = new Dictionary<NSObject, NSObject> ();

		public NSDictionary () { }

		// initWithContentsOfFile: the dictionary a property-list file holds, or an empty one.
		public NSDictionary (string filename)
		{
			// Only XML property lists are read: a binary one, which Apple also accepts, makes the
			// XML reader throw.
			if (PropertyList.Read (filename) is NSDictionary d)
				foreach (var kv in d.Items)
					Items[kv.Key] = kv.Value;
		}

		public NSObject ObjectForKey (NSObject key) => Items.TryGetValue (key, out var value) ? value : null;

		public bool TryGetValue (NSObject key, out NSObject value) => Items.TryGetValue (key, out value);

		/// <summary>
		/// useAuxiliaryFile is ignored: PropertyList.Write always goes through a .tmp file, which
		/// Apple does only when it is true.
		/// </summary>
		public bool WriteToFile (string path, bool useAuxiliaryFile)
		{
			try {
				PropertyList.Write (this, path);
				return true;
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException) {
				return false;
			}
		}
	}

	public partial class NSMutableDictionary
	{
		public void Add (NSObject key, NSObject value) => Items[key] = value;
	}

	public partial class NSIndexSet
	{
		nuint[] indexes = Array.Empty<nuint> ();

		public static NSIndexSet FromIndex (nint value) => FromArray (new[] { (nuint)value });
		public static NSIndexSet FromArray (nuint[] items) => new NSIndexSet { indexes = items.Distinct ().OrderBy (i => i).ToArray () };

		public nuint[] ToArray () => (nuint[])indexes.Clone ();
	}

	// Apple's XML property-list format: dict, array, string, integer, real, true, false and data.
	internal static class PropertyList
	{
		internal static NSObject FromXml (XElement e)
		{
			switch (e?.Name.LocalName) {
			case null: return null;
			case "dict":
				var dict = new NSMutableDictionary ();
				foreach (var k in e.Elements ("key"))
					dict.Add (new NSString (k.Value), FromXml (k.ElementsAfterSelf ().FirstOrDefault ()));
				return dict;
			case "array":
				var array = new NSMutableArray ();
				array.AddObjects (e.Elements ().Select (FromXml).ToArray ());
				return array;
			case "integer": return new NSNumber (long.Parse (e.Value, CultureInfo.InvariantCulture));
			case "real": return new NSNumber (double.Parse (e.Value, CultureInfo.InvariantCulture));
			case "true": return new NSNumber (true);
			case "false": return new NSNumber (false);
			case "data": return NSData.FromArray (Convert.FromBase64String (e.Value));
			// Any other element, date included, becomes an NSString, where Apple's reader gives an
			// NSDate for date.
			default: return new NSString (e.Value);
			}
		}

		internal static XElement ToXml (NSObject o)
		{
			switch (o) {
			case NSString s: return new XElement ("string", (string)s);
			case NSNumber n: return n.Value is bool b ? new XElement (b ? "true" : "false") : new XElement (n.Value is double ? "real" : "integer", n.StringValue);
			case NSData d: return new XElement ("data", Convert.ToBase64String (d.ToArray ()));
			case NSArray a: return new XElement ("array", a.Items.Select (ToXml));
			case NSDictionary d:
				return new XElement ("dict", d.Items.OrderBy (kv => kv.Key.ToString (), StringComparer.Ordinal)
					.SelectMany (kv => new[] { new XElement ("key", kv.Key.ToString ()), ToXml (kv.Value) }));
			default: throw new InvalidOperationException ("Attempt to write a non-property-list object " + o?.GetType ().Name);
			}
		}

		static XDocument ToDocument (NSObject root) => new XDocument (new XDeclaration ("1.0", "UTF-8", null),
			new XDocumentType ("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null),
			new XElement ("plist", new XAttribute ("version", "1.0"), ToXml (root)));

		static NSObject FromDocument (XmlReader reader) => FromXml (XDocument.Load (reader).Root.Elements ().FirstOrDefault ());

		static readonly XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };

		internal static NSObject Read (string path)
		{
			if (!File.Exists (path))
				return null;
			using (var reader = XmlReader.Create (path, settings))
				return FromDocument (reader);
		}

		internal static void Write (NSObject root, string path)
		{
			var tmp = path + ".tmp";
			File.WriteAllBytes (tmp, ToBytes (root));
			File.Move (tmp, path, true);
		}

		internal static byte[] ToBytes (NSObject root)
		{
			using (var stream = new MemoryStream ()) {
				using (var writer = XmlWriter.Create (stream, new XmlWriterSettings { Encoding = new UTF8Encoding (false), Indent = true, IndentChars = "\t" }))
					ToDocument (root).Save (writer);
				return stream.ToArray ();
			}
		}

		internal static NSObject FromBytes (byte[] bytes)
		{
			using (var reader = XmlReader.Create (new MemoryStream (bytes), settings))
				return FromDocument (reader);
		}
	}
}

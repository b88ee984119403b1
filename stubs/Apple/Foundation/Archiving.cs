// Stand-in for Apple's Foundation archiving: NSCoder keeps keyed values, and NSKeyedArchiver writes an
// object graph of NSCoding objects, arrays and property-list values as property-list data.
using System;
using System.Linq;

namespace Foundation
{
	public partial class NSCoder
	{
		internal NSMutableDictionary Values = new NSMutableDictionary ();

		public void Encode (int val, string key) => Values.Add (new NSString (key), new NSNumber (val));

		public int DecodeInt (string key) => (Values.ObjectForKey (new NSString (key)) as NSNumber)?.Int32Value ?? 0;
	}

	public partial class NSKeyedArchiver
	{
		static readonly NSString classKey = new NSString ("$class");

		/// <summary>
		/// Writes an XML property list in which each NSCoding object becomes a dictionary whose
		/// "$class" holds its .NET type name, not Apple's archive with $objects and $top.
		/// </summary>
		public static NSData ArchivedDataWithRootObject (NSObject root) => NSData.FromArray (PropertyList.ToBytes (Archive (root)));

		static NSObject Archive (NSObject o)
		{
			switch (o) {
			case NSCoding c:
				var coder = new NSKeyedArchiver ();
				coder.Values.Add (classKey, new NSString (c.GetType ().FullName));
				c.EncodeTo (coder);
				return coder.Values;
			case NSArray a: return NSArray.FromNSObjects (a.Items.Select (Archive).ToArray ());
			default: return o;
			}
		}

		internal static NSObject Unarchive (NSObject o)
		{
			if (o is NSArray a) {
				var array = new NSMutableArray ();
				array.AddObjects (a.Items.Select (Unarchive).ToArray ());
				return array;
			}
			if (!(o is NSDictionary d && d.ObjectForKey (classKey) is NSString name))
				return o;
			var type = AppDomain.CurrentDomain.GetAssemblies ().Select (asm => asm.GetType (name)).First (t => t != null);
			return (NSObject)Activator.CreateInstance (type, new NSKeyedUnarchiver { Values = (NSMutableDictionary)d });
		}
	}

	public partial class NSKeyedUnarchiver
	{
		public static NSObject UnarchiveObject (NSData data) => NSKeyedArchiver.Unarchive (PropertyList.FromBytes (data.ToArray ()));
	}
}

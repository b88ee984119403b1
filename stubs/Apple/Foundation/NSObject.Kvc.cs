// Stand-in for Apple's Foundation NSObject: key-value coding by [Export] name, key-value observing,
// main-thread invocation, equality and selector sending to [Action]/[Export] methods.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Foundation
{
	[Flags]
	public enum NSKeyValueObservingOptions : ulong { New = 1, Old = 2, OldNew = 3, Initial = 4, Prior = 8 }

	public partial class NSObservedChange
	{
		/// <summary>
		/// The change dictionary is dropped, so a callback registered through AddObserver(key,
		/// options, action) can't read the kind, new or old values as it can with the binding.
		/// </summary>
		public NSObservedChange (NSDictionary source) { }
	}

	public abstract class NSCoding : NSObject, INSCoding
	{
		public abstract void EncodeTo (NSCoder encoder);
	}

	public partial class NSObject
	{
		sealed class Observation
		{
			internal NSObject Observer;
			internal string KeyPath;
			internal NSKeyValueObservingOptions Options;
			internal IntPtr Context;
			internal Action<NSObservedChange> Callback;
			internal NSObject Old;
		}

		sealed class Remover : IDisposable
		{
			internal Action Action;
			public void Dispose () => Action ();
		}

		static readonly ConcurrentDictionary<(Type, string), MemberInfo> exports = new ConcurrentDictionary<(Type, string), MemberInfo> ();
		List<Observation> observations;

		// The property or method whose [Export] (or [Outlet], [Action]) selector is the given one.
		static MemberInfo FindExport (Type type, string selector) => exports.GetOrAdd ((type, selector), k => {
			for (var t = k.Item1; t != null; t = t.BaseType)
				foreach (var m in t.GetMembers (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((m is PropertyInfo || m is MethodInfo) && m.GetCustomAttributes<ExportAttribute> ().Any (e => (e.Selector ?? m.Name) == k.Item2))
						return m;
			return null;
		});

		internal static NSObject Wrap (object value)
		{
			switch (value) {
			case null: return null;
			case NSObject o: return o;
			case string s: return new NSString (s);
			case bool b: return new NSNumber (b);
			case nint n: return new NSNumber ((long)n);
			case nuint n: return new NSNumber ((long)n);
			case nfloat f: return new NSNumber ((double)f);
			case float or double or decimal: return new NSNumber (Convert.ToDouble (value));
			case IConvertible c when value.GetType ().IsPrimitive: return new NSNumber (c.ToInt64 (null));
			default: return null;
			}
		}

		internal static object Unwrap (NSObject value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value))
				return value;
			if (type == typeof (string))
				return value.ToString ();
			var n = (NSNumber)value;
			if (type == typeof (bool)) return n.BoolValue;
			if (type == typeof (nint)) return (nint)n.Int64Value;
			if (type == typeof (nuint)) return (nuint)n.Int64Value;
			if (type == typeof (nfloat)) return (nfloat)n.DoubleValue;
			return Convert.ChangeType (n.Value, type);
		}

		public static NSObject FromObject (object obj) => Wrap (obj) ?? throw new ArgumentException ("Cannot box " + obj?.GetType ());

		bool TryGetValue (string key, out NSObject value)
		{
			value = null;
			switch (FindExport (GetType (), key)) {
			case PropertyInfo p when p.CanRead: value = Wrap (p.GetValue (this)); return true;
			case MethodInfo m when m.GetParameters ().Length == 0 && m.ReturnType != typeof (void): value = Wrap (m.Invoke (this, null)); return true;
			default: return false;
			}
		}

		public virtual NSObject ValueForKey (NSString key)
		{
			// A missing key throws InvalidOperationException, not the NSUnknownKeyException Apple
			// raises.
			if (!TryGetValue (key, out var value))
				throw new InvalidOperationException ($"[<{GetType ().Name}> valueForUndefinedKey:]: this class is not key value coding-compliant for the key {key}.");
			return value;
		}

		public virtual void SetValueForKey (NSObject value, NSString key)
		{
			string k = key;
			if (FindExport (GetType (), k) is PropertyInfo p && p.CanWrite)
				p.SetValue (this, Unwrap (value, p.PropertyType));
			else if (FindExport (GetType (), "set" + char.ToUpperInvariant (k[0]) + k.Substring (1) + ":") is MethodInfo m)
				m.Invoke (this, new[] { Unwrap (value, m.GetParameters ()[0].ParameterType) });
			else
				throw new InvalidOperationException ($"[<{GetType ().Name}> setValue:forUndefinedKey:]: this class is not key value coding-compliant for the key {key}.");
		}

		#region Key-value observing
		IDisposable Observe (Observation o)
		{
			lock (exports)
				(observations ??= new List<Observation> ()).Add (o);
			return new Remover { Action = () => { lock (exports) observations.Remove (o); } };
		}

		/// <summary>
		/// Initial and Prior are stored but never acted on: nothing is sent at registration or
		/// before a change, as Apple does for them.
		/// </summary>
		public void AddObserver (NSObject observer, string keyPath, NSKeyValueObservingOptions options, IntPtr context)
			=> Observe (new Observation { Observer = observer, KeyPath = keyPath, Options = options, Context = context });

		public IDisposable AddObserver (string key, NSKeyValueObservingOptions options, Action<NSObservedChange> observer)
			=> Observe (new Observation { KeyPath = key, Options = options, Callback = observer });

		public virtual void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) { }

		Observation[] ObserversOf (string key)
		{
			lock (exports)
				return observations?.Where (o => o.KeyPath == key).ToArray () ?? Array.Empty<Observation> ();
		}

		public virtual void WillChangeValue (string forKey)
		{
			foreach (var o in ObserversOf (forKey))
				if ((o.Options & NSKeyValueObservingOptions.Old) != 0)
					TryGetValue (forKey, out o.Old);
		}

		public virtual void DidChangeValue (string forKey)
		{
			foreach (var o in ObserversOf (forKey)) {
				var change = new NSMutableDictionary ();
				change.Add (new NSString ("kind"), new NSNumber (1));
				// A null value is left out, where Apple stores NSNull under new or old.
				if ((o.Options & NSKeyValueObservingOptions.New) != 0 && TryGetValue (forKey, out var now) && now != null)
					change.Add (new NSString ("new"), now);
				if ((o.Options & NSKeyValueObservingOptions.Old) != 0 && o.Old != null)
					change.Add (new NSString ("old"), o.Old);
				if (o.Callback != null)
					o.Callback (new NSObservedChange (change));
				else
					o.Observer.ObserveValue (new NSString (forKey), this, change, o.Context);
			}
		}
		#endregion

		#region Main thread
		public void InvokeOnMainThread (Action action) => NSRunLoop.Main.Invoke (action);

		public void BeginInvokeOnMainThread (Action action) => NSRunLoop.Main.Post (action);

		public void Invoke (Action action, double delay) => NSRunLoop.Main.Post (action, TimeSpan.FromSeconds (delay));
		#endregion

		/// <summary>Stand-in only: sends an Objective-C selector to this object, calling the method whose
		/// [Action] or [Export] selector it is, with the sender when the method takes one. False when none.</summary>
		public bool PerformSelectorStandIn (string selector, NSObject sender)
		{
			if (!(FindExport (GetType (), selector) is MethodInfo m))
				return false;
			m.Invoke (this, m.GetParameters ().Length == 0 ? null : new object[] { sender });
			return true;
		}

		/// <summary>
		/// Any object is copied here, shallowly, with its observers dropped; Apple's copy needs
		/// NSCopying and raises an exception without it.
		/// </summary>
		public virtual NSObject Copy ()
		{
			var copy = (NSObject)MemberwiseClone ();
			copy.observations = null;
			return copy;
		}

		public virtual bool IsEqual (NSObject anObject) => ReferenceEquals (this, anObject);

		public override bool Equals (object obj) => obj is NSObject o && IsEqual (o);

		public override int GetHashCode () => base.GetHashCode ();
	}
}

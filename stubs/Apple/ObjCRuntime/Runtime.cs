// Stand-in for Xamarin's ObjCRuntime Runtime: an object's handle is a number handed out on first request,
// and GetNSObject maps it back to the object.
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using Foundation;

namespace ObjCRuntime
{
	public static class Runtime
	{
		static long lastHandle;
		static readonly ConditionalWeakTable<NSObject, object> handles = new ConditionalWeakTable<NSObject, object> ();
		static readonly ConcurrentDictionary<IntPtr, WeakReference<NSObject>> objects = new ConcurrentDictionary<IntPtr, WeakReference<NSObject>> ();

		// Stand-in only: the handle that stands for the object (what NSObject.Handle gives on a Mac).
		internal static IntPtr HandleOf (NSObject obj) => obj == null ? IntPtr.Zero : (IntPtr)handles.GetValue (obj, o => {
			var handle = (IntPtr)Interlocked.Increment (ref lastHandle);
			objects[handle] = new WeakReference<NSObject> (o);
			return handle;
		});

		public static NSObject GetNSObject (IntPtr ptr) => objects.TryGetValue (ptr, out var r) && r.TryGetTarget (out var o) ? o : null;

		public static T GetNSObject<T> (IntPtr ptr) where T : NSObject => (T)GetNSObject (ptr);
	}
}

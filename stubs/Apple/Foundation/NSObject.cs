// Stand-in for Apple's Foundation NSObject: a plain managed object; members are added in the
// partial declarations beside this file.
using System;

namespace Foundation
{
	public partial class NSObject : IDisposable
	{
		public NSObject () { }
		public NSObject (IntPtr handle) { }

		public virtual void AwakeFromNib () { }

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing) { }
	}

	public partial class NSCoder : NSObject { }
}

// Stand-in for Apple's Foundation: the class list; members are added in partial declarations.
using System;

namespace Foundation
{
	public partial class NSString : NSObject { }
	public partial class NSNumber : NSObject { }
	public partial class NSArray : NSObject { }
	public partial class NSMutableArray : NSArray { }
	public partial class NSDictionary : NSObject { }
	public partial class NSMutableDictionary : NSDictionary { }
	public partial class NSUserDefaults : NSObject { }
	public partial class NSNotification : NSObject { }
	public partial class NSNotificationCenter : NSObject { }
	public partial class NSUrl : NSObject { }
	public partial class NSFileManager : NSObject { }
	public partial class NSData : NSObject { }
	public partial class NSMutableData : NSData { }
	public partial class NSBundle : NSObject { }
	public partial class NSOperation : NSObject { }
	public partial class NSBlockOperation : NSOperation { }
	public partial class NSOperationQueue : NSObject { }
	public partial class NSKeyedArchiver : NSCoder { }
	public partial class NSKeyedUnarchiver : NSCoder { }
	public partial class NSError : NSObject { }
	public partial class NSCharacterSet : NSObject { }
	public partial class NSAttributedString : NSObject { }
	public partial class NSMutableAttributedString : NSAttributedString { }
	public partial class NSThread : NSObject { }
	public partial class NSByteCountFormatter : NSObject { }
	public partial class NSFileAttributes { }
	public partial class NSAppleEventDescriptor : NSObject { }
	public partial class NSAffineTransform : NSObject { }
	public partial class NSIndexSet : NSObject { }
	public partial class NSObservedChange { }
	/// <summary>
	/// Declares no members here; Foundation's INSCoding requires EncodeTo.
	/// </summary>
	public interface INSCoding { }
}

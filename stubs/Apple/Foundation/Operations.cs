// Stand-in for Apple's Foundation run loop, operations, threads and notifications.
// NSRunLoop.Main: Post(action[, delay]) queues work for the main loop from any thread; RunNext() runs one item, waiting
// for due delayed items and for background operations that may still post, and is false once nothing is left; RunUntilIdle() drains.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Foundation
{
	public partial class NSRunLoop : NSObject
	{
		readonly Queue<Action> queue = new Queue<Action> ();
		readonly List<(DateTime Due, long Order, Action Action)> delayed = new List<(DateTime, long, Action)> ();
		long order;
		int background; // background operations not finished yet

		[ThreadStatic] static bool onBackgroundThread;

		public static NSRunLoop Main { get; } = new NSRunLoop ();

		// Every thread but the stand-in's background operation threads counts as the main thread.
		internal static bool IsMainThread => !onBackgroundThread;

		public void Post (Action action) => Post (action, TimeSpan.Zero);

		public void Post (Action action, TimeSpan delay)
		{
			lock (queue) {
				if (delay <= TimeSpan.Zero)
					queue.Enqueue (action);
				else
					delayed.Add ((DateTime.UtcNow + delay, order++, action));
				Monitor.PulseAll (queue);
			}
		}

		public bool RunNext ()
		{
			Action next;
			lock (queue) {
				while (true) {
					var due = delayed.OrderBy (d => d.Due).ThenBy (d => d.Order).FirstOrDefault ();
					if (due.Action != null && due.Due <= DateTime.UtcNow) {
						delayed.Remove (due);
						queue.Enqueue (due.Action);
					}
					if (queue.Count > 0) {
						next = queue.Dequeue ();
						break;
					}
					if (due.Action == null && background == 0)
						return false;
					if (due.Action != null)
						Monitor.Wait (queue, TimeSpan.FromTicks (Math.Max (0, (due.Due - DateTime.UtcNow).Ticks)));
					else
						Monitor.Wait (queue);
				}
			}
			next ();
			return true;
		}

		public void RunUntilIdle ()
		{
			while (RunNext ()) { }
		}

		// Runs the action on the main loop: at once on the main thread, else posted and waited for.
		internal void Invoke (Action action)
		{
			if (IsMainThread) {
				action ();
				return;
			}
			using (var done = new ManualResetEventSlim ()) {
				Post (() => { try { action (); } finally { done.Set (); } });
				done.Wait ();
			}
		}

		// Runs the work on a background thread; the main loop waits for it while nothing else is due.
		internal void RunInBackground (Action work)
		{
			lock (queue)
				background++;
			new Thread (() => {
				onBackgroundThread = true;
				try {
					work ();
				} finally {
					lock (queue) {
						background--;
						Monitor.PulseAll (queue);
					}
				}
			}) { IsBackground = true }.Start ();
		}
	}

	public partial class NSOperation
	{
		readonly List<NSOperation> dependencies = new List<NSOperation> ();
		readonly ManualResetEventSlim finished = new ManualResetEventSlim ();

		internal bool IsFinished => finished.IsSet;

		public void AddDependency (NSOperation op) => dependencies.Add (op);

		internal bool DependenciesFinished => dependencies.All (d => d.IsFinished);

		internal void WaitForDependencies ()
		{
			foreach (var d in dependencies)
				d.finished.Wait ();
		}

		public virtual void Main () { }

		public virtual void Start ()
		{
			try {
				Main ();
			} finally {
				finished.Set ();
			}
		}
	}

	public partial class NSBlockOperation
	{
		Action block;

		public static NSBlockOperation Create (Action method) => new NSBlockOperation { block = method };

		public override void Main () => block ();
	}

	public partial class NSOperationQueue
	{
		// The main queue's operations run on the main loop; other queues run each on its own thread.
		public static NSOperationQueue MainQueue { get; } = new NSOperationQueue ();

		public void AddOperation (NSOperation op)
		{
			if (this == MainQueue && op.DependenciesFinished)
				NSRunLoop.Main.Post (op.Start);
			else if (this == MainQueue)
				NSRunLoop.Main.RunInBackground (() => { op.WaitForDependencies (); NSRunLoop.Main.Post (op.Start); });
			else
				NSRunLoop.Main.RunInBackground (() => { op.WaitForDependencies (); op.Start (); });
		}

		public void AddOperation (Action operation) => AddOperation (NSBlockOperation.Create (operation));
	}

	public partial class NSThread
	{
		public static void SleepFor (double seconds) => Thread.Sleep (TimeSpan.FromSeconds (seconds));
	}

	public partial class NSNotification
	{
		public NSNotification (string name, NSObject obj) { Object = obj; }

		public NSObject Object { get; }
	}

	public partial class NSNotificationCenter
	{
		readonly List<(string Name, NSObject FromObject, Action<NSNotification> Notify, NSObject Token)> observers = new List<(string, NSObject, Action<NSNotification>, NSObject)> ();

		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter ();

		public NSObject AddObserver (NSString aName, Action<NSNotification> notify, NSObject fromObject = null)
		{
			var token = new NSObject ();
			lock (observers)
				observers.Add ((aName, fromObject, notify, token));
			return token;
		}

		public void RemoveObserver (NSObject observer)
		{
			lock (observers)
				observers.RemoveAll (o => o.Token == observer);
		}

		// Observers are called at once on the posting thread, in the order they were added.
		public void PostNotificationName (string aName, NSObject anObject)
		{
			var notification = new NSNotification (aName, anObject);
			Action<NSNotification>[] targets;
			lock (observers)
				targets = observers.Where (o => (o.Name == null || o.Name == aName) && (o.FromObject == null || o.FromObject == anObject)).Select (o => o.Notify).ToArray ();
			foreach (var notify in targets)
				notify (notification);
		}
	}
}

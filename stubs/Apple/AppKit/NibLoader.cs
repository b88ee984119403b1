// Stand-in for Apple's AppKit nib loading: reads NAME.xib (Interface Builder XML, the elements the program's nibs use) from
// the main bundle's resources, creates its objects, connects outlets, actions and bindings, then sends awakeFromNib
// to every object in document order and last to the File's Owner. Re-entrant: a nib object may load its own nib.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	static class NibLoader
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<string, Type> elementClasses = new Dictionary<string, Type> {
			["customView"] = typeof (NSView), ["view"] = typeof (NSView), ["button"] = typeof (NSButton),
			["textField"] = typeof (NSTextField), ["imageView"] = typeof (NSImageView), ["slider"] = typeof (NSSlider),
			["popUpButton"] = typeof (NSPopUpButton), ["box"] = typeof (NSBox), ["scrollView"] = typeof (NSScrollView),
			["clipView"] = typeof (NSClipView), ["collectionView"] = typeof (NSCollectionView),
			["window"] = typeof (NSWindow), ["menu"] = typeof (NSMenu),
			["menuItem"] = typeof (NSMenuItem), ["toolbar"] = typeof (NSToolbar), ["toolbarItem"] = typeof (NSToolbarItem),
			["arrayController"] = typeof (NSArrayController), ["customObject"] = typeof (NSObject),
			["collectionViewItem"] = typeof (NSCollectionViewItem),
		};
		static Dictionary<string, Type> registered;

		sealed class Nib
		{
			internal NSObject Owner;
			internal readonly Dictionary<string, NSObject> Objects = new Dictionary<string, NSObject> ();
			internal readonly List<NSObject> Created = new List<NSObject> ();
			internal readonly List<(XElement Element, NSObject Object)> Connected = new List<(XElement, NSObject)> ();
		}

		internal static void Load (string name, NSObject owner)
		{
			// Reads the Interface Builder XML source itself; AppKit loads the compiled nib that is
			// built from it.
			var path = Path.Combine (NSBundle.MainBundle.ResourcePath, name + ".xib");
			if (!File.Exists (path))
				throw new InvalidOperationException ($"Could not load the nib '{name}': {path} does not exist");
			var nib = new Nib { Owner = owner };
			foreach (var e in XDocument.Load (path).Root.Element ("objects").Elements ())
				Build (nib, e);
			foreach (var (e, obj) in nib.Connected)
				Connect (nib, e, obj);
			foreach (var obj in nib.Created)
				obj.AwakeFromNib ();
			owner?.AwakeFromNib ();
		}

		#region Objects
		static NSObject Build (Nib nib, XElement e)
		{
			var id = (string)e.Attribute ("id");
			NSObject obj;
			switch (id) {
			case "-2": obj = nib.Owner; break;
			case "-1": obj = null; break;
			case "-3": obj = NSApplication.SharedApplication; break;
			default:
				var type = ClassOf (e);
				if (type == null)
					return null;
				obj = Construct (type);
				nib.Created.Add (obj);
				break;
			}
			if (id != null)
				nib.Objects [id] = obj;
			if (obj == null)
				return null;
			if (e.Element ("connections") != null)
				nib.Connected.Add ((e, obj));
			Configure (obj, e);
			foreach (var c in e.Elements ())
				switch (c.Name.LocalName) {
				case "subviews":
					foreach (var s in c.Elements ())
						if (Build (nib, s) is NSView v)
							((NSView)obj).AddSubview (v);
					break;
				case "items":
					foreach (var s in c.Elements ())
						if (Build (nib, s) is NSMenuItem item)
							((NSMenu)obj).AddItem (item);
					break;
				case "constraints":
					foreach (var s in c.Elements ())
						((NSView)obj).AddConstraint (Constraint (nib, s, (NSView)obj));
					break;
				case "allowedToolbarItems":
					foreach (var s in c.Elements ())
						if (Build (nib, s) is NSToolbarItem item && e.Element ("defaultToolbarItems") == null)
							((NSToolbar)obj).AddItem (item);
					break;
				case "defaultToolbarItems":
					foreach (var s in c.Elements ())
						((NSToolbar)obj).AddItem ((NSToolbarItem)Get (nib, (string)s.Attribute ("reference")));
					break;
				case "rect": case "connections": case "userDefinedRuntimeAttributes":
					break;
				default:
					if (c.Name.LocalName.EndsWith ("Cell") && obj is NSControl control)
						ConfigureCell (control, c);
					else if ((string)c.Attribute ("key") is string key && Build (nib, c) is NSObject child)
						Attach (obj, key, child);
					break;
				}
			foreach (var a in e.Elements ("userDefinedRuntimeAttributes").Elements ())
				obj.SetValueForKey (RuntimeValue (a), new NSString ((string)a.Attribute ("keyPath")));
			return obj;
		}

		static NSObject Get (Nib nib, string id)
			=> nib.Objects.TryGetValue (id ?? "", out var obj) ? obj : throw new InvalidOperationException ($"The nib has no object with id '{id}'");

		static Type ClassOf (XElement e)
		{
			var name = (string)e.Attribute ("customClass");
			if (name != null) {
				var type = Registered (name) ?? typeof (NSObject).Assembly.GetType ("AppKit." + name) ?? typeof (NSObject).Assembly.GetType ("Foundation." + name);
				if (type != null)
					return type;
				Console.Error.WriteLine ($"Unknown class {name} in Interface Builder file.");
			}
			return elementClasses.TryGetValue (e.Name.LocalName, out var t) ? t : null;
		}

		// the class whose [Register] name it is, in the assemblies built on this one: those loaded and those beside
		// the program (a test's program may not be loaded yet), looked through once
		static Type Registered (string name)
		{
			lock (elementClasses) {
				if (registered == null) {
					var assemblies = new Dictionary<string, Assembly> ();
					foreach (var a in AppDomain.CurrentDomain.GetAssemblies ().Where (a => !a.IsDynamic))
						assemblies.TryAdd (a.GetName ().Name, a);
					foreach (var file in Directory.GetFiles (AppContext.BaseDirectory, "*.dll"))
						if (!assemblies.ContainsKey (Path.GetFileNameWithoutExtension (file)))
							try { assemblies [Path.GetFileNameWithoutExtension (file)] = Assembly.Load (AssemblyName.GetAssemblyName (file)); } catch (Exception) { }
					registered = new Dictionary<string, Type> ();
					foreach (var a in assemblies.Values.Where (a => a.GetReferencedAssemblies ().Any (r => r.Name == typeof (NSObject).Assembly.GetName ().Name)))
						foreach (var t in Types (a))
							if (typeof (NSObject).IsAssignableFrom (t) && t.GetCustomAttribute<RegisterAttribute> (false) is RegisterAttribute r)
								registered.TryAdd (r.Name ?? t.Name, t);
				}
				return registered.TryGetValue (name, out var type) ? type : null;
			}
		}

		static IEnumerable<Type> Types (Assembly a)
		{
			try {
				return a.GetTypes ();
			} catch (ReflectionTypeLoadException x) {
				return x.Types.Where (t => t != null);
			}
		}

		// the (NSCoder) constructor, else (IntPtr), else ()
		static NSObject Construct (Type type)
		{
			// Any class with an (NSCoder) constructor gets it, custom objects included; AppKit
			// creates custom objects with init and decodes archived views and controls with
			// initWithCoder:.
			var ctor = type.GetConstructor (Declared & ~BindingFlags.DeclaredOnly, null, new [] { typeof (NSCoder) }, null);
			// The coder passed here is null; AppKit passes an unarchiver that holds the object's
			// archived state.
			object [] args = { null };
			if (ctor == null) {
				ctor = type.GetConstructor (Declared & ~BindingFlags.DeclaredOnly, null, new [] { typeof (IntPtr) }, null);
				args [0] = IntPtr.Zero;
			}
			if (ctor == null) {
				ctor = type.GetConstructor (Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				args = null;
			}
			if (ctor == null)
				throw new InvalidOperationException ($"The nib cannot create a {type}: it has no (NSCoder), (IntPtr) or () constructor");
			try {
				return (NSObject)ctor.Invoke (args);
			} catch (TargetInvocationException x) {
				ExceptionDispatchInfo.Capture (x.InnerException).Throw ();
				throw;
			}
		}

		/// <summary>
		/// Only frames, titles, the hidden flag and key equivalents are read here; AppKit restores
		/// every archived property of the object.
		/// </summary>
		static void Configure (NSObject obj, XElement e)
		{
			string title = (string)e.Attribute ("title"), hidden = (string)e.Attribute ("hidden");
			switch (obj) {
			case NSWindow w:
				if (Rect (e, "contentRect") is CGRect r)
					w.SetFrame (r, false);
				if (title != null)
					w.Title = title;
				break;
			case NSView v:
				if (Rect (e, "frame") is CGRect f)
					v.Frame = f;
				if (hidden == "YES")
					v.Hidden = true;
				break;
			case NSMenu m:
				if (title != null)
					m.Title = title;
				break;
			case NSMenuItem mi:
				if (title != null)
					mi.Title = title;
				mi.Hidden = hidden == "YES";
				if ((string)e.Attribute ("keyEquivalent") is string k)
					mi.KeyEquivalent = k;
				break;
			}
		}

		static CGRect? Rect (XElement e, string key)
		{
			var r = e.Elements ("rect").FirstOrDefault (x => (string)x.Attribute ("key") == key);
			if (r == null)
				return null;
			return new CGRect (Number (r, "x"), Number (r, "y"), Number (r, "width"), Number (r, "height"));
		}

		static double Number (XElement e, string name, double otherwise = 0)
			=> (string)e.Attribute (name) is string s ? double.Parse (s, CultureInfo.InvariantCulture) : otherwise;

		// a cell's title/state/values go to its control
		static void ConfigureCell (NSControl control, XElement cell)
		{
			switch (control) {
			// A pop-up button's cell is not read here; in AppKit the cell holds the button's menu
			// and selected item.
			case NSPopUpButton _:
				break;
			case NSButton b:
				if ((string)cell.Attribute ("title") is string t)
					b.Title = t;
				if ((string)cell.Attribute ("state") == "on")
					b.State = NSCellStateValue.On;
				// as Interface Builder sets the button type: check boxes and buttons whose behavior shows
				// their state (toggle, on/off, push on/push off) keep a state that a click flips
				var type = (string)cell.Attribute ("type");
				var behavior = cell.Element ("behavior");
				if (type == "check")
					b.SetButtonType (NSButtonType.Switch);
				else if (behavior != null && new [] { "changeContents", "changeBackground", "changeGray" }.Any (a => (string)behavior.Attribute (a) == "YES"))
					b.SetButtonType (NSButtonType.Toggle);
				break;
			case NSTextField tf:
				if ((string)cell.Attribute ("title") is string text)
					tf.StringValue = text;
				tf.Editable = (string)cell.Attribute ("editable") == "YES";
				tf.Selectable = (string)cell.Attribute ("selectable") == "YES";
				break;
			case NSSlider s:
				s.MinValue = Number (cell, "minValue", s.MinValue);
				s.MaxValue = Number (cell, "maxValue", s.MaxValue);
				s.DoubleValue = Number (cell, "doubleValue", s.DoubleValue);
				break;
			}
		}

		static void Attach (NSObject parent, string key, NSObject child)
		{
			// Children under any other key are built and then left unattached here; AppKit sets
			// each archived relationship.
			switch (parent, key) {
			case (NSWindow w, "contentView"): w.ContentView = (NSView)child; break;
			case (NSWindow w, "toolbar"): w.Toolbar = (NSToolbar)child; break;
			case (NSScrollView s, "contentView"): s.ContentView = (NSClipView)child; break;
			case (NSScrollView s, "documentView"): s.DocumentView = (NSView)child; break;
			case (NSPopUpButton p, "menu"): p.Menu = (NSMenu)child; break;
			}
		}

		// <constraint> in a view's <constraints>: firstItem defaults to that view; no secondItem is a constant size
		static NSLayoutConstraint Constraint (Nib nib, XElement e, NSView view)
		{
			var first = (string)e.Attribute ("firstItem") is string f ? Get (nib, f) : view;
			var second = (string)e.Attribute ("secondItem") is string s ? Get (nib, s) : null;
			var relation = (string)e.Attribute ("relation") is string r ? Enum.Parse<NSLayoutRelation> (r, true) : NSLayoutRelation.Equal;
			var c = NSLayoutConstraint.Create (first, Attribute (e, "firstAttribute"), relation, second, Attribute (e, "secondAttribute"),
				(nfloat)Number (e, "multiplier", second == null ? 0 : 1), (nfloat)Number (e, "constant"));
			if ((string)e.Attribute ("id") is string id)
				nib.Objects [id] = c;
			return c;
		}

		static NSLayoutAttribute Attribute (XElement e, string name)
			=> (string)e.Attribute (name) is string a ? Enum.Parse<NSLayoutAttribute> (a, true) : NSLayoutAttribute.NoAttribute;

		static NSObject RuntimeValue (XElement a)
		{
			var value = (string)a.Attribute ("value");
			switch ((string)a.Attribute ("type")) {
			case "image": return new NSImage (value);
			default: return new NSString (value ?? "");
			}
		}
		#endregion

		#region Connections
		static void Connect (Nib nib, XElement e, NSObject obj)
		{
			foreach (var c in e.Element ("connections").Elements ()) {
				var destination = (string)c.Attribute ("destination") ?? (string)c.Attribute ("target");
				switch (c.Name.LocalName) {
				case "outlet" when obj is NSCollectionView cv && (string)c.Attribute ("property") == "itemPrototype":
					SetItemPrototype (nib, cv, ElementWithId (e, destination));
					break;
				case "outlet":
					SetOutlet (obj, (string)c.Attribute ("property"), Get (nib, destination));
					break;
				case "action":
					var selector = (string)c.Attribute ("selector");
					// The First Responder target is fixed here once, at load; AppKit leaves such
					// an action's target nil and searches the responder chain each time the action
					// is sent.
					var target = destination == "-1" ? FirstResponder (selector) : Get (nib, destination);
					SetAction (obj, target, new Selector (selector));
					break;
				case "binding":
					Bind (nib, c, obj, Get (nib, destination));
					break;
				}
			}
		}

		// the property named by [Outlet]/[Export] or by its own name (then ignoring case), most derived
		// first, skipping read-only ones (a subclass's typed `new Window { get; }` leaves the base one)
		static void SetOutlet (NSObject obj, string name, NSObject value)
		{
			var props = new List<PropertyInfo> ();
			for (var t = obj.GetType (); t != null; t = t.BaseType)
				props.AddRange (t.GetProperties (Declared).Where (p => p.GetSetMethod (true) != null && p.GetIndexParameters ().Length == 0));
			// The case-insensitive match belongs to this stub; AppKit's key-value coding takes the
			// key as spelled, apart from capitalising its first letter in a setter name.
			var prop = props.FirstOrDefault (p => p.GetCustomAttribute<ExportAttribute> ()?.Selector == name)
				?? props.FirstOrDefault (p => p.Name == name)
				?? props.FirstOrDefault (p => string.Equals (p.Name, name, StringComparison.OrdinalIgnoreCase))
				?? throw new InvalidOperationException ($"[<{obj.GetType ().Name}> setValue:forUndefinedKey:]: this class is not key value coding-compliant for the key {name}.");
			if (value != null && !prop.PropertyType.IsInstanceOfType (value))
				throw new InvalidOperationException ($"Outlet {name} of {obj.GetType ().Name} is a {prop.PropertyType.Name}; the nib connects a {value.GetType ().Name}");
			prop.SetValue (obj, value);
		}

		// First Responder: the application's delegate when it has the action, else the application
		static NSObject FirstResponder (string selector)
		{
			var app = NSApplication.SharedApplication;
			// The delegate is asked before the application here; in AppKit's responder chain the
			// application comes before its delegate.
			return app.Delegate != null && HasAction (app.Delegate, selector) ? app.Delegate : HasAction (app, selector) ? app : null;
		}

		static bool HasAction (NSObject obj, string selector)
		{
			for (var t = obj.GetType (); t != null; t = t.BaseType)
				if (t.GetMethods (Declared).Any (m => m.GetCustomAttribute<ExportAttribute> () is ExportAttribute x && (x.Selector ?? m.Name) == selector))
					return true;
			return false;
		}

		static void SetAction (NSObject obj, NSObject target, Selector action)
		{
			switch (obj) {
			case NSControl c: c.Target = target; c.Action = action; break;
			case NSMenuItem m: m.Target = target; m.Action = action; break;
			}
		}

		// A collection view's content and selectionIndexes follow its array controller. A control's target binding
		// (with its argument binding) makes a click send the binding's NSSelectorName to the target key path's value,
		// with the argument key path's value, both read at the click. Bindings that only display need nothing here.
		static void Bind (Nib nib, XElement c, NSObject obj, NSObject to)
		{
			var binding = (string)c.Attribute ("name");
			if (obj is NSCollectionView cv && to is NSArrayController ac && (binding == "content" || binding == "selectionIndexes"))
				cv.BoundController = ac;
			else if (obj is NSControl control && binding == "target") {
				var selector = c.Descendants ("string").FirstOrDefault (s => (string)s.Attribute ("key") == "NSSelectorName")?.Value;
				var argument = c.Parent.Elements ("binding").FirstOrDefault (b => (string)b.Attribute ("name") == "argument");
				var argumentFrom = argument == null ? null : Get (nib, (string)argument.Attribute ("destination"));
				control.Activated += (sender, e) => ValueAt (to, (string)c.Attribute ("keyPath"))?.PerformSelectorStandIn (selector,
					argument == null ? control : ValueAt (argumentFrom, (string)argument.Attribute ("keyPath")));
			}
		}

		static NSObject ValueAt (NSObject obj, string keyPath)
			=> keyPath.Split ('.').Aggregate (obj, (o, key) => o?.ValueForKey (new NSString (key)));

		static XElement ElementWithId (XElement e, string id)
			=> e.Document.Descendants ().FirstOrDefault (x => (string)x.Attribute ("id") == id) ?? throw new InvalidOperationException ($"The nib has no object with id '{id}'");

		// A collection view's item prototype: each item the collection view makes gets the prototype's view built
		// anew from the nib, connected and awoken as the nib's own objects are, with the item as that id.
		static void SetItemPrototype (Nib nib, NSCollectionView cv, XElement item)
		{
			var view = ElementWithId (item, (string)item.Element ("connections").Elements ("outlet").First (o => (string)o.Attribute ("property") == "view").Attribute ("destination"));
			cv.MakeItem = represented => {
				var copy = new Nib { Owner = nib.Owner };
				foreach (var o in nib.Objects)
					copy.Objects [o.Key] = o.Value;
				var newItem = new NSCollectionViewItem { RepresentedObject = represented };
				copy.Objects [(string)item.Attribute ("id")] = newItem;
				newItem.View = (NSView)Build (copy, view);
				foreach (var (e, obj) in copy.Connected)
					Connect (copy, e, obj);
				foreach (var obj in copy.Created)
					obj.AwakeFromNib ();
				return newItem;
			};
		}
		#endregion
	}
}

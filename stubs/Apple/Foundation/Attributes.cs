// Stand-in for Xamarin.Mac's Foundation registration attributes: the nib loader and KVC read them.
using System;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) { Name = name; }
		public string Name { get; set; }
	}

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute () { }
		/// <summary>
		/// The binding also has an overload that takes an ArgumentSemantic with the selector; that
		/// overload is missing here.
		/// </summary>
		public ExportAttribute (string selector) { Selector = selector; }
		public string Selector { get; set; }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public sealed class OutletAttribute : ExportAttribute
	{
		public OutletAttribute () { }
		public OutletAttribute (string name) : base (name) { }
	}

	[AttributeUsage (AttributeTargets.Method)]
	public sealed class ActionAttribute : ExportAttribute
	{
		public ActionAttribute (string selector) : base (selector) { }
	}
}

/*
 * Entry point: initializes AppKit, then runs the Cocoa event loop.
 */
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	static class MainClass
	{
		static void Main (string[] args)
		{
			NSApplication.Init();
			NSApplication.Main(args);
		}
	}
}

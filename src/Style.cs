/*
 * Holds an image width, height and color, set once in the constructor and exposed only through
 * getters, for SVG rendering.
 */
using AppKit;

namespace PhotoEraser.Mac
{
	public class Style
	{
		private int _width;
		private int _height;
		private NSColor _color;

		/// <summary>
		/// Shared menu preset: 100 by 100 in light gray.
		/// </summary>
		public static Style STYLE_MENU_STYLE = new Style(100,100,NSColor.LightGray);

		public Style (int imageWidth, int imageHeight, NSColor imageColor)
		{
			_width = imageWidth;
			_height = imageHeight;
			_color = imageColor;
		}//init Style.

		public int Width {
			get {
				return this._width;
			}
		}

		public int Height {
			get {
				return this._height;
			}
		}

		public NSColor Color {
			get {
				return this._color;
			}
		}
	}//class Style.


}

using System;
using System.Drawing;
using System.Collections;

namespace TalteLin.Halfling.Gui {

	/// <summary>List item that holds a color and shows its name on that color.</summary>
	public class ColorItem: ListItem {
		private Color col;

		/// <summary>Creates new ColorItem.</summary>
		public ColorItem(GuiSettings gs, Color col): base(gs) {
			this.col = col;
			
			// set text and color on renderers
			foreach(Text.TextRenderer tr in this.tr) {
				// Every state's renderer gets the color as background and its name as text.
				tr.BackColor = col;
				tr.Text = col.Name;
			}
		}

		/// <summary>Gets the color held by this ColorItem.</summary>
		/// <value>Color held by this ColorItem.</value>
		public Color Color {
			get {
				return col;
			}
		}

		/// <summary>Generates an array of ColorItems containing all the pre-defined colors.</summary>
		/// <param name="includeTransparent">Include colors that are not fully opaque?</param>
		/// <returns>An array of ColorItems for all system colors.</returns>
		public static ColorItem[] GenerateColorItems(GuiSettings gs, bool includeTransparent) {
			ArrayList list = new ArrayList();

			// get all colors
			foreach(int i in Enum.GetValues(typeof(KnownColor))) {
				Color col = Color.FromKnownColor((KnownColor)i);

				// An alpha of 255 means fully opaque; other known colors are kept only when asked
				// for.
				if(includeTransparent || col.A == 255) {
					list.Add(new ColorItem(gs, col));
				}
			}

			return (ColorItem[])list.ToArray(typeof(ColorItem));
		}

		/// <summary>Generates an array of ColorItems from an array of colors.</summary>
		/// <param name="colors">Colors to wrap with ColorItems.</param>
		/// <returns>An array of ColorItems containing the specified colors.</returns>
		public static ColorItem[] GenerateColorItems(GuiSettings gs, params Color[] colors) {
			ArrayList list = new ArrayList();

			// get all colors
			foreach(Color col in colors) {
				list.Add(new ColorItem(gs, col));
			}

			return (ColorItem[])list.ToArray(typeof(ColorItem));
		}

		/// <summary>Selects the ColorItem that holds the specified color in the specified ListBox.</summary>
		/// <param name="lb">ListBox to search.</param>
		/// <param name="col">Color to search for.</param>
		public static void SelectColor(ListBox lb, Color col) {
			// Assumes every item in the list is a ColorItem; the cast fails otherwise. The first
			// match wins.
			foreach(ColorItem i in lb) {
				if(i.Color == col) {
					i.Select(); // select and exit
					return;
				}
			}

			// report error
			throw new HalflingException(lb, "Unable to find item of appropriate color.");
		}
	}
}

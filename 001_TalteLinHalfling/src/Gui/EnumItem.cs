using System;

namespace TalteLin.Halfling.Gui {
	/// <summary>
	/// List item that shows an enum value's name and keeps the value.
	/// </summary>
	public class EnumItem: ListItem {
		protected Enum val;

		public EnumItem(GuiSettings gs, Enum val): base(gs) {
			this.val   = val;
			this.Text = val.ToString();
		}

		public Enum EnumValue {
			get {
				return val;
			}
		}

		/// <summary>Creates and array of EnumItems from an enum type for use as a selector.</summary>
		/// <param name="enumType">Enum type to create items for.</param>
		/// <returns>Generated selection item array.</returns>
		public static EnumItem[] GenerateEnumItems(GuiSettings gs, Type enumType) {
			// One item per value returned by Enum.GetValues, in the order it returns them.
			Array values = Enum.GetValues(enumType);
			EnumItem[] items = new EnumItem[values.Length];
			
			for(int i = 0; i < values.Length; ++i) {
				items[i] = new EnumItem(gs, (Enum)values.GetValue(i));
			}
			return items;
		}
	}
}

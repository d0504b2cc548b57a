namespace TalteLin.Halfling.Gui {
	/// <summary>Handles an event of a Gui.</summary>
	public delegate void GuiDelegate(IGui gui);

	/// <summary>Handles an event of a ListBox.</summary>
	public delegate void ListBoxDelegate(ListBox listBox);

	/// <summary>Handles an event of an ItemGroup.</summary>
	public delegate void ItemGroupDelegate(ItemGroup itemGroup);

	/// <summary>Handles an event of a Frame.</summary>
	public delegate void FrameDelegate(Frame frame);

	/// <summary>Handles an event of a Form.</summary>
	public delegate void FormDelegate(Form form);

	/// <summary>Handles an event of a Form; returns whether the Form may go on.</summary>
	public delegate bool FormRetBoolDelegate(Form form);

	/// <summary>Handles an event of a Scrollbar.</summary>
	public delegate void ScrollbarDelegate(Scrollbar scrollbar);

	/// <summary>Returns the text to show for a value.</summary>
	public delegate string TextCallbackDelegate(int val);
}

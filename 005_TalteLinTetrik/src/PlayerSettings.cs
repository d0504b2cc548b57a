/*
 * Builds a form for configuring one player slot through four label-and-dropdown rows: player type,
 * color, input device and difficulty. The constructor creates each row, hands each dropdown's list
 * box to the new-game menu, and preselects the initial values, throwing on enum values it does not
 * handle. Changing the type changes which dropdowns accept input. AddToGame later reads the
 * current selections and adds a human or computer player to a Game, or adds nothing when the slot
 * is closed.
 */
using System.Drawing;
using TalteLin.Halfling;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Gui;

namespace TalteLin.Tetrik
{
	internal class PlayerSettings : Form
	{
		/// <summary>
		/// Palette offered in the color dropdown; the constructor turns each entry into a color
		/// item and selects the one matching initColor.
		/// </summary>
		readonly Color[] colors = { Color.Red, Color.Blue, Color.Yellow, Color.Green, Color.Orange, Color.Purple, Color.Cyan, Color.Pink };
		App app;
		NewGameMenu menu;
		Team team;
		string name;
		InputMethodSetting input;

		Label typeLabel;
		ListDropper typeDropper;
		ListBox typeList;
		ListItem typeHumanItem;
		ListItem typeComputerItem;
		ListItem typeClosedItem;

		Label colorLabel;
		ColorListDropper colorDropper;
		ListBox colorList;

		Label inputLabel;
		ListDropper inputDropper;
		ListBox inputList;
		ListItem inputKeyboardItem;
		ListItem inputMouseItem;

		Label diffLabel;
		ListDropper diffDropper;
		ListBox diffList;
		ListItem diffEasyItem;
		ListItem diffNormalItem;
		ListItem diffHardItem;

		/// <summary>
		/// When mandatory is true, the Closed choice is left out of the type list, so the slot
		/// cannot be switched to closed from the dropdown.
		/// </summary>
		public PlayerSettings(App app, NewGameMenu menu, Team team, bool mandatory,
			string initName, Color initColor, PlayerTypeSetting initType,
			InputMethodSetting initInput, DifficultySetting initDiff) : base(app.GuiFormSettings)
		{
			this.app = app;
			this.menu = menu;
			this.team = team;
			this.name = initName;
			this.input = initInput;
			// The caption uses the localized format string with the initial name as argument 0 and
			// the team as argument 1.
			Text = string.Format(app.Strings.PlayerSettings.CaptionFormat, initName, team);

			UseAbsoluteBorderSize = true;
			typeLabel = new Label(app.GuiSettings);
			// Rows sit 150 units apart vertically (y 25, 175, 325, 475); each label starts at x 25
			// and its dropper at x 325 on the same row.
			typeLabel.Position = new RectF(25, 25, 325, 125);
			typeLabel.TextRenderer.Text = app.Strings.PlayerSettings.Type;
			AddChild(typeLabel);
			typeDropper = new ListDropper(app.GuiSettings);
			typeDropper.Position = new RectF(325, 25, 625, 125);
			typeDropper.UseAbsoluteBorderSize = true;
			AddChild(typeDropper);

			// The list box is not a child of this form: the dropper only references it through
			// TargetListBox, and the menu receives it via AddGui.
			typeList = new ListBox(app.GuiModeListSettings);
			typeList.UseAbsoluteBorderSize = true;
			typeList.UseAbsoluteCoordinates = true;
			typeList.UseAbsoluteScrollbarCoordinates = true;
			typeList.DrawFlags = DrawFlags.All;
			typeList.AutoShrink = true;
			typeDropper.TargetListBox = typeList;
			menu.AddGui(typeList);

			typeHumanItem = new ListItem(app.GuiSettings);
			typeHumanItem.Text = app.Strings.PlayerSettings.Human;
			typeHumanItem.DrawFlags = DrawFlags.Border;
			typeList.AddItem(typeHumanItem);
			typeComputerItem = new ListItem(app.GuiSettings);
			typeComputerItem.Text = app.Strings.PlayerSettings.Computer;
			typeComputerItem.DrawFlags = DrawFlags.Border;
			typeList.AddItem(typeComputerItem);
			// Created even when it is not added to the list, because AddToGame, IsInGame and
			// onTypeChanged read its Selected state and would hit a null field otherwise.
			typeClosedItem = new ListItem(app.GuiSettings);
			typeClosedItem.Text = app.Strings.PlayerSettings.Closed;
			typeClosedItem.DrawFlags = DrawFlags.Border;
			if (!mandatory) {
				typeList.AddItem(typeClosedItem);
			}
			// Preselects the initial type; the default branch catches integer values cast to the
			// enum that match no declared member.
			switch (initType) {
				case PlayerTypeSetting.Human: typeHumanItem.Select(); break;
				case PlayerTypeSetting.Computer: typeComputerItem.Select(); break;
				case PlayerTypeSetting.Closed: typeClosedItem.Select(); break;
				default: throw new HalflingException(this, "Unrecognized PlayerTypeSetting: \"" + initType + "\".");
			}

			colorLabel = new Label(app.GuiSettings);
			colorLabel.Position = new RectF(25, 175, 325, 125);
			colorLabel.TextRenderer.Text = app.Strings.PlayerSettings.Color;
			AddChild(colorLabel);
			colorDropper = new ColorListDropper(app.GuiSettings);
			colorDropper.Position = new RectF(325, 175, 625, 125);
			colorDropper.UseAbsoluteBorderSize = true;
			AddChild(colorDropper);

			colorList = new ListBox(app.GuiModeListSettings);
			colorList.UseAbsoluteBorderSize = true;
			colorList.UseAbsoluteItemCoordinates = true;
			colorList.UseAbsoluteScrollbarCoordinates = true;
			colorList.DrawFlags = DrawFlags.All;
			colorList.AutoShrink = true;
			// The color list holds one generated item per palette entry, in palette order;
			// SelectColor then marks the entry for initColor.
			colorList.AddItems(ColorItem.GenerateColorItems(app.GuiSettings, colors));
			ColorItem.SelectColor(colorList, initColor);
			colorDropper.TargetListBox = colorList;
			menu.AddGui(colorList);

			inputLabel = new Label(app.GuiSettings);
			inputLabel.Position = new RectF(25, 325, 325, 125);
			inputLabel.TextRenderer.Text = app.Strings.PlayerSettings.Input;
			AddChild(inputLabel);
			inputDropper = new ListDropper(app.GuiSettings);
			inputDropper.Position = new RectF(325, 325, 625, 125);
			inputDropper.UseAbsoluteBorderSize = true;
			AddChild(inputDropper);

			inputList = new ListBox(app.GuiModeListSettings);
			inputList.UseAbsoluteBorderSize = true;
			inputList.UseAbsoluteCoordinates = true;
			inputList.UseAbsoluteScrollbarCoordinates = true;
			inputList.DrawFlags = DrawFlags.All;
			inputList.AutoShrink = true;
			inputDropper.TargetListBox = inputList;
			menu.AddGui(inputList);
			inputKeyboardItem = new ListItem(app.GuiSettings);
			inputKeyboardItem.Text = app.Strings.PlayerSettings.Keyboard;
			inputKeyboardItem.DrawFlags = DrawFlags.Border;
			inputList.AddItem(inputKeyboardItem);
			inputMouseItem = new ListItem(app.GuiSettings);
			inputMouseItem.Text = app.Strings.PlayerSettings.Mouse;
			inputMouseItem.DrawFlags = DrawFlags.Border;
			inputList.AddItem(inputMouseItem);
			switch (initInput) {
				case InputMethodSetting.Keyboard: inputKeyboardItem.Select(); break;
				case InputMethodSetting.Mouse: inputMouseItem.Select(); break;
				default: throw new HalflingException(this, "Unrecognized InputMethodSetting: \"" + initInput + "\".");
			}

			diffLabel = new Label(app.GuiSettings);
			diffLabel.Position = new RectF(25, 475, 325, 125);
			diffLabel.TextRenderer.Text = app.Strings.PlayerSettings.Difficulty;
			AddChild(diffLabel);
			diffDropper = new ListDropper(app.GuiSettings);
			diffDropper.Position = new RectF(325, 475, 625, 125);
			diffDropper.UseAbsoluteBorderSize = true;
			AddChild(diffDropper);

			diffList = new ListBox(app.GuiModeListSettings);
			diffList.UseAbsoluteBorderSize = true;
			diffList.UseAbsoluteCoordinates = true;
			diffList.UseAbsoluteScrollbarCoordinates = true;
			diffList.DrawFlags = DrawFlags.All;
			diffList.AutoShrink = true;
			diffDropper.TargetListBox = diffList;
			menu.AddGui(diffList);
			diffEasyItem = new ListItem(app.GuiSettings);
			diffEasyItem.Text = app.Strings.PlayerSettings.Easy;
			diffEasyItem.DrawFlags = DrawFlags.Border;
			diffList.AddItem(diffEasyItem);
			diffNormalItem = new ListItem(app.GuiSettings);
			diffNormalItem.Text = app.Strings.PlayerSettings.Normal;
			diffNormalItem.DrawFlags = DrawFlags.Border;
			diffList.AddItem(diffNormalItem);
			diffHardItem = new ListItem(app.GuiSettings);
			diffHardItem.Text = app.Strings.PlayerSettings.Hard;
			diffHardItem.DrawFlags = DrawFlags.Border;
			diffList.AddItem(diffHardItem);
			switch (initDiff) {
				case DifficultySetting.Easy: diffEasyItem.Select(); break;
				case DifficultySetting.Normal: diffNormalItem.Select(); break;
				case DifficultySetting.Hard: diffHardItem.Select(); break;
				default: throw new HalflingException(this, "Unrecognized DifficultySetting: \"" + initDiff + "\".");
			}

			// Subscribing last keeps the earlier Select calls from reaching the handler before the
			// color, input and difficulty droppers exist; the direct call below then applies the
			// dropper modes for the preselected type.
			typeList.SelectionChanged += onTypeChanged;
			onTypeChanged(typeList);
		}

		/// <summary>
		/// Turns the current selections into a player and registers it with g.PlayerManager,
		/// passing initColumn through unchanged. For example, Computer with Hard builds an AIPlayer
		/// from g.Rules.AIHard and the chosen color, while Human with Mouse builds a HumanPlayer
		/// driven by a new Mouse for g.
		/// </summary>
		public void AddToGame(Game g, int initColumn)
		{
			// A closed slot adds no player and returns before reading the other selections.
			if (typeClosedItem.Selected) {
				return;
			}
			Player player;
			if (typeHumanItem.Selected) {
				InputMethod inputMethod;
				if (inputKeyboardItem.Selected) {
					inputMethod = new Keyboard(g);
				} else if (inputMouseItem.Selected) {
					inputMethod = new Mouse(g);
				} else {
					throw new HalflingException(this, "Unknown input type.");
				}
				// The color is taken from the first entry in the color list's selection, which
				// this code expects to exist and to be a ColorItem.
				player = new HumanPlayer(g, ((ColorItem) colorList.SelectedItems[0]).Color, team, initColumn, inputMethod);
			} else if (typeComputerItem.Selected) {
				AIData aiData;
				// For computer players only the difficulty matters, mapping to one of the three
				// AIData sets on g.Rules; the input selection is ignored.
				if (diffEasyItem.Selected) {
					aiData = g.Rules.AIEasy;
				} else if (diffNormalItem.Selected) {
					aiData = g.Rules.AINormal;
				} else if (diffHardItem.Selected) {
					aiData = g.Rules.AIHard;
				} else {
					throw new HalflingException(this, "Unknown difficulty setting.");
				}
				player = new AIPlayer(g, ((ColorItem) colorList.SelectedItems[0]).Color, team, initColumn, aiData);
			} else {
				throw new HalflingException(this, "Unknown player type.");
			}
			g.PlayerManager.AddPlayer(player);
		}

		/// <summary>
		/// True whenever the Closed item is not selected, including when no type item is selected
		/// at all.
		/// </summary>
		public bool IsInGame { get { return !typeClosedItem.Selected; } }

		/// <summary>
		/// Sets the dropdowns the selected type uses to Both and the rest to DrawOnly: humans get
		/// color and input, computers get color and difficulty, and a closed slot gets none. The
		/// ListBox argument is not read; the item fields are checked directly.
		/// </summary>
		void onTypeChanged(ListBox lb)
		{
			if (typeHumanItem.Selected) {
				colorDropper.Mode = Mode.Both;
				inputDropper.Mode = Mode.Both;
				diffDropper.Mode = Mode.DrawOnly;
			} else if (typeComputerItem.Selected) {
				colorDropper.Mode = Mode.Both;
				inputDropper.Mode = Mode.DrawOnly;
				diffDropper.Mode = Mode.Both;
			} else if (typeClosedItem.Selected) {
				colorDropper.Mode = Mode.DrawOnly;
				inputDropper.Mode = Mode.DrawOnly;
				diffDropper.Mode = Mode.DrawOnly;
			} else {
				throw new HalflingException(this, "Unknown player type.");
			}
		}
	}
}

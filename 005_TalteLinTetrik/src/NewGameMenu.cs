/*
 * Game-setup screen with four player panels, start and cancel buttons, three scrollbars and a pace
 * list. The scrollbars hold small index values. The factor constants turn these into real map
 * width, map height and round counts, both for the displayed text and in onStart. Start builds a
 * Game from those values and the selected pace, places each player panel in a start column, and
 * activates the game. Cancel goes back to a new main menu.
 */
namespace TalteLin.Tetrik
{
    using System.Drawing;
    using TalteLin.Halfling.Control;
    using TalteLin.Halfling.Geometry;
    using TalteLin.Halfling.Gui;
    using TalteLin.Halfling.Input;

    /// <summary>
    /// screen where you set up your new game
    /// </summary>
    class NewGameMenu : MenuScreen
    {
        /// <summary>
        /// The displayed text and onStart both use these constants, so they always agree. Width
        /// 2..8 gives 8..32 columns, and height 3..9 gives 15..45.
        /// </summary>
        private const int mapWidthFactor = 4;
        private const int mapHeightFactor = 5;
        /// <summary>
        /// Rounds = value × 2 + 1, so the range 0..10 gives 1..21 rounds, always an odd number. The
        /// default of 10 gives 21.
        /// </summary>
        private const int roundsFactor = 2;
        private const int roundsIncrement = 1;

        private App app;
        private PlayerSettings player1, player2, player3, player4;
        private Button startButton, cancelButton;
        private Label mapWidthLabel;
        private Scrollbar mapWidthScrollbar;
        private Label mapHeightLabel;
        private Scrollbar mapHeightScrollbar;
        private Label roundsLabel;
        private Scrollbar roundsScrollbar;
        private Label paceLabel;
        private ListDropper paceDropper;
        private ListBox paceList;

        public NewGameMenu(App app) : base(app.Controller, app.GuiFormSettings)
        {
            this.app = app;

            // Players 1 and 3 are on Team.Top, and players 2 and 4 on Team.Bottom. Players 3 and 4
            // start as Closed.
            player1 = new PlayerSettings(app, this, Team.Top, true, app.Strings.NewGameMenu.Player1, Color.Red, PlayerTypeSetting.Computer, InputMethodSetting.Keyboard, DifficultySetting.Hard);
            player1.Position = new RectF(100, 100, 375, 300);
            root.AddChild(player1);
            player2 = new PlayerSettings(app, this, Team.Bottom, true, app.Strings.NewGameMenu.Player2, Color.Blue, PlayerTypeSetting.Computer, InputMethodSetting.Mouse, DifficultySetting.Hard);
            player2.Position = new RectF(100, 600, 375, 300);
            root.AddChild(player2);
            player3 = new PlayerSettings(app, this, Team.Top, false, app.Strings.NewGameMenu.Player3, Color.Yellow, PlayerTypeSetting.Closed, InputMethodSetting.Keyboard, DifficultySetting.Normal);
            player3.Position = new RectF(525, 100, 375, 300);
            root.AddChild(player3);
            player4 = new PlayerSettings(app, this, Team.Bottom, false, app.Strings.NewGameMenu.Player4, Color.Green, PlayerTypeSetting.Closed, InputMethodSetting.Keyboard, DifficultySetting.Normal);
            player4.Position = new RectF(525, 600, 375, 300);
            root.AddChild(player4);

            startButton = new Button(app.GuiSettings);
            startButton.Position = new RectF(400, 410, 200, 85);
            startButton.Text = app.Strings.NewGameMenu.Start;
            startButton.Hotkey = Key.Plus_Keypad;
            startButton.UseAbsoluteBorderSize = true;
            startButton.Clicked += onStart;
            root.AddChild(startButton);
            cancelButton = new Button(app.GuiSettings);
            cancelButton.Position = new RectF(400, 505, 200, 85);
            cancelButton.Text = app.Strings.NewGameMenu.Cancel;
            cancelButton.Hotkey = Key.Escape;
            cancelButton.UseAbsoluteBorderSize = true;
            cancelButton.Clicked += onCancel;
            root.AddChild(cancelButton);

            mapWidthLabel = new Label(app.GuiSettings);
            mapWidthLabel.Position = new RectF(635, 410, 200, 40);
            mapWidthLabel.TextRenderer.Text = app.Strings.NewGameMenu.MapWidth;
            mapWidthLabel.TextRenderer.Color = Color.White;
            root.AddChild(mapWidthLabel);
            // Takes the value range 2..8 with a default of 4. getWidthText shows 16 for that
            // default.
            mapWidthScrollbar = new HorizontalScrollbar(app.GuiScrollbarSettings);
            mapWidthScrollbar.Position = new RectF(635, 450, 200, 40);
            mapWidthScrollbar.UseAbsoluteBorderSize = true;
            mapWidthScrollbar.MinValue = 2;
            mapWidthScrollbar.MaxValue = 8;
            mapWidthScrollbar.Value = 4;
            mapWidthScrollbar.Holdable = true;
            mapWidthScrollbar.DrawValueText = true;
            mapWidthScrollbar.DisplayTextCallback += getWidthText;
            root.AddChild(mapWidthScrollbar);

            mapHeightLabel = new Label(app.GuiSettings);
            mapHeightLabel.Position = new RectF(635, 510, 200, 40);
            mapHeightLabel.TextRenderer.Text = app.Strings.NewGameMenu.MapHeight;
            mapHeightLabel.TextRenderer.Color = Color.White;
            root.AddChild(mapHeightLabel);
            // Takes the value range 3..9 with a default of 6. getHeightText shows 30 for that
            // default.
            mapHeightScrollbar = new HorizontalScrollbar(app.GuiScrollbarSettings);
            mapHeightScrollbar.Position = new RectF(635, 550, 200, 40);
            mapHeightScrollbar.UseAbsoluteBorderSize = true;
            mapHeightScrollbar.MinValue = 3;
            mapHeightScrollbar.MaxValue = 9;
            mapHeightScrollbar.Value = 6;
            mapHeightScrollbar.Holdable = true;
            mapHeightScrollbar.DrawValueText = true;
            mapHeightScrollbar.DisplayTextCallback += getHeightText;
            root.AddChild(mapHeightScrollbar);

            roundsLabel = new Label(app.GuiSettings);
            roundsLabel.Position = new RectF(165, 410, 200, 40);
            roundsLabel.TextRenderer.Text = app.Strings.NewGameMenu.Rounds;
            roundsLabel.TextRenderer.Color = Color.White;
            root.AddChild(roundsLabel);
            roundsScrollbar = new HorizontalScrollbar(app.GuiScrollbarSettings);
            roundsScrollbar.Position = new RectF(165, 450, 200, 40);
            roundsScrollbar.UseAbsoluteBorderSize = true;
            roundsScrollbar.MinValue = 0;
            roundsScrollbar.MaxValue = 10;
            roundsScrollbar.Value = 10;
            roundsScrollbar.Holdable = true;
            roundsScrollbar.DrawValueText = true;
            roundsScrollbar.DisplayTextCallback += getRoundsText;
            root.AddChild(roundsScrollbar);

            paceLabel = new Label(app.GuiSettings);
            paceLabel.Position = new RectF(165, 510, 200, 40);
            paceLabel.TextRenderer.Text = app.Strings.NewGameMenu.Pace;
            paceLabel.TextRenderer.Color = Color.White;
            root.AddChild(paceLabel);
            paceDropper = new ListDropper(app.GuiSettings);
            paceDropper.Position = new RectF(165, 550, 200, 40);
            paceDropper.UseAbsoluteBorderSize = true;
            root.AddChild(paceDropper);
            paceList = new ListBox(app.GuiSettings);
            paceList.UseAbsoluteBorderSize = true;
            paceList.UseAbsoluteItemCoordinates = false;
            paceList.UseAbsoluteScrollbarCoordinates = true;
            paceList.AutoShrink = true;
            paceList.DrawFlags = DrawFlags.All & ~DrawFlags.Dimmer;
            // Builds one item per PaceSetting enum value.
            EnumItem[] paceItems = EnumItem.GenerateEnumItems(app.GuiSettings,
                typeof(PaceSetting));
            paceList.AddItems(paceItems);
            // Preselects the first pace. onStart reads SelectedItems[0], so the list must always
            // have a selection.
            paceItems[0].Select();
            root.AddChild(paceList);
            paceDropper.TargetListBox = paceList;
        }

        protected override void draw(Controller con)
        {
            app.Background.Draw();

            base.draw(con);
        }

        private void onStart(Button button)
        {
            // Scales the raw scrollbar values with the same constants used by the text callbacks.
            // The selected item's enum value is cast to PaceSetting and then to int.
            Game newgame = new Game(app, 
                mapWidthScrollbar.Value * mapWidthFactor,
                mapHeightScrollbar.Value * mapHeightFactor,
                roundsScrollbar.Value * roundsFactor + roundsIncrement,
                (int)(PaceSetting)(((EnumItem)paceList.SelectedItems[0]).EnumValue)
                );
            // When player 3 is in the game, player 1 starts at column 0. Otherwise player 1 starts
            // just left of the centre. With 16 columns that is 16/2 − 1 = 7.
            player1.AddToGame(newgame, player3.IsInGame ? 0 : newgame.Map.Columns / 2 - 1);
            // Player 2 mirrors this: column 0 when player 4 is in the game, otherwise the
            // centre-right column. With 16 columns that is column 8, next to player 1's column 7.
            player2.AddToGame(newgame, player4.IsInGame ? 0 : newgame.Map.Columns / 2);
            // AddToGame is called for players 3 and 4 whether or not they are open. Both are given
            // the last column, which is 15 for 16 columns.
            player3.AddToGame(newgame, newgame.Map.Columns - 1);
            player4.AddToGame(newgame, newgame.Map.Columns - 1);
            newgame.Activate();
        }

        /// <summary>
        /// Builds a new MainMenu instead of returning to an earlier one. Nothing chosen here is
        /// kept.
        /// </summary>
        private void onCancel(Button button)
        {
            (new MainMenu(app)).Activate();
        }

        private string getWidthText(int val)
        {
            // Shows the scaled width, not the raw value. For example, a value of 5 shows 20.
            return (val * mapWidthFactor).ToString();
        }

        private string getHeightText(int val)
        {
            // A raw value of 7 shows 35.
            return (val * mapHeightFactor).ToString();
        }

        private string getRoundsText(int val)
        {
            // A raw value of 0 shows 1, and a raw value of 4 shows 9.
            return (val * roundsFactor + roundsIncrement).ToString();
        }
    }
}

namespace TalteLin.Tetrik
{
    using System.Drawing;
    using TalteLin.Halfling.Gui;
    using TalteLin.Halfling.Geometry;
    using TalteLin.Halfling.Graphics;
    using TalteLin.Halfling.Input;
    using TalteLin.Halfling.Control;
    using TalteLin.Halfling.Text;

    /// <summary>
    /// main menu screen
    /// </summary>
    class MainMenu : MenuScreen
    {
        /// <summary>
        /// Gives access to the controller, strings, settings, resources and background shared by
        /// the handlers.
        /// </summary>
        private App app;

        private PictureBox tetrin;
        private Button hotseat, network, gameOptions, displayOptions, exit;
        private Label copyright;

        public MainMenu(App app) : base(app.Controller, app.GuiSettings)
        {
            this.app = app;

            tetrin = new PictureBox(app.GuiSettings);
            Picture pic = new Picture();
            pic.Image = app.ResourceController.CreateImage("Tetrik.bmp");
            // Only the source rectangle and the PictureBox position below are set. The size is
            // left as an empty SizeF.
            pic.Size = new SizeF();
            pic.Color = Color.White;
            pic.Source = pic.Image.SourceRect;
            tetrin.Picture = pic;
            // Centres the logo on x=500 and y=130 and stretches its height by 1.33. For a 400×100
            // image: x = 500 − 200 = 300, height = 133, y = 130 − 50 × 1.33 = 63.5.
            tetrin.Position = new RectF(
                500 - pic.Image.OriginalSize.Width / 2, 
                130 - pic.Image.OriginalSize.Height / 2 * 1.33f, 
                pic.Image.OriginalSize.Width, pic.Image.OriginalSize.Height * 1.33f);
            root.AddChild(tetrin);

            hotseat = new Button(app.GuiSettings);
            hotseat.Text = app.Strings.MainMenu.Hotseat;
            hotseat.Hotkey = Key.Plus_Keypad;
            // The buttons sit 100 units apart and are 80 tall, which leaves a 20-unit gap between
            // them.
            hotseat.Position = new RectF(300, 260, 400, 80);
            hotseat.UseAbsoluteBorderSize = true;
            hotseat.Clicked += onHotseat;
            root.AddChild(hotseat);

            network = new Button(app.GuiSettings);
            network.Text = app.Strings.MainMenu.Network;
            network.Hotkey = Key.Slash;
            network.Position = new RectF(300, 360, 400, 80);
            network.UseAbsoluteBorderSize = true;
            // Unlike the other buttons, this one gets no Clicked handler.
            root.AddChild(network);

            gameOptions = new Button(app.GuiSettings);
            gameOptions.Text = app.Strings.MainMenu.GameOptions;
            gameOptions.Hotkey = Key.Slash_Keypad;
            gameOptions.Position = new RectF(300, 460, 400, 80);
            gameOptions.UseAbsoluteBorderSize = true;
            gameOptions.Clicked += onGameOptions;
            root.AddChild(gameOptions);

            displayOptions = new Button(app.GuiSettings);
            displayOptions.Text = app.Strings.MainMenu.DisplayOptions;
            displayOptions.Hotkey = Key.Backslash;
            displayOptions.Position = new RectF(300, 560, 400, 80);
            displayOptions.UseAbsoluteBorderSize = true;
            displayOptions.Clicked += onDisplayOptions;
            root.AddChild(displayOptions);

            exit = new Button(app.GuiSettings);
            exit.Text = app.Strings.MainMenu.Exit;
            exit.Hotkey = Key.Y;
            exit.Position = new RectF(300, 660, 400, 80);
            exit.UseAbsoluteBorderSize = true;
            exit.Clicked += onExit;
            root.AddChild(exit);

            copyright = new Label(app.GuiSettings);
            // Spans the whole GUI scale. With left and bottom alignment, the text lands in the
            // bottom-left corner of the screen.
            copyright.Position = new RectF(0, 0, app.GuiSettings.Scale.Width, 
                app.GuiSettings.Scale.Height);
            copyright.TextRenderer.Text = app.Strings.MainMenu.Copyright;
            copyright.TextRenderer.Color = Color.White;
            copyright.TextRenderer.HAlignment = HAlignment.Left;
            copyright.TextRenderer.VAlignment = VAlignment.Bottom;
            root.AddChild(copyright);
        }

        protected override void draw(Controller con)
        {
            // The background is drawn before base.draw so the menu controls appear on top of it.
            app.Background.Draw();

            base.draw(con);
        }

        private void onExit(Button button)
        {
            // Closes the whole application through the controller, not just this screen.
            app.Controller.Exit();
        }

        /// <summary>
        /// A fresh popup is built on each click, so its controls start from the values that
        /// ShowPopup loads.
        /// </summary>
        private void onGameOptions(Button button)
        {
            (new GameOptionsMenu(app)).ShowPopup(app.Controller);
        }

        private void onDisplayOptions(Button button)
        {
            (new DisplayMenu(app)).ShowPopup(app.Controller);
        }

        /// <summary>
        /// Replaces this screen with the game-setup screen instead of opening a popup over it.
        /// </summary>
        private void onHotseat(Button button)
        {
            (new NewGameMenu(app)).Activate();
        }
    }
}

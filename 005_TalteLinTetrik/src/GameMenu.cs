/*
 * Shows a pause menu over a running game: a full-screen frame holding a fixed box of four buttons.
 * Opening it shows the cursor, releases the mouse and pauses the play list. Return undoes those
 * three steps and closes it, and Exit closes it and ends the game. Each options button opens a
 * fresh options popup on the same controller above this menu, which stays open beneath it.
 */
using TalteLin.Halfling;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Input;
using TalteLin.Utilities;

namespace TalteLin.Tetrik
{
  internal class GameMenu : Frame
  {
    private Game game;

    private Frame boxFrame;
    private Button gameOptionsButton;
    private Button displayOptionsButton;
    private Button exitButton;
    private Button returnButton;

    public GameMenu(Game game) : base(game.App.GuiSettings)
    {
      this.game = game;

      Position = new RectF(0, 0, gs.Scale.Width, gs.Scale.Height);
      DrawFlags = DrawFlags.Expanded;
      DrawStatic = true;

      boxFrame = new Frame(game.App.GuiFormSettings);
      boxFrame.UseAbsoluteBorderSize = true;
      boxFrame.Position = new RectF(350, 200, 300, 600);
      boxFrame.DrawFlags = DrawFlags.Fixed;
      boxFrame.DrawStatic = true;
      AddChild(boxFrame);

      gameOptionsButton = new Button(game.App.GuiSettings);
      gameOptionsButton.UseAbsoluteBorderSize = true;
      gameOptionsButton.Position = new RectF(25, 25, 950, 150);
      gameOptionsButton.Text = game.App.Strings.GameMenu.GameOptions;
      gameOptionsButton.Hotkey = Key.G;
      gameOptionsButton.Clicked += onGameOptions;
      boxFrame.AddChild(gameOptionsButton);

      displayOptionsButton = new Button(game.App.GuiSettings);
      displayOptionsButton.UseAbsoluteBorderSize = true;
      displayOptionsButton.Position = new RectF(25, 200, 950, 150);
      displayOptionsButton.Text = game.App.Strings.GameMenu.DisplayOptions;
      displayOptionsButton.Hotkey = Key.D;
      displayOptionsButton.Clicked += onDisplayOptions;
      boxFrame.AddChild(displayOptionsButton);

      exitButton = new Button(game.App.GuiSettings);
      exitButton.UseAbsoluteBorderSize = true;
      exitButton.Position = new RectF(25, 375, 950, 150);
      exitButton.Text = game.App.Strings.GameMenu.Exit;
      exitButton.Hotkey = Key.E;
      exitButton.Clicked += onExit;
      boxFrame.AddChild(exitButton);

      returnButton = new Button(game.App.GuiSettings);
      returnButton.UseAbsoluteBorderSize = true;
      // The rows step by 175 units from 25 (25, 200, 375), and Return is set apart at the bottom
      // at 825.
      returnButton.Position = new RectF(25, 825, 950, 150);
      returnButton.Text = game.App.Strings.GameMenu.Return;
      returnButton.Hotkey = Key.R;
      returnButton.Clicked += onReturn;
      boxFrame.AddChild(returnButton);
    }

    public override void ShowPopup(Controller con)
    {
      base.ShowPopup(con);
      game.App.CursorManager.Show = true;
      game.App.Mouse.Untrap();
      game.PlayList.Pause();
    }

    private void onDisplayOptions(Button button)
    {
      // A new DisplayMenu is built on every click, so its controls are created afresh and its
      // ShowPopup fills them from the current screen settings.
      new DisplayMenu(game.App).ShowPopup(game.App.Controller);
    }

    private void onGameOptions(Button button)
    {
      // Works the same way as onDisplayOptions, with a fresh GameOptionsMenu.
      new GameOptionsMenu(game.App).ShowPopup(game.App.Controller);
    }

    private void onExit(Button button)
    {
      // The popup is hidden first, so that ending the game replaces the game's call set beneath
      // it with the main menu; EndGame frees the mouse and stops the music.
      HidePopup(game.App.Controller);
      game.EndGame();
    }

    private void onReturn(Button button)
    {
      // The steps undo those of ShowPopup: the popup closes, then the mouse is trapped again, the
      // cursor hidden and the play list resumed.
      HidePopup(game.App.Controller);
      game.App.Mouse.Trap();
      game.App.CursorManager.Show = false; 
      game.PlayList.Play();
    }

  }

}

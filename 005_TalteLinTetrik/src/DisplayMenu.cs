/*
 * Builds a popup for the screen settings (windowed or fullscreen, the fullscreen mode and vertical
 * sync) as a frame covering the whole GUI scale, with a fixed box of controls inside it. ShowPopup
 * loads the controls from app.Display.Screen each time it opens. OK writes the chosen values back
 * through Display.Screen and closes the popup, and Cancel closes it without touching the screen.
 * Picking the windowed item disables the mode dropper, and picking fullscreen enables it again.
 */
using System;

using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Input;
using TalteLin.Utilities;

namespace TalteLin.Tetrik
{
  internal class DisplayMenu : Frame
  {
    private App app;

    private Frame boxFrame;
    private Button okButton;
    private Button cancelButton;
    
    private Label windowModeLabel;
    private ListDropper windowModeDropper;
    private ListBox windowModeList;
    private ListItem windowModeWindowedItem;
    private ListItem windowModeFullscreenItem;
    
    private Label displayModeLabel;
    private ListDropper displayModeDropper;
    private ListBox displayModeList;
    
    private CheckButton vsyncCheck;

    public DisplayMenu(App app) : base(app.GuiSettings)
    {
      this.app = app;

      Position = new RectF(0, 0, gs.Scale.Width, gs.Scale.Height);
      DrawFlags = DrawFlags.Expanded;
      DrawStatic = true;

      boxFrame = new Frame(app.GuiFormSettings);
      boxFrame.UseAbsoluteBorderSize = true;
      boxFrame.Position = new RectF(100, 300, 800, 400);
      boxFrame.DrawFlags = DrawFlags.Fixed;
      boxFrame.DrawStatic = true;
      AddChild(boxFrame);

      okButton = new Button(app.GuiSettings);
      okButton.UseAbsoluteBorderSize = true;
      // OK and Cancel share the bottom row with 25-unit margins and gap: 25 + 462.5 + 25 + 462.5 +
      // 25 = 1000, the same span the full-row controls cover as 25 + 950 + 25.
      okButton.Position = new RectF(25, 825, 462.5f, 150);
      okButton.Text = app.Strings.DisplayMenu.OK;
      okButton.Hotkey = Key.O;
      okButton.Clicked += eventOk;
      boxFrame.AddChild(okButton);

      cancelButton = new Button(app.GuiSettings);
      cancelButton.UseAbsoluteBorderSize = true;
      cancelButton.Position = new RectF(512.5f, 825, 462.5f, 150);
      cancelButton.Text = app.Strings.DisplayMenu.Cancel;
      cancelButton.Hotkey = Key.C;
      cancelButton.Clicked += eventCancel;
      boxFrame.AddChild(cancelButton);

      windowModeLabel = new Label(app.GuiSettings);
      windowModeLabel.UseAbsoluteBorderSize = true;
      windowModeLabel.Position = new RectF(25, 25, 300, 150);
      windowModeLabel.TextRenderer.Text = app.Strings.DisplayMenu.WindowMode;
      boxFrame.AddChild(windowModeLabel);
      
      windowModeDropper = new ListDropper(app.GuiSettings);
      windowModeDropper.UseAbsoluteBorderSize = true;
      windowModeDropper.Position = new RectF(350, 25, 625, 150);
      windowModeDropper.Hotkey = Key.W;
      boxFrame.AddChild(windowModeDropper);
      
      windowModeList = new ListBox(app.GuiSettings);
      windowModeList.UseAbsoluteBorderSize = true;
      windowModeList.UseAbsoluteItemCoordinates = false;
      windowModeList.UseAbsoluteScrollbarCoordinates = true;
      windowModeList.AutoShrink = true;
      windowModeList.DrawFlags = DrawFlags.Fixed | DrawFlags.Panel | DrawFlags.Border | DrawFlags.Caption;
      windowModeList.NextItemHotkey = Key.Down;
      windowModeList.PrevItemHotkey = Key.Up;
      // Only the window mode list reports selection changes; the mode list is read only when OK is
      // pressed.
      windowModeList.SelectionChanged += eventWindowModeChanged;
      windowModeDropper.TargetListBox = windowModeList;
      // The list box is a child of this full-screen frame, not of boxFrame, and the dropper
      // reaches it through TargetListBox; the mode list below is set up the same way.
      AddChild(windowModeList);
      
      windowModeWindowedItem = new ListItem(app.GuiSettings);
      windowModeWindowedItem.Text = app.Strings.DisplayMenu.Windowed;
      windowModeList.AddItem(windowModeWindowedItem);
      
      windowModeFullscreenItem = new ListItem(app.GuiSettings);
      windowModeFullscreenItem.Text = app.Strings.DisplayMenu.Fullscreen;
      windowModeList.AddItem(windowModeFullscreenItem);
      
      displayModeLabel = new Label(app.GuiSettings);
      displayModeLabel.UseAbsoluteBorderSize = true;
      displayModeLabel.Position = new RectF(25, 200, 300, 150);
      displayModeLabel.TextRenderer.Text = app.Strings.DisplayMenu.DisplayMode;
      boxFrame.AddChild(displayModeLabel);
      
      displayModeDropper = new ListDropper(app.GuiSettings);
      displayModeDropper.UseAbsoluteBorderSize = true;
      displayModeDropper.Position = new RectF(350, 200, 625, 150);
      displayModeDropper.Hotkey = Key.D;
      boxFrame.AddChild(displayModeDropper);
      
      displayModeList = new ListBox(app.GuiModeListSettings);
      displayModeList.UseAbsoluteBorderSize = true;
      displayModeList.UseAbsoluteItemCoordinates = true;
      displayModeList.UseAbsoluteScrollbarCoordinates = true;
      displayModeList.AutoShrink = true;
      displayModeList.DrawFlags = DrawFlags.Fixed | DrawFlags.Panel | DrawFlags.Border | DrawFlags.Caption;
      displayModeList.NextItemHotkey = Key.Down;
      displayModeList.PrevItemHotkey = Key.Up;
      // Every entry is a ModeItem built from app.Display, which is why ShowPopup and eventOk can
      // cast each item back to ModeItem to read its ScreenMode.
      displayModeList.AddItems(ModeItem.GenerateModeItems(app.GuiSettings, app.Display));
      displayModeDropper.TargetListBox = displayModeList;
      AddChild(displayModeList);

      vsyncCheck = new CheckButton(app.GuiSettings);
      vsyncCheck.UseAbsoluteBorderSize = true;
      vsyncCheck.Position = new RectF(25, 375, 950, 150);
      vsyncCheck.Text = app.Strings.DisplayMenu.VSync;
      vsyncCheck.Hotkey = Key.V;
      vsyncCheck.Deselectable = true;
      boxFrame.AddChild(vsyncCheck); 

    }

    public override void ShowPopup(Controller con)
    {
      // The base popup is shown first, then every control is set from the live screen settings, so
      // each opening starts from the current state.
      base.ShowPopup(con);

      if (app.Display.Screen.Windowed)
        windowModeWindowedItem.Select();
      else
        windowModeFullscreenItem.Select();

      // The first mode is selected as a fallback, so a selection exists even when no item equals
      // the current fullscreen mode; the loop then selects the first item whose ScreenMode matches
      // and stops. The list must hold at least one item for this indexing.
      displayModeList.SelectItem(displayModeList[0]);
      foreach (ModeItem modeItem in displayModeList)
        if (modeItem.ScreenMode.Equals(app.Display.Screen.FullscreenMode))
        {
          modeItem.Select();
          break;
        }

      vsyncCheck.Selected = app.Display.Screen.VerticalSync;
    }

    private void eventCancel(Button button)
    {
      HidePopup(app.Controller);
    }

    private void eventOk(Button button)
    {
      // The screen settings are read into a local, changed there, and then assigned back as a
      // whole through the Display.Screen setter.
      Screen screen = app.Display.Screen;

      if (windowModeWindowedItem.Selected)
        screen.Windowed = true;
      else
        screen.Windowed = false;

      // SelectedItems[0] relies on the selection that ShowPopup made.
      screen.FullscreenMode = ((ModeItem) displayModeList.SelectedItems[0]).ScreenMode;
      screen.VerticalSync = vsyncCheck.Selected;

      app.Display.Screen = screen;

      HidePopup(app.Controller);
    }

    private void eventWindowModeChanged(ListBox lb)
    {
      // Windowed disables the mode dropper and fullscreen enables it.
      if (windowModeWindowedItem.Selected)
        displayModeDropper.Mode = Mode.Disabled;
      else
        displayModeDropper.Mode = Mode.Normal;
    }

  }

}

/*
 * Shows a full-screen popup with a centred box for changing the view-scaling setting and the debug
 * mode. ShowPopup loads the current values into the controls and remembers the debug mode. Picking
 * a debug-mode entry applies it to the controller at once, so the effect shows while the popup is
 * open. OK writes the scale-view flag to the settings and keeps the chosen debug mode. Cancel puts
 * the remembered debug mode back and leaves the settings alone.
 */
namespace TalteLin.Tetrik
{
    using TalteLin.Halfling.Control;
    using TalteLin.Halfling.Gui;
    using TalteLin.Halfling.Input;
    using TalteLin.Halfling.Geometry;

    class GameOptionsMenu : Frame
    {
        private App app;

        private Frame boxFrame;
        private Button okButton, cancelButton;
        private CheckButton scaleViewCheck;
        private Label debugModeLabel;
        private ListDropper debugModeDropper;
        private ListBox debugModeList;
        private ListItem debugModeNoneItem, debugModeCornerItem, debugModeCursorItem, debugModeFullItem;

        /// <summary>
        /// Debug mode in effect when the popup opened. Cancel restores it, because
        /// eventDebugChanged has already changed the controller.
        /// </summary>
        private DebugMode oldDebugMode;

        public GameOptionsMenu(App app) : base(app.GuiSettings)
        {
            this.app = app;

            // Covers the whole GUI scale, so the dimmed backdrop sits behind the option box.
            Position = new RectF(
                0, 0,
                gs.Scale.Width, gs.Scale.Height
                );
            DrawFlags = DrawFlags.Dimmer;
            DrawStatic = true;

            boxFrame = new Frame(app.GuiFormSettings);
            boxFrame.UseAbsoluteBorderSize = true;
            boxFrame.Position = new RectF(
                100, 300, 800, 400
                );
            boxFrame.DrawFlags = DrawFlags.Full;
            boxFrame.DrawStatic = true;
            AddChild(boxFrame);

            okButton = new Button(app.GuiSettings);
            okButton.UseAbsoluteBorderSize = true;
            // The child rectangles share a 1000-wide layout: 25 margin + 462.5 OK + 25 gap + 462.5
            // Cancel + 25 margin = 1000.
            okButton.Position = new RectF(
                25, 825, 462.5f, 150
                );
            okButton.Text = app.Strings.GameOptionsMenu.OK;
            okButton.Hotkey = Key.Enter;
            okButton.Clicked += eventOk;
            boxFrame.AddChild(okButton);

            cancelButton = new Button(app.GuiSettings);
            cancelButton.UseAbsoluteBorderSize = true;
            cancelButton.Position = new RectF(
                512.5f, 825, 462.5f, 150
                );
            cancelButton.Text = app.Strings.GameOptionsMenu.Cancel;
            cancelButton.Hotkey = Key.Escape;
            cancelButton.Clicked += eventCancel;
            boxFrame.AddChild(cancelButton);

            scaleViewCheck = new CheckButton(app.GuiSettings);
            scaleViewCheck.UseAbsoluteBorderSize = true;
            scaleViewCheck.Position = new RectF(
                25, 25, 950, 150
                );
            scaleViewCheck.Text = app.Strings.GameOptionsMenu.ScaleView;
            scaleViewCheck.Hotkey = Key.Plus_Keypad;
            scaleViewCheck.Deselectable = true;
            boxFrame.AddChild(scaleViewCheck);

            debugModeLabel = new Label(app.GuiSettings);
            debugModeLabel.UseAbsoluteBorderSize = true;
            debugModeLabel.Position = new RectF(
                25, 200, 300, 150
                );
            debugModeLabel.TextRenderer.Text = app.Strings.DisplayMenu.DebugMode;
            boxFrame.AddChild(debugModeLabel);

            debugModeDropper = new ListDropper(app.GuiSettings);
            debugModeDropper.UseAbsoluteBorderSize = true;
            debugModeDropper.Position = new RectF(
                350, 200, 625, 150
                );
            debugModeDropper.Hotkey = Key.Slash_Keypad;
            boxFrame.AddChild(debugModeDropper);

            debugModeList = new ListBox(app.GuiSettings);
            debugModeList.UseAbsoluteBorderSize = true;
            debugModeList.UseAbsoluteItemCoordinates = false;
            debugModeList.UseAbsoluteScrollbarCoordinates = true;
            debugModeList.AutoShrink = true;
            // Takes every draw flag except Dimmer, so the dropped-down list is not dimmed like the
            // outer frame.
            debugModeList.DrawFlags = DrawFlags.All & ~DrawFlags.Dimmer;
            debugModeList.NextItemHotkey = Key.Apostrophe;
            debugModeList.PrevItemHotkey = Key.Asterisk_Keypad;
            debugModeList.SelectionChanged += eventDebugChanged;
            // Linking the dropper to the list makes the dropper open and show this list. The list
            // is a child of the outer frame, not of boxFrame.
            debugModeDropper.TargetListBox = debugModeList;
            AddChild(debugModeList);

            // Items are added in the order None, Corner, Cursor, Full. Both if-chains below rely
            // on these four items.
            debugModeNoneItem = new ListItem(app.GuiSettings);
            debugModeNoneItem.Text = app.Strings.DisplayMenu.DebugNone;
            debugModeList.AddItem(debugModeNoneItem);

            debugModeCornerItem = new ListItem(app.GuiSettings);
            debugModeCornerItem.Text = app.Strings.DisplayMenu.DebugCorner;
            debugModeList.AddItem(debugModeCornerItem);

            debugModeCursorItem = new ListItem(app.GuiSettings);
            debugModeCursorItem.Text = app.Strings.DisplayMenu.DebugCursor;
            debugModeList.AddItem(debugModeCursorItem);

            debugModeFullItem = new ListItem(app.GuiSettings);
            debugModeFullItem.Text = app.Strings.DisplayMenu.DebugFull;
            debugModeList.AddItem(debugModeFullItem);
        }

        public override void ShowPopup(Controller con)
        {
            base.ShowPopup(con);
            // The controls are refreshed from live state on each show, so a reused instance never
            // shows stale values.
            scaleViewCheck.Selected = app.Settings.ScaleView;
            // Must be captured before any item is selected, because a selection change can
            // overwrite the controller's debug mode.
            oldDebugMode = app.Controller.DebugMode;

            // Any mode other than None, Corner or Cursor selects the Full item.
            if(app.Controller.DebugMode == DebugMode.None)
                debugModeNoneItem.Select();
            else if(app.Controller.DebugMode == DebugMode.Corner)
                debugModeCornerItem.Select();
            else if(app.Controller.DebugMode == DebugMode.Cursor)
                debugModeCursorItem.Select();
            else
                debugModeFullItem.Select();
        }

        private void eventCancel(Button button)
        {
            // Only the debug mode needs undoing. The scale-view check was never written to the
            // settings.
            app.Controller.DebugMode = oldDebugMode;
            HidePopup(app.Controller);
        }

        private void eventOk(Button button)
        {
            // Only the scale-view flag is stored here. The debug mode was already applied by
            // eventDebugChanged.
            app.Settings.ScaleView = scaleViewCheck.Selected;
            HidePopup(app.Controller);
        }

        private void eventDebugChanged(ListBox lb)
        {
            // Runs on every selection change in the list, so the controller follows the selection
            // immediately. If none of the first three items is selected, Full is used.
            if(debugModeNoneItem.Selected)
                app.Controller.DebugMode = DebugMode.None;
            else if(debugModeCornerItem.Selected)
                app.Controller.DebugMode = DebugMode.Corner;
            else if(debugModeCursorItem.Selected)
                app.Controller.DebugMode = DebugMode.Cursor;
            else 
                app.Controller.DebugMode = DebugMode.Full;
        }
    }
}

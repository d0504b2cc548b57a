/*
 * Sets up and runs the Tetrik application on the StandardApplication template, which calls the
 * overrides here for its data folder, window caption, GUI styling and call set. Construction
 * builds shared objects that other code reaches through the public fields: persisted options,
 * localised text from Strings.xml and the Background. The call set comes from a MainMenu built
 * around this instance. Main creates the App, runs it and passes any escaping exception to
 * handleException.
 */
using System;
using TalteLin.Halfling;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Utilities.Xml;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Utilities;
using TalteLin.Halfling.Audio;

namespace TalteLin.Tetrik
{
    class App : TalteLin.Halfling.Templates.StandardApplication
    {
        public Settings Settings;
        public StringTable Strings;
        public Background Background;
        public GuiSettings GuiFormSettings;
        public GuiSettings GuiScrollbarSettings;
        public GuiSettings GuiModeListSettings;

        public App() : base()
        {
            // Built after base() because the Settings constructor reads app.SettingsFile, which
            // must already exist by then.
            Settings = new Settings(this);
            Strings = new StringTable();
            // StringTable loads Strings.xml straight away, so a missing or malformed file fails
            // here, once the window is open.
            Background = new Background(this);
        }
        protected override string getDataPath()
        {
            return "Data";
        }
        protected override string getWindowCaption()
        {
            return "Tetrik";
        }
        protected override void createGuiSettings()
        {
            // The base call must come first because each variant below starts as a clone of the
            // GuiSettings it creates. Each clone is then filled from its own section of
            // GuiSettingsFile, so the three variants are separate objects from the base settings.
            base.createGuiSettings();
            GuiFormSettings = GuiSettings.Clone();
            GuiSettingsFile.FillObject("GuiSettings/Form", GuiFormSettings, false, false);
            GuiScrollbarSettings = GuiSettings.Clone();
            GuiSettingsFile.FillObject("GuiSettings/Scrollbar", GuiScrollbarSettings, false, false);
            GuiModeListSettings = GuiSettings.Clone();
            GuiSettingsFile.FillObject("GuiSettings/ModeList", GuiModeListSettings, false, false);
        }
        protected override CallSet createCallSet()
        {
            // The main menu is built fresh here, and only its CallSet is handed back to the
            // template.
            return new MainMenu(this).GetCallSet();
        }
        static void Main()
        {
            // Construction sits inside the try together with run. Failures while loading settings
            // or Strings.xml therefore reach the same handler as errors during play.
            try
            {
                App app = new App();
                app.run();
            }
            catch (Exception e)
            {
                // Called statically because app is out of scope here and may never have been
                // built; the platform is passed as Undefined.
                handleException(e, TalteLin.Halfling.Utilities.Platform.Undefined);
            }
        }
    }
    /// <summary>
    /// Caches the ScaleView option read from the settings file at start. Every assignment writes it
    /// straight back, even when the value is unchanged.
    /// </summary>
    class Settings
    {
        private App app;
        private bool scaleView;
        public Settings(App app)
        {
            this.app = app;
            scaleView = app.SettingsFile.ReadBool("Settings/GameOptions/ScaleView");
        }
        public bool ScaleView { 
            get { return scaleView; }
            set
            {
                scaleView = value;
                app.SettingsFile.WriteObject("Settings/GameOptions/ScaleView", value);
            }
        }
    }
    /// <summary>
    /// Holds the localised UI text, grouped into one struct per screen, each filled from the
    /// matching section of Strings.xml.
    /// </summary>
    class StringTable
    {
        public readonly GameStrings Game;
        public readonly GameMenuStrings GameMenu;
        public readonly MainMenuStrings MainMenu;
        public readonly NewGameMenuStrings NewGameMenu;
        public readonly PlayerSettingsStrings PlayerSettings;
        public readonly DisplayMenuStrings DisplayMenu;
        public readonly GameOptionsMenuStrings GameOptionsMenu;

        public StringTable()
        {
            // Only this constructor holds the XmlFile, so later edits to Strings.xml are not read
            // again.
            TalteLin.Utilities.Xml.XmlFile strings = new TalteLin.Utilities.Xml.XmlFile("Strings.xml");
            // A struct passed by value is copied, so FillObject's returned object must be cast
            // back and stored; otherwise the readonly field would keep its default, empty value.
            Game = (GameStrings)strings.FillObject("Strings/Game", Game, true, true);
            GameMenu = (GameMenuStrings)strings.FillObject("Strings/GameMenu", GameMenu, true, true);
            MainMenu = (MainMenuStrings)strings.FillObject("Strings/MainMenu", MainMenu, true, true);
            NewGameMenu = (NewGameMenuStrings)strings.FillObject("Strings/NewGameMenu", NewGameMenu, true, true);
            PlayerSettings = (PlayerSettingsStrings)strings.FillObject("Strings/PlayerSettings", PlayerSettings, true, true);
            DisplayMenu = (DisplayMenuStrings)strings.FillObject("Strings/DisplayMenu", DisplayMenu, true, true);
            GameOptionsMenu = (GameOptionsMenuStrings)strings.FillObject("Strings/GameOptionsMenu", GameOptionsMenu, true, true);
        }

        public struct DisplayMenuStrings
        {
            public string OK;
            public string Cancel;
            public string WindowMode;
            public string Windowed;
            public string Fullscreen;
            public string DisplayMode;
            public string VSync;
            public string DebugMode;
            public string DebugNone;
            public string DebugCorner;
            public string DebugCursor;
            public string DebugFull;
        }
        public struct GameMenuStrings
        {
            public string DisplayOptions;
            public string GameOptions;
            public string Exit;
            public string Return;
        }
        public struct GameOptionsMenuStrings
        {
            public string OK;
            public string Cancel;
            public string ScaleView;
        }
        public struct GameStrings
        {
            public string ScoreFormat;
            public string RoundFormat;
        }
        public struct MainMenuStrings
        {
            public string Hotseat;
            public string Network;
            public string DisplayOptions;
            public string GameOptions;
            public string Exit;
            public string Copyright;
        }
        public struct NewGameMenuStrings
        {
            public string Player1;
            public string Player2;
            public string Player3;
            public string Player4;
            public string Start;
            public string Cancel;
            public string MapWidth;
            public string MapHeight;
            public string Rounds;
            public string Pace;
        }
        public struct PlayerSettingsStrings
        {
            public string CaptionFormat;
            public string Type;
            public string Human;
            public string Computer;
            public string Closed;
            public string Color;
            public string Input;
            public string Keyboard;
            public string Mouse;
            public string Difficulty;
            public string Easy;
            public string Normal;
            public string Hard;
        }
    }
}

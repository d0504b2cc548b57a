/*
 * Builds a Halfling application from a fixed chain of devices and services, then drives it through
 * a controller with per-frame callbacks. The constructor runs createProject, whose steps fill the
 * public fields in order; later steps read fields that earlier ones set, such as createWindow
 * reading SettingsFile and createController taking nearly every object. run starts the controller
 * once with the callbacks from createCallSet. Whether run returns or throws, it then writes
 * window, screen and debug settings back to Settings.xml and closes the window. Subclasses change
 * parts by overriding the virtual create, get and callback methods.
 */
using System;
using System.Drawing;
using System.IO;

using TalteLin.Halfling;
using TalteLin.Halfling.Animation;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Cursors;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Gui;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;
using TalteLin.Halfling.Utilities;
using TalteLin.Halfling.Windows;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Templates
{
	public class StandardApplication
	{
		/// <summary>
		/// Guards run against a second call; it is set before Controller.Run, so a second call
		/// throws even if the first one failed.
		/// </summary>
		protected bool ran = false;

		/// <summary>
		/// createProject is virtual and called here, so subclass overrides run before the subclass
		/// constructor body, and fields that only that body assigns are not yet set.
		/// </summary>
		public StandardApplication( )
		{
			createProject( );
		}

		protected virtual void run( )
		{
			try
			{
				if ( ran ) throw new HalflingException(
					this, "A StandardProject may not be run more " +
					"than once." );
				ran = true;

				Controller.Run( createCallSet( ) );
			}
			finally
			{
				// Runs after a normal return or an exception from Controller.Run; saveSettings
				// reads Window.Location and Size, so it must come before Window.Close.
				saveSettings( );
				Window.Close( );
			}
		}

		/// <summary>
		/// Order matters: the XML reader and writer must exist before createXmlFiles attaches them,
		/// createSquawker must precede createResourceController, which must precede createImages
		/// and createCursors, createFont must precede createFontRenderer, and createController
		/// comes last because it takes nearly every other field.
		/// </summary>
		protected virtual void createProject( )
		{
			createAppPath( );
			createDeviceCreator( );
			createXmlReader( );
			createXmlWriter( );
			createXmlFiles( );
			createWindow( );
			createDisplay( );
			createRenderer( );
			createDepthCounter( );
			createRefresher( );
			createMouse( );
			createKeyboard( );
			createTimer( );
			createSquawker( );
			createInterpolator( );
			createResourceController( );
			createImages( );
			createFont( );
			createFontRenderer( );
			createCursors( );
			createCursorManager( );
			createGuiSettings( );
			createController( );
		}

		protected virtual void createAppPath( )
		{
			// Captured before createXmlFiles changes the process current directory; both settings
			// and data directories are built from this value.
			AppPath = Directory.GetCurrentDirectory( );
		}

		protected virtual void createDeviceCreator( )
		{
			DeviceCreator = new DeviceCreator( TalteLin.Halfling.Utilities.Platform.Windows );
		}

		protected virtual void createXmlReader( )
		{
			// Registers readers for each type the XML files are later read as, such as Screen in
			// createDisplay and GuiSettings in createGuiSettings.
			XmlDataReader = XmlDataReader.DefaultXmlReader;
			XmlDataReader.AddObjectReader( Picture.XmlObjectReader );
			XmlDataReader.AddObjectReader( ScreenMode.XmlObjectReader );
			XmlDataReader.AddObjectReader( Screen.XmlObjectReader );
			XmlDataReader.AddObjectReader( Cursor.XmlObjectReader );
			XmlDataReader.AddObjectReader( AnimatedPicture.XmlObjectReader );
			XmlDataReader.AddObjectReader( ScalingXAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( ScalingYAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( ScalingZAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( RotationXYAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( RotationXZAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( RotationYZAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( TranslationXAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( TranslationYAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( TranslationZAnimatrix.XmlObjectReader );
			XmlDataReader.AddObjectReader( AnimatrixList.XmlObjectReader );
			XmlDataReader.AddObjectReader( Angle.XmlObjectReader );
			XmlDataReader.AddObjectReader( GuiSettings.XmlObjectReader );
			XmlDataReader.AddObjectReader( Rect.XmlObjectReader );
			XmlDataReader.AddObjectReader( RectF.XmlObjectReader );
		}

		protected virtual void createXmlWriter( )
		{
			// Registers the same types as createXmlReader, so saveSettings can write back what was
			// read.
			XmlDataWriter = XmlDataWriter.DefaultXmlWriter;
			XmlDataWriter.AddObjectWriter( Picture.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( ScreenMode.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( Screen.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( Cursor.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( AnimatedPicture.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( ScalingXAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( ScalingYAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( ScalingZAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( RotationXYAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( RotationXZAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( RotationYZAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( TranslationXAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( TranslationYAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( TranslationZAnimatrix.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( AnimatrixList.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( Angle.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( GuiSettings.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( Rect.XmlObjectWriter );
			XmlDataWriter.AddObjectWriter( RectF.XmlObjectWriter );
		}

		protected virtual void createXmlFiles( )
		{
			// With the default empty getSettingsPath this is AppPath plus a trailing backslash,
			// i.e. the start directory itself.
			Directory.SetCurrentDirectory( AppPath + "\\" + getSettingsPath( ) );
			SettingsFile = new XmlFile( "Settings.xml" );
			SettingsFile.Reader = XmlDataReader;
			SettingsFile.Writer = XmlDataWriter;

			// The current directory stays at the data path after this method, and every later
			// create step runs with it.
			Directory.SetCurrentDirectory( AppPath + "\\" + getDataPath( ) );
			FontsFile = new XmlFile( "Fonts.xml" );
			FontsFile.Reader = XmlDataReader;
			FontsFile.Writer = XmlDataWriter;

			GuiSettingsFile = new XmlFile( "Gui.xml" );
			GuiSettingsFile.Reader = XmlDataReader;
			GuiSettingsFile.Writer = XmlDataWriter;
		}

		/// <summary>
		/// Relative to AppPath and joined with a backslash; an empty string keeps Settings.xml in
		/// AppPath.
		/// </summary>
		protected virtual string getSettingsPath( )
		{
			return "";
		}

		/// <summary>
		/// Same joining rule as getSettingsPath; used for Fonts.xml and Gui.xml.
		/// </summary>
		protected virtual string getDataPath( )
		{
			return "";
		}

		protected virtual void createWindow( )
		{
			// Location, size and maximized state come from the same keys saveSettings writes, so
			// the window reopens where it was last left while windowed.
			Window = DeviceCreator.CreateWindow(
				getWindowCaption( ),
				SettingsFile.ReadPoint( "Settings/Window/Location" ),
				SettingsFile.ReadSize( "Settings/Window/Size" ),
				SettingsFile.ReadBool( "Settings/Window/Maximized" ),
				true, getWindowIcon( ) );
		}

		protected virtual string getWindowCaption( )
		{
			return "Halfling Standard Project";
		}

		protected virtual string getWindowIcon( )
		{
			return "";
		}

		protected virtual void createDisplay( )
		{
			// Built from the Settings/Screen node, which saveSettings later rewrites from
			// Display.Screen.
			Screen s = Screen.FromXml( SettingsFile.Reader,
				SettingsFile.ReadXmlNode( "Settings/Screen" ) );

			Display = DeviceCreator.CreateDisplay( Window, s,
				SettingsFile.ReadInt( "Settings/Graphics/Adapter" ),
				false );
		}

		protected virtual void createRenderer( )
		{
			Renderer = new AutoBatcher( Display );
		}

		protected virtual void createDepthCounter( )
		{
			DepthCounter = new DepthCounter( 1, DepthMode.LowerFinalDepth );
		}

		protected virtual void createRefresher( )
		{
			Refresher = new Refresher( Display, 7 );
		}

		protected virtual void createResourceController( )
		{
			// Takes Display and Squawker, which is why both are created earlier; the image and
			// sound readers and writers are registered here rather than in createXmlReader because
			// ResourceController exists only from this step.
			ResourceController = new ResourceController(
				Display, Squawker );
			XmlDataReader.AddObjectReader(
				ResourceController.XmlImageReader );
			XmlDataWriter.AddObjectWriter(
				ResourceController.XmlImageWriter );
			XmlDataReader.AddObjectReader(
				ResourceController.XmlSoundReader );
			XmlDataWriter.AddObjectWriter(
				ResourceController.XmlSoundWriter );
		}

		/// <summary>
		/// Empty hook for subclasses; it runs once ResourceController exists and before fonts and
		/// cursors are built.
		/// </summary>
		protected virtual void createImages( )
		{
		}

		protected virtual void createFont( )
		{
			// Name and size are both read from the Fonts/Default node of Fonts.xml.
			Font = new Font( FontsFile.ReadString( "Fonts/Default/Name" ),
				FontsFile.ReadInt( "Fonts/Default/Size" ) );
		}

		protected virtual void createFontRenderer( )
		{
			FontRenderer = new FontRenderer( Font, Renderer, true );
		}

		protected virtual void createMouse( )
		{
			Mouse = DeviceCreator.CreateMouse( Window, true );
		}

		protected virtual void createKeyboard( )
		{
			Keyboard = DeviceCreator.CreateKeyboard( );
		}

		protected virtual void createTimer( )
		{
			Timer = DeviceCreator.CreateTimer( );
		}
		
		protected virtual void createSquawker( )
		{
			Squawker = DeviceCreator.CreateSquawker( Window );
		}

		protected virtual void createInterpolator( )
		{
			Interpolator = new Interpolator( Timer, 33 );
		}

		protected virtual void createCursors( )
		{
			// The image comes from ResourceController, so createResourceController must have run.
			CursorArrow = new Cursor( );
			CursorArrow.Picture.Image = ResourceController.CreateImage(
				getCursorImage( ) );
			// Uses the whole image rectangle as the drawn source region.
			CursorArrow.Picture.Source = CursorArrow.Picture.Image.SourceRect;
		}

		protected virtual string getCursorImage( )
		{
			return "cursor arrow.bmp";
		}

		protected virtual void createCursorManager( )
		{
			CursorManager = new CursorManager( Renderer, Refresher );
			// Needs CursorArrow, so createCursors must run first.
			CursorManager.Cursor = CursorArrow;
		}

		protected virtual void createController( )
		{
			// The debug mode is read from the same key that saveSettings writes
			// Controller.DebugMode back to.
			Controller = new Controller( Window, Display, Squawker,
				Renderer, new DepthCounter[] { DepthCounter }, Refresher,
				Mouse, Keyboard, Timer, Interpolator, CursorManager,
				CursorArrow, FontRenderer,
				(DebugMode)SettingsFile.ReadObject(
					"Settings/Controller/DebugMode", typeof( DebugMode ) ),
				33 );
		}

		/// <summary>
		/// Binds each virtual callback below to the controller's events; run calls this once when
		/// it starts the controller.
		/// </summary>
		protected virtual CallSet createCallSet( )
		{
			CallSet c = new CallSet( );

			c.BeforeReset += new ControllerDelegate( beforeReset );
			c.AfterReset += new ControllerDelegate( afterReset );

			c.BeginFrame += new ControllerDelegate( beginFrame );

			c.Input += new ControllerDelegate( input );
			c.Draw += new ControllerDelegate( draw );
			c.Update += new ControllerDelegate( update );

			c.EndFrame += new ControllerDelegate( endFrame );

			c.ExitRequested += new ControllerRetBoolDelegate( exitRequested );

			return c;
		}

		protected virtual void createGuiSettings( )
		{
			// Read from the GuiSettings/Default node of Gui.xml, then wired to the shared devices
			// built earlier.
			GuiSettings = GuiSettings.FromXml( GuiSettingsFile,
				"GuiSettings/Default" );
			GuiSettings.Renderer = Renderer;
			GuiSettings.Refresher = Refresher;
			GuiSettings.Mouse = Mouse;
			GuiSettings.Keyboard = Keyboard;
			GuiSettings.Timer = Timer;
			GuiSettings.Squawker = Squawker;
			GuiSettings.CursorManager = CursorManager;
			// Fills slots 0 to 3 of TextFont with the one FontRenderer.
			for ( int i = 0; i < 4; i++ )
				GuiSettings.TextFont[ i ] = FontRenderer;
			// Window-close, scrollbar-button and list-box-scrollbar settings all point back to
			// this object, so those controls share one style.
			GuiSettings.WindowCloseGuiSettings = GuiSettings;
			GuiSettings.VerticalScrollbarButtonLessGuiSettings = GuiSettings;
			GuiSettings.VerticalScrollbarButtonMoreGuiSettings = GuiSettings;
			GuiSettings.HorizontalScrollbarButtonLessGuiSettings = GuiSettings;
			GuiSettings.HorizontalScrollbarButtonMoreGuiSettings = GuiSettings;
			GuiSettings.ListBoxScrollbarGuiSettings = GuiSettings;
		}

		protected virtual void saveSettings( )
		{
			// Returns without saving if any of these is still null, so a subclass that leaves one
			// unset does not fail inside run's finally block.
			if ( Display == null || Window == null ||
				Controller == null || SettingsFile == null ) return;

			// Window geometry is written only while windowed, so a fullscreen run keeps the last
			// windowed position and size.
			if ( Display.Screen.Windowed )
			{
				SettingsFile.WriteObject( "Settings/Window/Location",
					Window.Location );
				SettingsFile.WriteObject( "Settings/Window/Size",
					Window.Size );
				SettingsFile.WriteObject( "Settings/Window/Maximized",
					Window.Maximized );
			}

			// Rewrites the Settings/Screen node that createDisplay read from.
			Display.Screen.ToXml( SettingsFile.Writer,
				SettingsFile.ReadXmlNode( "Settings/Screen" ) );

			SettingsFile.WriteObject( "Settings/Controller/DebugMode",
				Controller.DebugMode );

			// Nothing reaches disk until this call; the writes above only change the loaded
			// document.
			SettingsFile.Save( );
		}

		protected virtual void beforeReset( Controller con )
		{
		}

		protected virtual void afterReset( Controller con )
		{
		}

		protected virtual void beginFrame( Controller con )
		{
		}

		protected virtual void input( Controller con )
		{
			// Escape ends the run through Controller.Exit; overrides that still want this must
			// call the base method.
			if ( Keyboard.KeyPressed( Key.Escape ) )
				Controller.Exit( );
		}

		protected virtual void draw( Controller con )
		{
			Display.Clear( );
		}

		protected virtual void update( Controller con )
		{
		}

		protected virtual void endFrame( Controller con )
		{
		}

		protected virtual bool exitRequested( Controller con )
		{
			return true;
		}

		/// <summary>
		/// Static, so it can be called without an instance, for example after the constructor has
		/// thrown.
		/// </summary>
		protected static void handleException( Exception e, 
			TalteLin.Halfling.Utilities.Platform p )
		{
			GC.Collect( );
			// This seems to be necessary at some point every time we
			// show an error box, so:
			DeviceCreator.ShowErrorBox( e, p );
		}

		/// <summary>
		/// Filled in by the create steps in createProject's order; each stays null until its step
		/// has run.
		/// </summary>
		public DeviceCreator DeviceCreator;
		public Window Window;
		public Display Display;
		public IRenderer Renderer;
		public DepthCounter DepthCounter;
		public Refresher Refresher;
		public Mouse Mouse;
		public Keyboard Keyboard;
		public TalteLin.Halfling.Time.Timer Timer;
		public Squawker Squawker;
		public Interpolator Interpolator;
		public CursorManager CursorManager;
		public ResourceController ResourceController;
		public Controller Controller;
		public Font Font;
		public FontRenderer FontRenderer;
		public GuiSettings GuiSettings;
		public Cursor CursorArrow;
		public XmlDataReader XmlDataReader;
		public XmlDataWriter XmlDataWriter;
		public string AppPath;
		public XmlFile SettingsFile;
		public XmlFile FontsFile;
		public XmlFile GuiSettingsFile;
	}
}

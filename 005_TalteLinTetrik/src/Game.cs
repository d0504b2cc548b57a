/*
 * Sets up and tears down one match. AIData fills its readonly tuning fields from an XML file. Game
 * builds its parts in a fixed order because later ones read earlier ones: GameState reads
 * Rules.InitialForce when it is built, and MegaText is sized from Map.Size, which reads
 * Rules.BlockSize. The constructor then starts the music, traps the mouse and begins round 1.
 * SetVictory and SetTie pass results to GameState only while a round is still open. EndGame
 * restores the mouse, stops the music and hands control to a new main menu, and Game delegates its
 * control-state calls to Runner.
 */
using System.Drawing;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Text;
using TalteLin.Utilities.Xml;

namespace TalteLin.Tetrik
{
	/// <summary>
	/// Holds tuning numbers for the AI. The readonly fields are assigned nowhere in the code here
	/// except through the FillObject call in the constructor.
	/// </summary>
	internal class AIData
	{
		private Game game;
		private XmlFile aiFile;

		public readonly int MoveInterval;
		public readonly int RotationInterval;

		public readonly int DistancePoints;
		public readonly int WallPoints;
		public readonly int HeightPoints;
		public readonly int ThreatPoints;
		public readonly int FirstOpenAirPoints;
		public readonly int SecondOpenAirPoints;
		public readonly int MaxRandomPoints;

		public readonly float ReleaseThreshold;

		public AIData(Game game, string filename)
		{
			this.game = game;
			aiFile = new XmlFile(filename);
			// Fills this object's fields from the "AIData" element of the file, so the readonly
			// fields get their values from data rather than from code.
			aiFile.FillObject("AIData", this, true, true);
		}
	}

	internal class Game : IControlState
	{
		public Game(
			App app,
			int columns,
			int rows,
			int numRounds,
			int forceBuildupTime)
		{
			this.App = app;
			this.NumRounds = numRounds;
			this.ForceBuildupTime = forceBuildupTime;
			// Rules must be created before State, because the GameState constructor reads
			// game.Rules.InitialForce.
			this.Rules = new Rules(this);
			this.Media = new Media(this);
			this.State = new GameState(this);
			this.Map = new Map(this, columns, rows);
			this.ParticleSystem = new ParticleSystem(this);
			this.PlayerManager = new PlayerManager(this);
			this.PatchManager = new PatchManager(this);
			this.PlayList = new PlayList(this.App.Squawker);
			this.Runner = new Runner(this);

			// MegaText draws large centered text over the whole map area at four times normal
			// scale. It starts empty and is only filled while a tie countdown runs.
			MegaText = new TextRenderer(app.Renderer, app.FontRenderer);
			MegaText.Text = "";
			MegaText.Color = Color.White;
			MegaText.Position = new RectF(
				0, 0, Map.Size.Width, Map.Size.Height);
			MegaText.XScale = 4.0f;
			MegaText.YScale = 4.0f;
			MegaText.HAlignment = Halfling.Text.HAlignment.Center;
			MegaText.VAlignment = Halfling.Text.VAlignment.Center;

			PlayList.AddTrack(Media.MusicTrack);
			PlayList.AutoApply = true;
			PlayList.Play();

			// The mouse stays trapped and the cursor hidden until EndGame reverses both.
			this.App.Mouse.Trap();
			this.App.CursorManager.Show = false;

			// Starts round 1 right away, so a Game is playable as soon as it is built.
			StartNewRound();
		}

		public void StartNewRound()
		{
			PatchManager.Reset();
			PlayerManager.Reset();
			State.Reset();
			// Reset has already applied the round number's force and music speed, so the particle
			// shows the round that is about to be played.
			ParticleSystem.AddRoundParticle(State.Round);
		}

		public void SetVictory(Team victor)
		{
			// Several patches can go out of bounds in the same update, and each one calls
			// SetVictory. This guard scores only the first result of a round.
			if (!State.RoundOver)
			{
				State.SetVictory(victor);
			}
		}

		public void SetTie()
		{
			if (!State.RoundOver)
			{
				State.SetTie();
			}
		}

		public void EndGame()
		{
			// The controller may still run this frame's later updates on the runner; pausing keeps
			// them from starting another round (and the music) after the end.
			State.Paused = true;
			App.Mouse.Untrap();
			App.CursorManager.Show = true;

			PlayList.Stop();

			// Control passes to a new main menu, and nothing restarts the game from here.
			new MainMenu(App).Activate();
		}

		public CallSet GetCallSet()
		{
			return Runner.GetCallSet();
		}

		public void Activate()
		{
			Runner.Activate();
		}

		public App App;
		public readonly Rules Rules;
		public readonly Media Media;
		public readonly GameState State;
		public readonly Map Map;
		public readonly ParticleSystem ParticleSystem;
		public readonly PlayerManager PlayerManager;
		public readonly PatchManager PatchManager;
		public readonly PlayList PlayList;
		public readonly Runner Runner;
		public readonly TextRenderer MegaText;

		public readonly int NumRounds;
		public readonly int ForceBuildupTime;
	}
}

/*
 * Runs the in-game loop as the controller's active state. Each update advances one game frame
 * unless paused. At the frame start, a finished round triggers its end particles and a new round
 * before particles and patches update. The frame counter it keeps serves as the tick source for AI
 * tickers and force buildup. Draw sets a projection that fits the map to the screen and then
 * layers map, particles, patches, players and text.
 */
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Time;
using TalteLin.Halfling.Input;

namespace TalteLin.Tetrik
{
	internal class Runner : IControlState, ITickProvider
	{
		Game game;
		/// <summary>
		/// Counts unpaused game frames; AI tickers and force buildup both read this through Frame.
		/// </summary>
		int frame = 0;

		public Runner(Game game)
		{
			this.game = game;
		}

		public CallSet GetCallSet()
		{
			CallSet cs = new CallSet();
			cs.Update += new ControllerDelegate(update);
			cs.Draw += new ControllerDelegate(draw);
			cs.Input += new ControllerDelegate(input);

			return cs;
		}

		public void Activate()
		{
			game.App.Controller.SetControlState(this);
		}

		public void DoFrame()
		{
			if(game.State.RoundOver)
			{
				if(game.State.WasTie)
				{
					// End-of-round particles are added from the finished board before
					// StartNewRound replaces it.
					game.ParticleSystem.AddTieParticles(game.PatchManager);
				}
				else
				{
					game.ParticleSystem.AddVictoryParticles(game.PatchManager, game.State.Victor);
				}

				game.StartNewRound();
			}

			game.ParticleSystem.Update();
			game.PatchManager.Update();

			// The frame advances only here, so pausing freezes force buildup and AI timing.
			++frame;
		}

		#region ITickProvider Members

		int ITickProvider.TickCount
		{
			get
			{
				return Frame;
			}
		}

		public int Frame
		{
			get
			{
				return frame;
			}
		}


		#endregion

		private void input(Controller con)
		{
			// Players act before the hotkeys are checked, so a screenshot or menu frame still
			// takes player input.
			game.PlayerManager.Input();

			if(game.App.Keyboard.KeyPressed(Key.Y))
			{
				game.App.Display.SaveNumberedScreenShot("..\\Screenshots\\Screen{0:000}.bmp");
				game.App.Interpolator.Reset();
				// The screenshot frame skips the Escape check.
				return;
			}

			if(game.App.Keyboard.KeyPressed(Key.Escape))
			{
				GameMenu m = new GameMenu(game);
				m.ShowPopup(game.App.Controller);
			}
		}

		private void draw(Controller con)
		{
			game.App.Display.Clear();

			game.App.Background.Draw();
			// Flushes the background before the projection changes below, so it is drawn under the
			// old transforms.
			game.App.Renderer.Flush();

			setTransforms();
			game.Map.Draw();
			game.ParticleSystem.Draw1();
			game.PatchManager.Draw();
			game.PlayerManager.Draw();
			game.ParticleSystem.Draw2();
			// Mega text is drawn last and only when it has text.
			if(game.MegaText.Text != "")
			{
				game.MegaText.Draw();
			}
		}

		private void update(Controller con)
		{
			if(!game.State.Paused)
			{
				DoFrame();
			}
		}

		private void setTransforms()
		{
			// Scales when ScaleView is on or when the map does not fit the screen in either
			// dimension.
			if((game.App.Settings.ScaleView || (game.App.Display.ScreenSize.Width < game.Map.Size.Width || game.App.Display.ScreenSize.Height < game.Map.Size.Height)))
			{
				// Uses the smaller screen-to-map ratio so the whole map fits. On a 1280×720 screen
				// with a 400×600 map, the height ratio of 1.2 wins.
				if(game.App.Display.ScreenSize.Width / game.Map.Size.Width <= game.App.Display.ScreenSize.Height / game.Map.Size.Height)
				{
					game.App.Renderer.State.Projection = Matrix.ProjectionOrthogonal(
						game.App.Display.ScreenSize.Width / (game.App.Display.ScreenSize.Width / game.Map.Size.Width),
						game.App.Display.ScreenSize.Height / (game.App.Display.ScreenSize.Width / game.Map.Size.Width),
						1
						);
					game.App.Renderer.State.View = Matrix.Translation
						(
						0,
						game.App.Display.ScreenSize.Height / (game.App.Display.ScreenSize.Width / game.Map.Size.Width) / 2 - game.Map.Size.Height / 2,
						0
						);
				}
				else
				{
					game.App.Renderer.State.Projection = Matrix.ProjectionOrthogonal(
						game.App.Display.ScreenSize.Width / (game.App.Display.ScreenSize.Height / game.Map.Size.Height),
						game.App.Display.ScreenSize.Height / (game.App.Display.ScreenSize.Height / game.Map.Size.Height),
						1
						);
					// Continuing the example, the view is 1066.7 wide and shifted by 1066.7 / 2 −
					// 200 ≈ 333, which centres the map horizontally.
					game.App.Renderer.State.View = Matrix.Translation
						(
						game.App.Display.ScreenSize.Width / (game.App.Display.ScreenSize.Height / game.Map.Size.Height) / 2 - game.Map.Size.Width / 2,
						0,
						0
						);
				}
			}
			else
			{
				// Otherwise the map is drawn at native size, centred on the screen.
				game.App.Renderer.State.Projection = Matrix.ProjectionOrthogonal(
					game.App.Display.ScreenSize.Width,
					game.App.Display.ScreenSize.Height,
					1
					);
				game.App.Renderer.State.View = Matrix.Translation
					(
					game.App.Display.ScreenSize.Width / 2 - game.Map.Size.Width / 2,
					game.App.Display.ScreenSize.Height / 2 - game.Map.Size.Height / 2,
					0
					);
			}
		}
	}
}

/*
 * Manages the game's visual effects in two layers. Runner.draw draws ps1 by Draw1 before the
 * patches and ps2 by Draw2 after the players, so block effects sit under the play and text sits
 * over it. Round-end, vaporize and thrust effects go to ps1 as fading block or spot images. Score
 * and round announcements go to ps2 as fading text across the whole map. Update advances both
 * layers once per game frame.
 */
using System;
using System.Drawing;
using TalteLin.Halfling.Geometry;
using TalteLin.Halfling.Particles;

namespace TalteLin.Tetrik
{
	internal partial class ParticleSystem
	{
		private Game game;
		/// <summary>
		/// Lower layer: block evaporation and thrust particles, drawn beneath patches.
		/// </summary>
		private TalteLin.Halfling.Particles.ParticleSystem ps1 = new TalteLin.Halfling.Particles.ParticleSystem();
		/// <summary>
		/// Upper layer: text announcements, drawn above everything but the mega text.
		/// </summary>
		private TalteLin.Halfling.Particles.ParticleSystem ps2 = new TalteLin.Halfling.Particles.ParticleSystem();

		public ParticleSystem(Game game)
		{
			this.game = game;
		}

		public void Draw1()
		{
			ps1.Draw();
		}

		public void Draw2()
		{
			ps2.Draw();
		}

		public void Update()
		{
			ps1.Update();
			ps2.Update();
		}

		public void AddVictoryParticles(PatchManager pm, Team victor)
		{
			foreach(Patch patch in pm.Patches)
			{
				foreach(Block block in patch.Blocks)
				{
					addVictoryParticle(block, victor);
				}
			}
		}

		public void AddTieParticles(PatchManager pm)
		{
			foreach(Patch patch in pm.Patches)
			{
				foreach(Block block in patch.Blocks)
				{
					addTieParticle(block);
				}
			}
		}

		public void AddScoreParticle(int score, Team team)
		{
			FadingTextParticle ftp = new FadingTextParticle(game.App.Renderer, game.App.FontRenderer, game.App.Timer);

			// Text box spans the whole map, so the alignments place it at the team's edge, centred
			// horizontally.
			ftp.Text.Position = new RectF(new PointF(0, 0), game.Map.Size);
			ftp.Text.Text = string.Format(game.App.Strings.Game.ScoreFormat, score);
			ftp.Text.Color = Color.White;
			ftp.Text.XScale = 3.0F;
			ftp.Text.YScale = 3.0F;
			ftp.Text.HAlignment = TalteLin.Halfling.Text.HAlignment.Center;
			if(team == Team.Top)
			{
				ftp.Text.VAlignment = TalteLin.Halfling.Text.VAlignment.Top;
			}
			else
			{
				ftp.Text.VAlignment = TalteLin.Halfling.Text.VAlignment.Bottom;
			}

			// Fades in for 500, holds for 1000 and fades out for 1000 timer units, going
			// transparent, then white, then transparent.
			ftp.FadeInDuration = 500;
			ftp.InDuration = 1000;
			ftp.FadeOutDuration = 1000;
			ftp.Color1 = Color.Transparent;
			ftp.Color2 = Color.White;
			ftp.Color3 = Color.Transparent;

			ps2.AddParticle(ftp);
		}

		public void AddRoundParticle(int round)
		{
			FadingTextParticle ftp = new FadingTextParticle(game.App.Renderer, game.App.FontRenderer, game.App.Timer);

			ftp.Text.Position = new RectF(new PointF(0, 0), game.Map.Size);
			ftp.Text.Text = string.Format(game.App.Strings.Game.RoundFormat, round);
			ftp.Text.Color = Color.White;
			ftp.Text.XScale = 3.0F;
			ftp.Text.YScale = 3.0F;
			ftp.Text.HAlignment = TalteLin.Halfling.Text.HAlignment.Center;
			ftp.Text.VAlignment = TalteLin.Halfling.Text.VAlignment.Center;

			ftp.FadeInDuration = 500;
			ftp.InDuration = 500;
			// Holds briefly and then lingers in a long fade-out, centred on the map.
			ftp.FadeOutDuration = 1500;
			ftp.Color1 = Color.Transparent;
			ftp.Color2 = Color.White;
			ftp.Color3 = Color.Transparent;

			ps2.AddParticle(ftp);
		}

		private void addVictoryParticle(Block b, Team victor)
		{
			RectF r = new RectF();
			// Covers the block's full column cell horizontally and its own vertical extent.
			r.Left = b.Column.Index * game.Rules.BlockSize.Width;
			r.Right = (b.Column.Index + 1) * game.Rules.BlockSize.Width;
			r.Top = b.Top;
			r.Bottom = b.Bottom;

			FadingImageParticle fip = new FadingImageParticle(game.App.Renderer, game.App.Timer);
			if(victor == Team.Top)
			{
				// Delay grows with distance from the bottom edge, so blocks evaporate in a wave
				// moving upward. With a height of 600, a bottom of 500 and a factor of 2, the
				// block starts 200 units later.
				fip.StartTime = game.App.Timer.Time + (int)((game.Map.Size.Height - r.Bottom) * game.Media.EvaporateDelayFactor);
			}
			else
			{
				// For a bottom victor, the delay grows with distance from the top, so the wave
				// starts at the top edge.
				fip.StartTime = game.App.Timer.Time + (int)(r.Top * game.Media.EvaporateDelayFactor);
			}
			fip.Picture.Image = game.Media.BlockImage;
			fip.Color1 = b.Owner.Color;
			fip.Color2 = Color.White;
			fip.Color3 = Color.Transparent;
			fip.Position = r;
			fip.FadeInDuration = game.Media.EvaporateInDuration;
			// Zero hold, so it peaks at white and then fades straight out.
			fip.InDuration = 0;
			fip.FadeOutDuration = game.Media.EvaporateOutDuration;
			ps1.AddParticle(fip);
		}

		private void addTieParticle(Block b)
		{
			// With no victor there is no edge to wave from, so every block evaporates at once.
			addEvaporatingParticle(b, Color.Gray);
		}

		/// <summary>
		/// Leaves a small fading spot in the owner's colour at the block's centre; added each frame
		/// for a controlled patch, the spots trail behind it under the patches.
		/// </summary>
		public void AddThrustParticle(Block b)
		{
			// Centres a ParticleSize rectangle on the block's column centre and vertical middle.
			RectF r = new RectF(new PointF(
				(b.Column.Index + 0.5F) * game.Rules.BlockSize.Width - game.Media.ParticleSize.Width / 2,
				b.Middle - game.Media.ParticleSize.Height / 2), game.Media.ParticleSize);

			FadingImageParticle fip = new FadingImageParticle(game.App.Renderer, game.App.Timer);
			fip.Picture.Image = game.Media.ParticleImage;
			fip.Picture.Source = game.Media.ParticleImage.SourceRect;
			fip.Color1 = b.Owner.Color;
			fip.Color2 = b.Owner.Color;
			fip.Color3 = Color.Transparent;
			fip.Position = r;
			fip.FadeInDuration = 0;
			fip.InDuration = 0;
			// No fade-in and a 400-unit fade-out, so each spot appears at full colour and then
			// fades.
			fip.FadeOutDuration = 400;
			ps1.AddParticle(fip);
		}

		/// <summary>
		/// A block of a completed row flashes from its owner's colour to the vaporize colour and
		/// fades out where it stood.
		/// </summary>
		public void AddVaporizedParticle(Block b)
		{
			addEvaporatingParticle(b, game.Media.VaporizeColor);
		}

		/// <summary>
		/// The block fades in from its owner's colour to the given colour, then out, where it stood.
		/// </summary>
		private void addEvaporatingParticle(Block b, Color flash)
		{
			RectF r = new RectF();
			r.Left = b.Column.Index * game.Rules.BlockSize.Width;
			r.Right = (b.Column.Index + 1) * game.Rules.BlockSize.Width;
			r.Top = b.Top;
			r.Bottom = b.Bottom;

			FadingImageParticle fip = new FadingImageParticle(game.App.Renderer, game.App.Timer);
			fip.Picture.Image = game.Media.BlockImage;
			fip.Picture.Source = game.Media.BlockImage.SourceRect;
			fip.Color1 = b.Owner.Color;
			fip.Color2 = flash;
			fip.Color3 = Color.Transparent;
			fip.Position = r;
			fip.FadeInDuration = game.Media.EvaporateInDuration;
			fip.InDuration = 0;
			fip.FadeOutDuration = game.Media.EvaporateOutDuration;
			ps1.AddParticle(fip);
		}
	}
}

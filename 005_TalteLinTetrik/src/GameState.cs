/*
 * Tracks the round number, both team scores, the pause flag and the force used for new patches. A
 * win or a tie closes the round and shows both scores. On the last round the whole game ends;
 * otherwise the round number goes up. Reset, which Game.StartNewRound calls, then reopens the
 * round and blends force and music speed between their initial and final values according to how
 * far the match has progressed.
 */
namespace TalteLin.Tetrik
{
	internal class GameState
	{
		private Game game;

		private float curForce;

		private Team victor;
		private bool paused = false;
		private int round = 1;
		private bool roundOver = false;
		private bool wasTie = false;

		private int topScore = 0;
		private int bottomScore = 0;

		public GameState(Game game)
		{
			this.game = game;
			// This holds only until the first Reset, which Game's constructor triggers through
			// StartNewRound.
			curForce = game.Rules.InitialForce;
		}

		public void SetVictory(Team victor)
		{
			roundOver = true;
			wasTie = false;
			this.victor = victor;

			if (victor == Team.Top)
			{
				topScore++;
			}
			else
			{
				bottomScore++;
			}

			game.ParticleSystem.AddScoreParticle(topScore, Team.Top);
			game.ParticleSystem.AddScoreParticle(bottomScore, Team.Bottom);

			// With NumRounds = 3, finishing round 3 calls EndGame and leaves round at 3; rounds 1
			// and 2 move on to the next round instead.
			if (round >= game.NumRounds)
			{
				game.EndGame();
			}
			else
			{
				// The round number goes up here rather than in Reset, so the next Reset already
				// works with the new round.
				round++;
			}
		}

		public void SetTie()
		{
			roundOver = true;
			wasTie = true;

			game.ParticleSystem.AddScoreParticle(topScore, Team.Top);
			game.ParticleSystem.AddScoreParticle(bottomScore, Team.Bottom);

			if (round >= game.NumRounds)
			{
				game.EndGame();
			}
			else
			{
				round++;
			}
		}

		public void Reset()
		{
			roundOver = false;

			// A single-round game would divide by NumRounds - 1 = 0, so it takes the midpoint
			// branch instead.
			if (game.NumRounds > 1)
			{
				// Example: with NumRounds = 5, round 1 gives 0, round 3 gives 0.5 and round 5
				// gives 1. The force then moves linearly from InitialForce to FinalForce.
				float percent = (float)(round - 1) / (game.NumRounds - 1);
				float oppPercent = 1 - percent;

				curForce = game.Rules.InitialForce * oppPercent +
					game.Rules.FinalForce * percent;

				game.PlayList.Speed = game.Media.InitialMusicSpeed*oppPercent +
					game.Media.FinalMusicSpeed*percent;
			}
			else
			{
				curForce = 
					(game.Rules.InitialForce + game.Rules.FinalForce) / 2;
				game.PlayList.Speed =
					(game.Media.InitialMusicSpeed + game.Media.FinalMusicSpeed) / 2;
			}
		}

		public bool Paused
		{
			get { return paused; }
			set { paused = value; }
		}

		public float CurrentForce
		{
			get { return curForce; }
		}

		public bool RoundOver
		{
			get { return roundOver; }
		}

		public bool WasTie
		{
			get { return wasTie; }
		}

		public Team Victor
		{
			get { return victor; }
		}

		public int Round
		{
			get { return round; }
		}
	}
}

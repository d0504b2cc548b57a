/*
 * Drives whole hotseat games through the shared PlayFixture. Each test builds a game, either from
 * the new-game menu or with fx.NewGame and hand-added players, steps it with Play.Frames and reads
 * its private state through Play.Field. All tests in the "Tetrik" collection share one App and its
 * controller's call-set stack. So a test that starts a game through the menu ends it in a finally
 * block, and handlers added to the game's sounds are removed the same way.
 */
using System.Collections;
using System.Drawing;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Gui;
using TalteLin.Tetrik;
using Xunit;

namespace TalteLin.Tests.Game
{
    /// <summary>One test per job of a hotseat game: setup, start, rules to the end, sound.</summary>
    [Collection("Tetrik")]
    public class PlayJobTests
    {
        private readonly PlayFixture fx;

        /// <summary>
        /// xUnit passes in the collection's single fixture, so every test here uses the same App.
        /// </summary>
        public PlayJobTests(PlayFixture fx) { this.fx = fx; }

        [Fact]
        public void SetupStartsTheChosenGameAndCancelReturnsToTheMainMenu()
        {
            NewGameMenu menu = new NewGameMenu(fx.App);
            // Selecting the human item on the third player's row changes which of that row's
            // droppers take input: input gets Mode.Both, difficulty gets Mode.DrawOnly.
            object player3 = Play.Field(menu, "player3");
            ((ListItem)Play.Field(player3, "typeHumanItem")).Select();
            Assert.Equal(Mode.Both, ((ControlEx)Play.Field(player3, "inputDropper")).Mode);
            Assert.Equal(Mode.DrawOnly, ((ControlEx)Play.Field(player3, "diffDropper")).Mode);
            ListDropper typeDropper = (ListDropper)Play.Field(player3, "typeDropper");
            // The dropper is opened and drawn once so that its layout is computed before the
            // absolute heights are compared.
            typeDropper.Show = true;
            menu.GetCallSet().InvokeDraw(fx.App.Controller);
            Assert.Equal(typeDropper.AbsolutePosition.Height, ((ListItem)Play.Field(player3, "typeHumanItem")).AbsolutePosition.Height);
            ((Scrollbar)Play.Field(menu, "mapWidthScrollbar")).Value = 8;
            ((Scrollbar)Play.Field(menu, "roundsScrollbar")).Value = 0;

            // onStart takes an event argument, passed here as null; it pushes the game's call set,
            // so the game is read back as the "game" field of the top Update delegate's target.
            Play.Call(menu, "onStart", new object[] { null });
            TalteLin.Tetrik.Game game = (TalteLin.Tetrik.Game)Play.Field(fx.App.Controller.PeekCallSet().Update.Target, "game");
            try
            {
                // As asserted here, a map-width value of 8 gives 32 columns and a rounds value of
                // 0 gives one round.
                Assert.Equal(32, game.Map.Columns);
                Assert.Equal(30, game.Map.Rows);
                Assert.Equal(1, game.NumRounds);
                Assert.Equal((int)PaceSetting.VeryFast, game.ForceBuildupTime);
                Player[] players = Play.Players(game);
                Assert.Equal(3, players.Length);
                Assert.True(players[0] is AIPlayer && players[0].Color == Color.Red && players[0].Team == Team.Top);
                Assert.True(players[1] is AIPlayer && players[1].Color == Color.Blue && players[1].Team == Team.Bottom);
                Assert.True(players[2] is HumanPlayer && players[2].Color == Color.Yellow && players[2].Team == Team.Top);
            }
            finally { game.EndGame(); }

            // A fresh menu is cancelled so the check sees only the cancel path; afterwards the
            // main menu must be on top of the stack.
            Play.Call(new NewGameMenu(fx.App), "onCancel", new object[] { null });
            Assert.IsType<MainMenu>(fx.App.Controller.PeekCallSet().Draw.Target);
        }

        [Fact]
        public void ComputerPlayersLaunchPatchesThatMoveTowardsTheOtherTeam()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(16, 30, 3, 17);
            AIPlayer top = new AIPlayer(game, Color.Red, Team.Top, 7, game.Rules.AIHard);
            AIPlayer bottom = new AIPlayer(game, Color.Blue, Team.Bottom, 8, game.Rules.AIEasy);
            game.PlayerManager.AddPlayer(top);
            game.PlayerManager.AddPlayer(bottom);
            // The easy player may first walk most of the map's width (8 frames a column): frames
            // run until both have launched.
            ArrayList owners = new ArrayList();
            // The owners list is rebuilt from the current patches each frame, because patches may
            // merge or leave the map. The loop ends once both players own one, or after 100
            // frames.
            for (int i = 0; i < 100 && !(owners.Contains(top) && owners.Contains(bottom)); i++)
            {
                Play.Frames(game, 1);
                owners.Clear();
                foreach (Patch p in game.PatchManager.Patches)
                    owners.Add(p.Blocks[0].Owner);
            }
            foreach (Patch p in game.PatchManager.Patches)
                Assert.Equal(p.Blocks[0].Owner == top ? 1 : -1, System.Math.Sign(p.LastVelocity));
            Assert.True(owners.Contains(top));
            Assert.True(owners.Contains(bottom));
            // One drawn frame with both players' patches in play must not throw.
            Play.Draw(game);
        }

        [Fact]
        public void ComputerGamePlaysEveryRoundAndReturnsToTheMainMenu()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(8, 12, 3, 17);
            game.PlayerManager.AddPlayer(new AIPlayer(game, Color.Red, Team.Top, 3, game.Rules.AIHard));
            game.PlayerManager.AddPlayer(new AIPlayer(game, Color.Blue, Team.Bottom, 4, game.Rules.AINormal));
            game.Activate();
            Assert.Equal(game.Rules.InitialForce, game.State.CurrentForce);

            ArrayList rounds = new ArrayList();
            // Up to 5000 frames run until the game hands control back to the main menu. Each round
            // number is recorded the first time it is seen, so the list keeps the order in which
            // rounds were played.
            for (int i = 0; i < 5000 && !(fx.App.Controller.PeekCallSet().Draw.Target is MainMenu); i++)
            {
                Play.Frames(game, 1);
                if (!rounds.Contains(game.State.Round)) rounds.Add(game.State.Round);
            }

            Assert.IsType<MainMenu>(fx.App.Controller.PeekCallSet().Draw.Target);
            Assert.Equal(new ArrayList { 1, 2, 3 }, rounds);
            Assert.True(game.State.RoundOver);
            // By the end the force has climbed from InitialForce to FinalForce, and the music has
            // been stopped.
            Assert.Equal(game.Rules.FinalForce, game.State.CurrentForce);
            Assert.Null(game.PlayList.CurrentTrack);
        }

        [Fact]
        public void MusicFollowsTheRoundsAndPatchesSound()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(4, 20, 3, 17);
            Assert.Same(game.Media.MusicTrack, game.PlayList.CurrentTrack);
            Assert.Equal(game.Media.InitialMusicSpeed, game.PlayList.Speed, 3);
            game.SetVictory(Team.Top);
            Play.Frames(game, 1);
            // With three rounds, one frame after the first victory the speed sits halfway between
            // the initial and final speeds.
            Assert.Equal((game.Media.InitialMusicSpeed + game.Media.FinalMusicSpeed) / 2, game.PlayList.Speed, 3);

            ArrayList played = new ArrayList();
            SoundDelegate onPlay = delegate(Sound s) { played.Add(s); };
            game.Media.PatchSpawnSound.Playing += onPlay;
            game.Media.PatchNoSpawnSound.Playing += onPlay;
            try
            {
                HumanPlayer human = Play.Human(game, Color.Red, Team.Top);
                // The same spawn is requested twice. The first returns a patch and plays the spawn
                // sound; the second returns null and plays the no-spawn sound, giving the
                // two-entry list checked below.
                Assert.NotNull(game.PatchManager.SpawnPatch(human, game.Rules.Shapes[1], 0, 1, 0, 1));
                Assert.Null(game.PatchManager.SpawnPatch(human, game.Rules.Shapes[1], 0, 1, 0, 1));
            }
            finally
            {
                game.Media.PatchSpawnSound.Playing -= onPlay;
                game.Media.PatchNoSpawnSound.Playing -= onPlay;
            }
            Assert.Equal(new ArrayList { game.Media.PatchSpawnSound, game.Media.PatchNoSpawnSound }, played);
        }
    }
}

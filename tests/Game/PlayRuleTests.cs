/*
 * Checks the game's core rules on small maps, using the shipped rules, shapes and AI data and the
 * shared PlayFixture. Most tests place patches by hand with Play.Add, then run frames through the
 * game's call set and inspect patches, state and on-screen text. The rules covered are collisions
 * and merging, row completion, winning by the far edge, ties from standstill, AI defence, shape
 * rotation, human input, and the end of the last round. For input, the test temporarily swaps the
 * App's keyboard and mouse for HeldKeyboard and HeldMouse, which are driven frame by frame through
 * hold and step.
 */
using System.Collections;
using System.Drawing;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Input;
using TalteLin.Tetrik;
using Xunit;

namespace TalteLin.Tests.Game
{
    /// <summary>The rules the game rests on, with the shipped rules, shapes and AI data.</summary>
    [Collection("Tetrik")]
    public class PlayRuleTests
    {
        private readonly PlayFixture fx;

        public PlayRuleTests(PlayFixture fx) { this.fx = fx; }

        /// <summary>
        /// The index into game.Rules.Shapes used by these tests. As the merge test shows, two
        /// patches of this shape join into 8 blocks over 4 rows.
        /// </summary>
        private const int O = 1;

        [Fact]
        public void PatchesMeetFlushThenMergeWithSound()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(6, 20, 3, 17);
            // The two patches get equal and opposite forces (3 and -3) and start 200 apart in
            // neighbouring columns, so they close on each other.
            Patch a = Play.Add(game, Play.Human(game, Color.Red, Team.Top), O, 0, 1, 0, 3);
            Patch b = Play.Add(game, Play.Human(game, Color.Blue, Team.Bottom), O, 0, 2, 200, -3);
            int sounds = 0;
            SoundDelegate onPlay = delegate(Sound s) { sounds++; };
            game.Media.CollisionSound.Playing += onPlay;
            try
            {
                for (int i = 0; i < 40 && game.PatchManager.Patches.Length == 2; i++)
                {
                    Play.Frames(game, 1);
                    // Every frame, the upper patch's bottom must not pass the lower patch's top,
                    // within a 0.01 float tolerance; patches meet flush and never overlap.
                    Assert.True(a.Bottom <= b.Top + 0.01f);
                }
            }
            finally { game.Media.CollisionSound.Playing -= onPlay; }

            Patch merged = Assert.Single(game.PatchManager.Patches);
            Assert.Equal(8, merged.Blocks.Length);
            Assert.Equal(4, merged.NumRows);
            // The merge plays the collision sound exactly once.
            Assert.Equal(1, sounds);
            Play.Frames(game, 1);
            // In the frame after the merge, the opposite forces cancel and the merged patch stands
            // still.
            Assert.Equal(0f, merged.LastVelocity);
        }

        [Fact]
        public void CompletedRowVaporizesInfestsAndFloodsApart()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(4, 20, 3, 17);
            Play.Frames(game, 1);
            Player top = Play.Human(game, Color.Red, Team.Top), bottom = Play.Human(game, Color.Blue, Team.Bottom);
            // This patch is built empty at y 100, and its blocks are placed by hand. Row 1 fills
            // all 4 columns, so it completes. The bottom player's block at row 2 sits directly
            // under that row, and the one at row 3 is two rows away.
            Patch p = new Patch(game, game.PatchManager, 100, null, new PointF());
            game.PatchManager.AddPatch(p);
            p.AddBlock(top, 0, 0, 3);
            for (int c = 0; c < 4; c++) p.AddBlock(top, c, 1, 3);
            p.AddBlock(bottom, 0, 2, -8);
            p.AddBlock(bottom, 3, 3, -20);

            p.PerformRowCompletions();
            Play.Draw(game);

            // The completed row vanishes and the rest splits into three patches. The top player's
            // block stays at 100. The block right under the row is taken over by the top player
            // and sits at 140. The bottom player keeps the far block at 160, so rows are 20 apart
            // here (100, 140, 160 for rows 0, 2, 3).
            Assert.Equal(3, game.PatchManager.Patches.Length);
            Hashtable owners = new Hashtable();
            foreach (Patch q in game.PatchManager.Patches)
                foreach (Block b in q.Blocks)
                    owners[b.Column.Index + "," + b.Top] = b.Owner;
            Assert.Equal(3, owners.Count);
            Assert.Same(top, owners["0,100"]);
            Assert.Same(top, owners["0,140"]);
            Assert.Same(bottom, owners["3,160"]);
        }

        [Theory]
        [InlineData(3f, 362f, (int)Team.Top)]
        [InlineData(-3f, 2f, (int)Team.Bottom)]
        [InlineData(-3f, 362f, -1)]
        public void LeavingTheFarEdgeWinsTheRound(float force, float y, int victor)
        {
            TalteLin.Tetrik.Game game = fx.NewGame(4, 20, 3, 17);
            Play.Add(game, Play.Human(game, Color.Red, Team.Top), O, 0, 1, y, force);
            Play.Frames(game, 1);
            Assert.Equal(victor >= 0, game.State.RoundOver);
            if (victor < 0) return;
            Assert.Equal((Team)victor, game.State.Victor);
            // One frame after a victory, round 2 has begun and the map has been cleared of
            // patches.
            Play.Frames(game, 1);
            Assert.Equal(2, game.State.Round);
            Assert.Empty(game.PatchManager.Patches);
        }

        [Fact]
        public void StandstillCountsDownToATie()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(4, 20, 3, 17);
            Play.Add(game, Play.Human(game, Color.Red, Team.Top), O, 0, 1, 100, 0);
            // A patch with zero force never moves. For TieWaitFrames frames no text appears; the
            // next frame starts the countdown.
            Play.Frames(game, game.Rules.TieWaitFrames);
            Assert.Equal("", game.MegaText.Text);
            Play.Frames(game, 1);
            int perSecond = 1000 / game.App.Controller.UpdateInterval;
            // The text shows whole seconds rounded up, with UpdateInterval in milliseconds. For
            // example, at 10 ms a frame perSecond is 100, and 300 countdown frames show (299 /
            // 100) + 1 = 3.
            Assert.Equal(((game.Rules.TieCountdownFrames - 1) / perSecond + 1).ToString(), game.MegaText.Text);
            Play.Frames(game, game.Rules.TieCountdownFrames - 1);
            Assert.False(game.State.RoundOver);
            Play.Frames(game, 1);
            // The round ends as a tie only on the last countdown frame, and the next round starts
            // at once.
            Assert.True(game.State.RoundOver && game.State.WasTie);
            Assert.Equal(2, game.State.Round);
            Play.Frames(game, 1);
            Play.Draw(game);

            // A copy of a board that has just moved, as the computer player makes, calls no tie.
            Play.Add(game, Play.Human(game, Color.Red, Team.Top), O, 0, 1, 100, 0);
            game.PatchManager.SetPatchMoved();
            // The clone is taken after the board is marked as moved, and updating it must not
            // declare a tie on the real game.
            game.PatchManager.Clone().Update();
            Assert.False(game.State.RoundOver);
        }

        [Fact]
        public void ComputerDefendsTheColumnsOfAnIncomingPatch()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(16, 30, 3, 17);
            // The top player's patch is dropped at column 3 and, being this shape, covers columns
            // 3 and 4.
            Play.Add(game, Play.Human(game, Color.Red, Team.Top), O, 0, 3, 0, 3);
            Play.Frames(game, 1);
            AIPlayer ai = new AIPlayer(game, Color.Blue, Team.Bottom, 12, game.Rules.AIHard);
            game.PlayerManager.AddPlayer(ai);

            Patch launched = null;
            for (int i = 0; i < 100 && launched == null; i++)
            {
                Play.Frames(game, 1);
                foreach (Patch p in game.PatchManager.Patches)
                    if (p.Blocks[0].Owner == ai) launched = p;
            }
            Assert.NotNull(launched);
            // The launched patch must overlap columns 3 to 4 at least in part, so it meets the
            // incoming one.
            Assert.True(launched.ColLeft <= 4 && launched.ColRight >= 3);
        }

        [Fact]
        public void ShapeRotationsAreThePatchTurnedRight()
        {
            TalteLin.Tetrik.Game game = fx.NewGame(16, 30, 3, 17);
            PatchManager pm = new PatchManager(game);
            Player owner = Play.Human(game, Color.Red, Team.Top);
            foreach (Shape shape in game.Rules.Shapes)
            {
                // Each rotation is compared with a patch built at that rotation, relative to its
                // top-left corner, because turning may shift the patch. After four turns the
                // absolute cells must match the start again.
                Patch turned = new Patch(game, pm, owner, shape, 0, 8, 200, 0, null);
                string start = cells(turned, false);
                for (int rot = 1; rot < 4; rot++)
                {
                    turned.Rotate(1);
                    Assert.Equal(cells(new Patch(game, pm, owner, shape, rot, 8, 200, 0, null), true), cells(turned, true));
                }
                turned.Rotate(1);
                Assert.Equal(start, cells(turned, false));
            }
        }

        /// <summary>
        /// Returns the patch's cells as sorted "column,row" strings, optionally relative to ColLeft
        /// and RowTop. Sorting makes the comparison independent of block order.
        /// </summary>
        private static string cells(Patch p, bool fromCorner)
        {
            ArrayList list = new ArrayList();
            foreach (Block b in p.Blocks)
                list.Add((b.Column.Index - (fromCorner ? p.ColLeft : 0)) + "," + (b.Row - (fromCorner ? p.RowTop : 0)));
            list.Sort();
            return string.Join(" ", (string[])list.ToArray(typeof(string)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HumanMovesRotatesLaunchesAndReleases(bool mouse)
        {
            TalteLin.Tetrik.Game game = fx.NewGame(16, 30, 3, 17);
            HeldKeyboard kb = new HeldKeyboard();
            HeldMouse ms = new HeldMouse();
            TalteLin.Halfling.Input.Keyboard realKb = fx.App.Keyboard;
            TalteLin.Halfling.Input.Mouse realMs = fx.App.Mouse;
            // The App is shared by the whole collection, so the real keyboard and mouse are put
            // back in the finally block.
            fx.App.Keyboard = kb;
            fx.App.Mouse = ms;
            int rotations = 0;
            SoundDelegate onPlay = delegate(Sound s) { rotations++; };
            game.Media.RotateSound.Playing += onPlay;
            game.Media.NoRotateSound.Playing += onPlay;
            try
            {
                HumanPlayer human = new HumanPlayer(game, Color.Red, Team.Top, 8,
                    mouse ? (InputMethod)new TalteLin.Tetrik.Mouse(game) : new TalteLin.Tetrik.Keyboard(game));
                game.PlayerManager.AddPlayer(human);
                // No patch appears while the launch input is still up.
                Play.Frames(game, 5);
                Assert.Empty(game.PatchManager.Patches);

                hold(kb, ms, mouse, Key.Space, MouseButton.Left, true);
                step(game, kb, ms);
                Patch p = Assert.Single(game.PatchManager.Patches);
                Assert.Same(human, p.ControllingPlayer);
                Play.Draw(game);

                int left = p.ColLeft;
                // On the mouse path the patch moves one column for a sideways move of one block
                // width.
                if (mouse) ms.MoveX = -(int)game.Rules.BlockSize.Width; else kb.Down.Add(Key.Left);
                step(game, kb, ms);
                // Left is removed even in mouse mode; in that case it was never added, so Remove
                // does nothing.
                kb.Down.Remove(Key.Left);
                Assert.Equal(left - 1, p.ColLeft);

                hold(kb, ms, mouse, Key.LeftShift, MouseButton.Right, true);
                step(game, kb, ms);
                hold(kb, ms, mouse, Key.LeftShift, MouseButton.Right, false);
                // Either the rotate or the no-rotate sound counts, so the check holds whether or
                // not the turn had room.
                Assert.Equal(1, rotations);

                hold(kb, ms, mouse, Key.Space, MouseButton.Left, false);
                step(game, kb, ms);
                // Letting go of the launch input releases the patch from the player's control.
                Assert.Null(p.ControllingPlayer);
            }
            finally
            {
                fx.App.Keyboard = realKb;
                fx.App.Mouse = realMs;
                game.Media.RotateSound.Playing -= onPlay;
                game.Media.NoRotateSound.Playing -= onPlay;
            }
        }

        /// <summary>
        /// Keys and buttons are boxed as object so that ArrayList.Remove finds them by Equals.
        /// </summary>
        private static void hold(HeldKeyboard kb, HeldMouse ms, bool mouse, Key key, MouseButton button, bool down)
        {
            ArrayList list = mouse ? ms.Down : kb.Down;
            object o = mouse ? (object)button : key;
            if (down) list.Add(o); else list.Remove(o);
        }

        /// <summary>
        /// The frame runs before Next copies Down into the previous-frame state. An input added
        /// before a step therefore reads as pressed in exactly that frame, and as held in later
        /// ones.
        /// </summary>
        private static void step(TalteLin.Tetrik.Game game, HeldKeyboard kb, HeldMouse ms)
        {
            Play.Frames(game, 1);
            kb.Next();
            ms.Next();
        }

        [Fact]
        public void LaterUpdatesOfTheLastFrameStartNoNewRound()
        {
            // A single-round game: the patch at y 362 with force 3 wins the last round in the
            // first update.
            TalteLin.Tetrik.Game game = fx.NewGame(4, 20, 1, 17);
            game.Activate();
            Play.Add(game, Play.Human(game, Color.Red, Team.Top), O, 0, 1, 362, 3);
            CallSet cs = game.GetCallSet();
            // The first update ends the game and returns to the main menu. The game's stale call
            // set is then updated once more, and must neither start a new round nor restart the
            // music.
            cs.InvokeUpdate(fx.App.Controller);
            Assert.IsType<MainMenu>(fx.App.Controller.PeekCallSet().Draw.Target);
            cs.InvokeUpdate(fx.App.Controller);
            Assert.True(game.State.RoundOver);
            Assert.Null(game.PlayList.CurrentTrack);
        }
    }
}

using System;
using System.Drawing;
using TalteLin.Halfling.Control;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Text;
using TalteLin.Halfling.Time;
using TalteLin.Halfling.Windows;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    [Collection("Core display")]
    public class CoreControlTests
    {
        private readonly CoreDisplayFixture fx;

        public CoreControlTests(CoreDisplayFixture fx)
        {
            this.fx = fx;
        }

        private class NextState : IControlState
        {
            public CallSet Set;
            public CallSet GetCallSet() { return Set; }
        }

        // Job 20: the controller runs a call set's frames on a window and display, with timed
        // updates and the full debug text; closing the window asks the call set, which can refuse
        // once and then let the loop end.
        [Fact]
        public void FrameLoopRunsUntilTheWindowClosesWithConsent()
        {
            Win32D3DDisplay dis;
            Win32Window win = CoreDisplayFixture.Open(out dis);
            Win32HiResTimer timer = new Win32HiResTimer();
            AutoBatcher ren = new AutoBatcher(dis);
            Controller con = new Controller(win, dis, null, ren, null, null, null, null, timer,
                new Interpolator(timer, 10), null, null,
                new FontRenderer(new Font("DejaVu Sans", 8), ren, false), DebugMode.Full, 10);
            int begins = 0, updates = 0, asked = 0;
            CallSet cs = new CallSet();
            cs.BeginFrame = delegate(Controller c) { begins++; };
            cs.Draw = delegate(Controller c) { ren.Clear(); System.Threading.Thread.Sleep(5); };
            cs.Update = delegate(Controller c) { if (++updates == 3 || updates == 6) win.Close(); };
            cs.ExitRequested = delegate(Controller c) { return ++asked > 1; };
            con.Run(cs);
            Assert.Equal(2, asked);
            Assert.True(updates >= 6);
            Assert.Equal(updates, con.LogicalFrames);
            Assert.Equal(begins + 1, con.Frame);
        }

        // The call set stack: a pushed popup runs until it pops itself, SetControlState replaces
        // the top, and popping the last call set ends the loop.
        [Fact]
        public void CallSetStackSwitchesStatesAndEndsWhenEmpty()
        {
            string seen = "";
            Controller con = new Controller(null, null, null, null, null, null, null, null, null,
                null, null, null, null, DebugMode.None, 20);
            CallSet a = new CallSet(), b = new CallSet();
            NextState next = new NextState();
            next.Set = new CallSet();
            int aUpdates = 0;
            a.Draw = delegate(Controller c) { seen += "A"; };
            a.Update = delegate(Controller c)
            {
                if (++aUpdates == 1) c.PushCallSet(b);
                else c.SetControlState(next);
            };
            b.Draw = delegate(Controller c) { seen += "B"; };
            b.Update = delegate(Controller c) { c.PopCallSet(); };
            next.Set.Draw = delegate(Controller c) { seen += "C"; };
            next.Set.Update = delegate(Controller c) { c.PopCallSet(); };
            con.Run(a);
            Assert.Equal("ABAC", seen);
            Assert.Equal(5, con.Frame);
            Assert.Throws<InvalidOperationException>(() => con.PeekCallSet());
        }
    
        // Without an interpolator the updates run at fixed steps of the update interval behind
        // the timer, the remainder carrying over to the next frame.
        [Fact]
        public void FixedStepUpdatesCatchUpWithTheTimer()
        {
            ManualTimer t = new ManualTimer();
            Controller con = new Controller(null, null, null, null, null, null, null, null, t,
                null, null, null, null, DebugMode.None, 20);
            int updates = 0;
            CallSet cs = new CallSet();
            cs.Update = delegate(Controller c) { updates++; };
            cs.EndFrame = delegate(Controller c) { t.Time += 50; if (c.Frame == 4) c.Exit(); };
            con.Run(cs);
            Assert.Equal(7, updates);
            Assert.Equal(7, con.LogicalFrames);
        }
    }
}

using TalteLin.Halfling.Interpolation;
using TalteLin.Halfling.Time;
using Xunit;

namespace TalteLin.Tests.Halfling
{
    /// <summary>A timer whose time the test sets; Poll leaves it as it is.</summary>
    internal class ManualTimer : Timer
    {
        private int time;
        public override void Poll() { }
        public override int Time { get { return time; } set { time = value; } }
        public override int StartTime { get { return 0; } set { } }
        public override string DebugText { get { return "ManualTimer\n"; } }
    }

    public class CoreTimeTests
    {
        // Job 17: a ticker fires at once, then after the initial interval, then every normal
        // interval counted from the call that fired; Reset starts this over.
        [Fact]
        public void TickerKeepsInitialAndRepeatIntervals()
        {
            ManualTimer t = new ManualTimer();
            t.Time = 1000;
            Ticker ticker = new Ticker(t, 500, 100);
            int fired = 0;
            ticker.Ticked += delegate(Ticker tk) { fired++; };
            int[] times = { 1000, 1499, 1500, 1599, 1620, 1719, 1720 };
            bool[] expect = { true, false, true, false, true, false, true };
            for (int i = 0; i < times.Length; i++)
            {
                t.Time = times[i];
                Assert.Equal(expect[i], ticker.Tick());
            }
            Assert.Equal(4, fired);
            ticker.Reset();
            t.Time = 1721;
            Assert.True(ticker.Tick());
            t.Time = 1821;
            Assert.False(ticker.Tick());
            t.Time = 2221;
            Assert.True(ticker.Tick());
        }

        // The interpolator asks for an update once the projected draw time passes the update
        // slot, and a TerpFloat set in that update is drawn between its old and new value.
        [Fact]
        public void InterpolatorBlendsValuesBetweenUpdates()
        {
            ManualTimer t = new ManualTimer();
            t.Time = 1000;
            Interpolator terp = new Interpolator(t, 100);
            TerpFloat f = new TerpFloat(terp, 0);
            t.Time = 1010;
            Assert.True(terp.Sync());
            f.Value = 10;
            Assert.False(terp.Sync());
            Assert.Equal(1010, terp.DrawTime);
            Assert.Equal(1f, f.Interpolate(), 3);
            t.Time = 1050;
            Assert.False(terp.Sync());
            Assert.Equal(3.5f, f.Interpolate(), 3);
            Assert.Equal(0.25f, terp.GetDeltaTime(), 3);
        }
    }
}

/*
 * Measures elapsed milliseconds with the Stopwatch counter. Time changes only when Poll runs,
 * which converts the ticks since startTime. For example, with a frequency of 10,000,000 and
 * 25,000,000 ticks elapsed, Time is 2500. Setting Time moves startTime back by that many
 * milliseconds' worth of ticks, so the following Poll reads the value that was set.
 */
using HTimer = TalteLin.Halfling.Time.Timer;
using System.Diagnostics;

namespace TalteLin.Halfling.Time {
    public class Win32HiResTimer : HTimer {
        private static long frequency = getPerformanceFrequency();
        private long startTime = getPerformanceCounter();
        private int time = 0;


        public override void Poll() {
            time = (int)((double)(getPerformanceCounter()-startTime)/(double)frequency*1000.0);
        }

        public override int Time {
            get { return time; }
            set {
                startTime = getPerformanceCounter()-(long)((double)value*(double)frequency/1000.0);
                this.Poll();
            }
        }
        public override int StartTime {
            get { return (int)((double)startTime/(double)frequency*1000.0); }
            set {
                startTime = (long)((double)value*(double)frequency/1000.0);
                this.Poll();
            }
        }

        public override string DebugText {
            get {
                string ret = "";
                ret += this.GetType().Name + "\n";
                // 2500 ms is shown as 2.50 seconds.
                ret += "  time: " + (this.Time/1000.0f).ToString(".00") + "\n";
                return ret;
            }
        }

        private static long getPerformanceFrequency() {
            return Stopwatch.Frequency;
        }
        private static long getPerformanceCounter() {
            return Stopwatch.GetTimestamp();
        }
    }
}

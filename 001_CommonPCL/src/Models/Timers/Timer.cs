/*
 * Calls an action repeatedly from an async loop, waiting one interval before each call, so the
 * first tick comes one interval after Start. With runOnce set, the loop stops itself after the
 * first tick. The run counter makes a quick Stop then Start end the older loop, so only one loop
 * calls tick.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace WingmanX.Models.Timers {
    public class Timer {
        bool timerRunning = false;
        TimeSpan interval;
        Action tick;
        bool runOnce;
        int run = 0;    // each Start begins a new run; a loop from an earlier run ends

        public Timer(TimeSpan interval, Action tick, bool runOnce = false) {
            this.interval = interval;
            this.tick = tick;
            this.runOnce = runOnce;
        }

        public Timer Start() {
            if(!timerRunning) {
                timerRunning = true;
                _ = runTimer(++run);
            }
            return this;
        }

        public void Stop() {
            timerRunning = false;
        }

        /// <summary>
        /// Both checks are needed: the flag or run number can change during the delay. For example,
        /// after Start, Stop, Start, the first loop sees run 2 against its own 1 and exits without
        /// ticking.
        /// </summary>
        private async Task runTimer(int thisRun) {
            while (timerRunning && thisRun == run) {
                await Task.Delay(interval);
                if(timerRunning && thisRun == run) {
                    tick();
                    if (runOnce) Stop();
                }
            }
        }
    }
}

using System;
using System.Threading.Tasks;
using System.Threading;

namespace WingmanX.Models.Timers {
    public class Timer {
        bool timerRunning = false;
        TimeSpan interval;
        Action tick;
        bool runOnce;

        public Timer(TimeSpan interval, Action tick, bool runOnce = false) {
            this.interval = interval;
            this.tick = tick;
            this.runOnce = runOnce;
        }

        public Timer Start() {
            if(!timerRunning) {
                timerRunning = true;
                _ = runTimer();
            }
            return this;
        }

        public void Stop() {
            timerRunning = false;
        }

        private async Task runTimer() {
            while (timerRunning) {
                await Task.Delay(interval);
                if(timerRunning) {
                    tick();
                    if (runOnce) Stop();
                }
            }
        }
    }
}

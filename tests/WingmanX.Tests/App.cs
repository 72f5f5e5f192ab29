/*
 * Test helpers that put the given simulated recorders in range, start an Android host on the app's
 * assembly, and then let tests read the connection state or poll the rendered screen for text.
 */
using Android.Host;
using BluetoothLE.Simulation;
using Xunit;

namespace WingmanX.Tests
{
    // starts the app in the Android stand-in host, as the launcher does, with the recorders in range
    static class App
    {
        public static AndroidHost Start(bool tablet, params SimulatedRecorder[] recorders)
        {
            UiThread.ResetApp();
            // Recorders are added before the host is created and started, so they are already in
            // range when the app comes up.
            foreach (var recorder in recorders) RecorderRange.Add(recorder);
            var host = new AndroidHost(typeof(WingmanX.Droid.MainActivity).Assembly, tablet);
            host.Start();
            return host;
        }

        public static bool Connected(this AndroidHost host) =>
            host.Run(() => WingmanX.Models.AppState.Instance.ConnectionViewModel.ConnectionStatus == WingmanX.Models.ConnectionStatus.Connected);

        /// <summary>
        /// Polls the screen text until it contains text or timeoutMs passes (10 seconds by
        /// default); a failing assertion prints the current screen dump.
        /// </summary>
        public static void WaitForScreen(this AndroidHost host, string text, int timeoutMs = 10000) =>
            Assert.True(host.WaitFor(() => host.Screen().Contains(text), timeoutMs), "not on the screen: " + text + "\n" + host.Screen());
    }
}

// Stand-in for the radio range around the phone (no Bluetooth on this machine): the simulated recorders the
// Bluetooth adapter stand-in (BluetoothLE.Droid.Adapter) can see, and the phone's Bluetooth switch.
using System;
using System.Collections.Generic;
using BluetoothLE.Droid;

namespace BluetoothLE.Simulation
{
    public static class RecorderRange
    {
        private static readonly object sync = new object();
        private static readonly List<SimulatedRecorder> inRange = new List<SimulatedRecorder>();
        private static readonly List<WeakReference<Adapter>> adapters = new List<WeakReference<Adapter>>();
        private static bool bluetoothEnabled = true;

        /// <summary>A snapshot of the recorders in range; change it with Add and Remove.</summary>
        public static IList<SimulatedRecorder> InRange
        {
            get { lock (sync) return inRange.ToArray(); }
        }

        /// <summary>The recorder comes into range: adapters that scan see its adverts.</summary>
        public static void Add(SimulatedRecorder recorder)
        {
            if (recorder == null) throw new ArgumentNullException(nameof(recorder));
            lock (sync) if (!inRange.Contains(recorder)) inRange.Add(recorder);
        }

        /// <summary>The recorder goes out of range: its adverts stop and a connection to it breaks (DeviceDisconnected).</summary>
        public static void Remove(SimulatedRecorder recorder)
        {
            bool removed;
            lock (sync) removed = inRange.Remove(recorder);
            if (removed) foreach (var adapter in Adapters()) adapter.OnRecorderLost(recorder);
        }

        /// <summary>Removes every recorder (as Remove does for each).</summary>
        public static void Clear()
        {
            foreach (var recorder in InRange) Remove(recorder);
        }

        /// <summary>The phone's Bluetooth switch; a change raises AdapterEnabledChanged on every adapter and, when switched
        /// off, breaks the connections.</summary>
        public static bool BluetoothEnabled
        {
            get { lock (sync) return bluetoothEnabled; }
            set
            {
                lock (sync)
                {
                    if (bluetoothEnabled == value) return;
                    bluetoothEnabled = value;
                }
                foreach (var adapter in Adapters()) adapter.OnEnabledChanged(value);
            }
        }

        internal static bool Contains(SimulatedRecorder recorder)
        {
            lock (sync) return inRange.Contains(recorder);
        }

        internal static void Register(Adapter adapter)
        {
            lock (sync)
            {
                adapters.RemoveAll(w => !w.TryGetTarget(out _));
                adapters.Add(new WeakReference<Adapter>(adapter));
            }
        }

        private static List<Adapter> Adapters()
        {
            var list = new List<Adapter>();
            lock (sync) foreach (var w in adapters) if (w.TryGetTarget(out var a)) list.Add(a);
            return list;
        }
    }
}

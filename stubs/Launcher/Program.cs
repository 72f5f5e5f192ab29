// Stand-in for launching the app on an Android device, used to run the app on this machine: the start (host + simulated recorders).
// Reads the user's touches from standard input, one command a line.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Host;
using BluetoothLE.Simulation;

namespace Launcher
{
    public static class Program
    {
        const string Usage =
            "usage: dotnet run --project stubs/Launcher -- [--tablet] [--data DIR] --recorder SPEC [--recorder SPEC ...]\n" +
            "commands (one a line): screen | draw X | tap X | type X text | pick X n | swipe X up|down|left|right | back | pause | resume | rotate | wait ms | quit\n" +
            "X is an id name (record_button) or a visible text; quote it if it has spaces (tap \"Take List\").";

        public static int Main(string[] args)
        {
            bool tablet = false;
            string dataDir = null;
            var specs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--tablet": tablet = true; break;
                    case "--recorder" when i + 1 < args.Length: specs.Add(args[++i]); break;
                    case "--data" when i + 1 < args.Length: dataDir = args[++i]; break;
                    case "--help": case "-h": Console.WriteLine(Usage); return 0;
                    default: Console.Error.WriteLine("unknown option " + args[i] + "\n" + Usage); return 2;
                }
            }

            try
            {
                foreach (var spec in specs) RecorderRange.Add(SimulatedRecorder.Parse(spec));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: bad --recorder: " + Message(e));
                return 2;
            }

            using (var host = new AndroidHost(typeof(WingmanX.Droid.MainActivity).Assembly, tablet, dataDir))
            {
                try { host.Start(); }
                catch (Exception e) { Console.WriteLine("error: " + Message(e)); }

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    string command = Word(ref line);
                    if (command == "quit" || command == "exit") break;
                    try { Execute(host, command, line); }
                    catch (Exception e) { Console.WriteLine("error: " + Message(e)); }
                    Console.Out.Flush();
                }
            }
            return 0;
        }

        static void Execute(AndroidHost host, string command, string rest)
        {
            switch (command)
            {
                case "screen": Console.Write(host.Screen()); break;
                case "draw": Console.Write(Draw(host, Target(rest))); break;
                case "tap": host.Tap(Target(rest)); break;
                case "type":
                    {
                        string x = Word(ref rest);
                        host.Type(x, rest);
                        break;
                    }
                case "pick":
                    {
                        int cut = rest.LastIndexOf(' ');
                        if (cut < 0 || !int.TryParse(rest.Substring(cut + 1), out int n)) throw new ArgumentException("pick X n");
                        host.Pick(Target(rest.Substring(0, cut)), n);
                        break;
                    }
                case "swipe":
                    {
                        int cut = rest.LastIndexOf(' ');
                        string dir = cut < 0 ? "" : rest.Substring(cut + 1);
                        int dx = dir == "left" ? -400 : dir == "right" ? 400 : 0, dy = dir == "up" ? -400 : dir == "down" ? 400 : 0;
                        if (dx == 0 && dy == 0) throw new ArgumentException("swipe X up|down|left|right");
                        host.Swipe(Target(rest.Substring(0, cut)), dx, dy);
                        break;
                    }
                case "back": host.Back(); break;
                case "pause": host.Pause(); break;
                case "resume": host.Resume(); break;
                case "rotate": host.Rotate(); break;
                case "wait":
                    if (!int.TryParse(rest, out int ms) || ms < 0) throw new ArgumentException("wait ms");
                    host.Wait(ms);
                    break;
                default: throw new ArgumentException("unknown command \"" + command + "\"\n" + Usage);
            }
        }

        /// <summary>The last frame's drawing calls inside view X's bounds, relative to X, after a line with X's class and window
        /// rectangle; a text with no id of its own stands for the view that holds it (a meter strip's arm label "1").</summary>
        static string Draw(AndroidHost host, string x) => host.Run(() =>
        {
            var v = host.FindView(x) ?? throw new ArgumentException("no visible view \"" + x + "\"");
            if (v.Id == Android.Views.View.NoId && v is Android.Widget.TextView && v.Parent is Android.Views.View holder) v = holder;
            var at = new int[2];
            v.GetLocationInWindow(at);
            var text = v.GetType().Name + $" {at[0]},{at[1]},{at[0] + v.Width},{at[1] + v.Height}\n";
            foreach (var op in host.LastFrame?.Ops ?? Array.Empty<Android.Graphics.Canvas.Op>())
                if (op.Left >= at[0] && op.Top >= at[1] && op.Right <= at[0] + v.Width && op.Bottom <= at[1] + v.Height)
                    text += "  " + (op with { Left = op.Left - at[0], Top = op.Top - at[1], Right = op.Right - at[0], Bottom = op.Bottom - at[1] }) + "\n";
            return text;
        });

        /// <summary>The first word of the line (or a "quoted" run), removed from it.</summary>
        static string Word(ref string line)
        {
            line = line.TrimStart();
            string word;
            if (line.StartsWith("\""))
            {
                int end = line.IndexOf('"', 1);
                if (end < 0) end = line.Length;
                word = line.Substring(1, end - 1);
                line = end + 1 < line.Length ? line.Substring(end + 1) : "";
            }
            else
            {
                int space = line.IndexOf(' ');
                word = space < 0 ? line : line.Substring(0, space);
                line = space < 0 ? "" : line.Substring(space + 1);
            }
            line = line.TrimStart();
            return word;
        }

        static string Target(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        static string Message(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string msg = e.GetType().Name + ": " + e.Message;
            if (e is InvalidOperationException && e.InnerException != null) msg += " <- " + e.InnerException.GetType().Name + " at " + FirstFrame(e.InnerException);
            return msg;
        }

        static string FirstFrame(Exception e)
        {
            var lines = (e.StackTrace ?? "").Split('\n');
            return lines.Length > 0 ? lines[0].Trim() : "";
        }
    }
}

// The start: loads the splash (then "_LoadingScene"), steps frames, feeds the mouse clicks and drags given on the command line
// (screen points, 1024x768) and prints what the game did.
//   dotnet run --project example -- --data DIR [--click X,Y] [--drag X1,Y1,X2,Y2] [--wait SECONDS] ...
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Path.GetTempPath(), "caterpillar-data");
            // --data may appear anywhere; the last one given wins.
            for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--data") data = args[i + 1];
            Levels.Start(data);
            Report("started");
            EngineHost.Run(9f);
            Report("settled");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                // Value tokens do not start with "--" and are skipped. The value after any other
                // option is still parsed as numbers, so a non-numeric one throws FormatException.
                if (!args[i].StartsWith("--") || args[i] == "--data") continue;
                float[] v = args[i + 1].Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                switch (args[i])
                {
                    // A click is a two-frame drag on one point, then ten seconds for the game to
                    // react.
                    case "--click": Drag(v[0], v[1], v[0], v[1], 2); EngineHost.Run(10f); Report("click " + args[i + 1]); break;
                    case "--drag": Drag(v[0], v[1], v[2], v[3], 20); EngineHost.Run(4f); Report("drag " + args[i + 1]); break;
                    case "--wait": EngineHost.Run(v[0]); Report("waited " + args[i + 1] + " s"); break;
                }
            }
            // Exit code 1 if any report printed an exception.
            return failed ? 1 : 0;
        }

        /// <summary>Whether the game threw an exception anywhere in the run (each report prints and clears the errors).</summary>
        static bool failed;

        /// <summary>Presses the mouse at one screen point, moves it over some frames to the other and lets go.</summary>
        public static void Drag(float x1, float y1, float x2, float y2, int frames)
        {
            for (int f = 0; f <= frames; f++)
            {
                // Runs frames + 1 held steps; with 0 frames it presses once, at the end point.
                float t = frames == 0 ? 1 : (float)f / frames;
                EngineHost.SetMouse(new Vector3(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t, 0), true);
                EngineHost.Step();
            }
            EngineHost.SetMouse(new Vector3(x2, y2, 0), false);
            EngineHost.Step();
        }

        static void Report(string what)
        {
            GameObject caterpillar = GameObject.FindWithTag("Caterpillar");
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-22} level {1}, day {2}, activity \"{3}\", caterpillar at {4}, camera at {5} ({6})",
                what + ":", Application.loadedLevelName, GameData.day, CaterpillarAI.currentActivity,
                caterpillar == null ? "-" : caterpillar.transform.position.ToString(), Camera.main == null ? "-" : Camera.main.transform.position.ToString(),
                CameraScript.currentSnapPointName));
            // Only entries logged as exceptions count. Repeats print once, cut to their first two
            // lines.
            foreach (string e in EngineHost.errors.Distinct().Where(e => e.StartsWith("Exception"))) { Console.WriteLine("  " + string.Join(" ", e.Split('\n').Take(2))); failed = true; }
            EngineHost.errors.Clear();
        }
    }
}

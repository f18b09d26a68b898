using System;
using System.IO;
using BepInEx;
using UnityEngine;
using Xunit;

// The engine, the game and the mod's settings are static, as in the game: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlareArrow.Tests
{
    internal static class Run
    {
        /// <summary>Starts the host's part on a config folder of its own.</summary>
        public static void Start(bool dedicated = false, Vector3 wind = default)
        {
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "flarearrow-" + Guid.NewGuid());
            Host.Start(dedicated, wind);
        }

        public static string ConfigFile => Path.Combine(Paths.ConfigPath, "com.flarearrow.mod.cfg");

        public static string ConfigText() => File.ReadAllText(ConfigFile);

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Time.Step(1f / 60f);
            }
        }

        public static string Log(Action action)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }
}

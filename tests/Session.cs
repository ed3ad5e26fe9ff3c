using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using com.RalleVel.RabbitsVsMutants;
using Host;
using Xunit.Sdk;

namespace Tests
{
    /// <summary>A typed session with the start program: its own scene and command reader, with what it
    /// prints captured.</summary>
    sealed class Session : IDisposable
    {
        static readonly TextWriter Terminal = Console.Out;
        readonly StringWriter _output = new StringWriter();

        public readonly string Data;
        public bool Running = true;

        public Session(string data = null, int seed = 1)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Console.SetOut(_output);
            GameHost.Start(Data, seed);
        }

        public string Output => _output.ToString();

        public string Run(params string[] lines)
        {
            int from = _output.GetStringBuilder().Length;
            foreach (var line in lines)
                if (Running)
                    Running = GameHost.Execute(line);
            return _output.ToString().Substring(from);
        }

        public string Look() => Run("look");

        /// <summary>Taps five times a round, a tenth of a second apart, until the screen shows the text.</summary>
        public string TapUntil(string text, int rounds = 1000)
        {
            for (int i = 0; i < rounds; i++)
            {
                var look = Look();
                if (look.Contains(text))
                    return look;
                Run("tap 5", "wait 0.1");
            }
            throw new XunitException($"never saw \"{text}\":\n{Look()}");
        }

        public string ReachLevel(int level) => TapUntil($"CurrentLevel: {level}{Environment.NewLine}");

        /// <summary>Level 2's mission unlocks the first helper; the shop opens with it selected and sells it.</summary>
        public string BuyFirstHelper()
        {
            ReachLevel(2);
            Run("click Missions", "wait 1", "click Claim", "wait 2", "click CloseReward", "click Upgrades", "wait 1");
            TapUntil("[BuyHelper]");
            return Run("click BuyHelper", "wait 1", "look", "click Buy", "wait 1", "look");
        }

        /// <summary>A save folder whose game bought the first helper and was paused the given time ago.</summary>
        public static string AwayWithAHelper(TimeSpan away)
        {
            string data;
            using (var first = new Session())
            {
                first.BuyFirstHelper();
                first.Run("pause");
                data = first.Data;
            }
            var path = data + PersistanceManager.FILENAME;
            SaveData save;
            using (var file = File.OpenRead(path))
                save = (SaveData)new BinaryFormatter().Deserialize(file);
            save.LastUpdateTicks -= away.Ticks;
            using (var file = File.Create(path))
                new BinaryFormatter().Serialize(file, save);
            return data;
        }

        public void Dispose() => Console.SetOut(Terminal);
    }
}

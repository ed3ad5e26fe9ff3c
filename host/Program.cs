using System;

namespace Host
{
    /// <summary>
    /// dotnet run --project host -- [--data DIR] [--seed N]: DIR is the save folder, N seeds the
    /// random numbers. Then one command a line on standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = "data";
            int? seed = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                    data = args[i + 1];
                else if (args[i] == "--seed")
                    seed = int.Parse(args[i + 1]);
            }
            GameHost.Start(data, seed);
            string line;
            while ((line = Console.ReadLine()) != null && GameHost.Execute(line))
            {
            }
        }
    }
}

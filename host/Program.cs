using System;
using System.Globalization;

namespace Host
{
    /// <summary>
    /// dotnet run --project host [-- --scene NAME] [--seed N]: starts the game at scene "Boot" (or
    /// NAME) and runs the commands read from standard input, one a line, echoing each.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Boot";
            int seed = 1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--scene")
                {
                    scene = args[i + 1];
                }
                else if (args[i] == "--seed")
                {
                    seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                }
            }
            var host = new GameHost(seed, scene);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!host.Execute(line))
                {
                    break;
                }
            }
            return 0;
        }
    }
}

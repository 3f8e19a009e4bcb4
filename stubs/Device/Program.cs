// The stand-in phone's console: boots the app, prints its screen and carries out one command a line from standard input.
using System;
using Android.StandIn;

namespace Android.StandIn
{
    static class Program
    {
        // Options: --data DIR (or SELTEFEN_DATA), the phone's app-data folder.
        static void Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("SELTEFEN_DATA");
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--data")
                    data = args[i + 1];
            var handset = Handset.Boot(data);
            Console.WriteLine(handset.Screen);
            string line;
            while (!handset.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(handset.Run(line));
            }
            handset.Quit();
        }
    }
}

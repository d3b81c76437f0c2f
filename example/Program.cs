using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Example
{
    // Starts the game (`--platform Android` as a phone) and reads one command a line from standard input while
    // the frames run; the end of the input quits.
    public static class Program
    {
        public static void Main(string[] args)
        {
            int platformArg = Array.IndexOf(args, "--platform") + 1;
            var game = new Game(platformArg > 0 && platformArg < args.Length ? Enum.Parse<RuntimePlatform>(args[platformArg]) : RuntimePlatform.LinuxPlayer);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!lines.IsCompleted)
            {
                if (!lines.TryTake(out string line))
                {
                    game.Frame();
                    continue;
                }
                string output = game.Run(line);
                if (output == null)
                    break;
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
        }
    }
}

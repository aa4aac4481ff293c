// The start: `dotnet run --project example [--screen WxH] [--lite] [input-file]` loads the book scene and plays
// the input lines (tap NAME, swipe left|right|up|down, drag NAME X Y, key Escape, wait SECONDS, screen, quit).
using System;
using System.IO;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        int width = 1024, height = 768;
        bool lite = false;
        TextReader input = Console.In;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--screen")
            {
                var wh = args[++i].Split('x');
                width = int.Parse(wh[0]);
                height = int.Parse(wh[1]);
            }
            else if (args[i] == "--lite") lite = true;
            else input = File.OpenText(args[i]);
        }

        Player.Start(width, height, lite);
        string line;
        while ((line = input.ReadLine()) != null)
        {
            Console.WriteLine("> " + line.Trim());
            if (!Player.Run(line, Console.Out)) break;
        }
        Host.Quit();
        return Host.Exceptions.Count == 0 ? 0 : 1;
    }
}

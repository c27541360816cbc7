// Starts the game: player <persistentDataPath> <script> [width height]
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        // Two arguments use the default 640 by 1136 screen and four set the width and height. Any
        // other count prints usage and exits with 2.
        if (args.Length != 2 && args.Length != 4)
        {
            Console.Error.WriteLine("usage: player <persistentDataPath> <script|-> [width height]");
            return 2;
        }
        if (args.Length == 4) Host.start(args[0], int.Parse(args[2]), int.Parse(args[3]));
        else Host.start(args[0]);
        using (var script = args[1] == "-" ? Console.In : File.OpenText(args[1])) Host.run(script);
        return 0;
    }
}

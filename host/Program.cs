using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The start: plays the Unity player's part for the game's boot scene.
    /// Usage: Host [--save DIR] [commands-file]; commands, one a line, come from the file or standard input:
    /// wait SECONDS, tap PATH, hold SECONDS PATH, touch X Y, back, show, quit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = Path.Combine(Directory.GetCurrentDirectory(), "save"), file = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
                else file = args[i];
            }
            using (var input = file != null ? new StreamReader(file) : Console.In)
                Boot.Run(save, input, Console.Out);
            return 0;
        }
    }
}

using System;

namespace Host
{
    /// <summary>
    /// The start: plays the Unity player's part for the game's boot scene.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("The boot scene cannot start yet: Startup is not in the build (see README).");
            return 1;
        }
    }
}

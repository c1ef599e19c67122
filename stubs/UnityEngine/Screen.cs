// Stand-in for Unity's UnityEngine.Screen: the screen size in pixels, which the host sets.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>Width in pixels (a portrait phone screen unless the host sets another).</summary>
        public static int width { get; set; } = 1080;

        /// <summary>Height in pixels.</summary>
        public static int height { get; set; } = 1920;
    }
}

// Stand-in for Unity's Screen: the program that hosts the game sets the resolution.
namespace UnityEngine
{
    public static class Screen
    {
        public static Resolution currentResolution { get; set; }
    }
}

// Stand-in for the Unity editor's game view: its size is the size of Screen.currentResolution.
using UnityEngine;

namespace UnityEditor
{
    internal class GameView
    {
        private static Vector2 GetSizeOfMainGameView()
        {
            return new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        }
    }
}

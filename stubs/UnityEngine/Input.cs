// Stand-in for Unity's Input: the key that the host says went up in this frame.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyUp(string name) => name == Host.KeyUp;
    }
}

// Stand-in for Unity's Debug: Log appends to Player.log in the working folder, as a Unity player does.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            File.AppendAllText("Player.log", message + Environment.NewLine);
        }
    }
}

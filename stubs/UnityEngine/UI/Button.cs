// Stand-in for Unity UI's Button: the host clicks it, while it is enabled.
namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
    }
}

// Stand-in for Unity UI's Image.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
    }
}

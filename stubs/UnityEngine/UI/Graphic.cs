// Stand-in for Unity UI's Graphic: the colour of a UI element.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
}

// Stand-in for Unity's RectTransform: the size and anchored place of a UI element.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }
}

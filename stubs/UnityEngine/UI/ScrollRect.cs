// Stand-in for Unity UI's ScrollRect: 1 is the top of the content, 0 its bottom.
namespace UnityEngine.UI
{
    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition = 1f;
    }
}

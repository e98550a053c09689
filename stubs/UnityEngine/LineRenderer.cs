// Stand-in for Unity's LineRenderer: a line between two points.
namespace UnityEngine
{
    public class LineRenderer : Component
    {
        private Vector3[] _positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }
    }
}

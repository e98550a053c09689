// Stand-in for Unity's Camera: an orthographic camera over the whole screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>
        /// Maps as an unrotated orthographic camera; Unity uses the camera's real projection and
        /// rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Resolution screen = Screen.currentResolution;
            float unitsPerPixel = 2f * orthographicSize / screen.height;
            Vector3 centre = transform.position;
            return new Vector3(
                centre.x + (position.x - screen.width / 2f) * unitsPerPixel,
                centre.y + (position.y - screen.height / 2f) * unitsPerPixel,
                centre.z + position.z);
        }
    }
}

// Stand-in for Unity's WaitForSeconds: a coroutine that yields it resumes when Time.time reaches its end.
namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal readonly float Until;

        public WaitForSeconds(float seconds)
        {
            Until = Time.time + seconds;
        }
    }
}

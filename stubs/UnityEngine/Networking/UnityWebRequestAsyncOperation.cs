// Stand-in for Unity's UnityWebRequestAsyncOperation: a coroutine that yields it resumes when the request is done.
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation
    {
        private readonly Task _request;

        internal UnityWebRequestAsyncOperation(Task request)
        {
            _request = request;
        }

        public bool isDone => _request.IsCompleted;
    }
}

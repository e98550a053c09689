// Stand-in for the Unity player's loop, for the program that hosts the game: it holds the scene's
// objects and runs a frame at a time: Start, Update, coroutines, then Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static string KeyUp;
        internal static string SceneToLoad;
        private static readonly List<GameObject> _destroyed = new List<GameObject>();
        private static readonly List<Routine> _routines = new List<Routine>();
        private static int _frame;

        // Ends everything there is, kept objects too, and loads the scene: the player starting anew.
        public static void Start(string scene)
        {
            Unload(true);
            SceneManager.Build(scene);
        }

        // Runs one frame that lasted the given seconds; keyUp is the key that went up in it.
        public static void Frame(float seconds, string keyUp = null)
        {
            KeyUp = keyUp;
            _frame++;
            Time.Advance(seconds);
            List<MonoBehaviour> fresh;

            while ((fresh = Behaviours().Where(b => !b.Started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in fresh.Where(Live))
                {
                    behaviour.Started = true;
                    // A Start written as a coroutine is invoked but its enumerator is dropped, so
                    // its body never runs; Unity runs such a Start as a coroutine.
                    Call(behaviour, "Start");
                }
            }

            // Only Start, Update and OnDestroy are ever called here; Unity also calls Awake,
            // OnEnable, OnDisable, FixedUpdate and LateUpdate.
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.Started).ToList().Where(Live))
            {
                Call(behaviour, "Update");
            }

            foreach (Routine routine in _routines.ToList())
            {
                if (!routine.Owner.gameObject.activeInHierarchy)
                {
                    _routines.Remove(routine);
                }
                else if (routine.Due())
                {
                    Step(routine);
                }
            }

            _destroyed.ToList().ForEach(DestroyNow);
            _destroyed.Clear();

            if (SceneToLoad != null)
            {
                string scene = SceneToLoad;
                SceneToLoad = null;
                Unload(false);
                SceneManager.Build(scene);
            }
        }

        // Takes an object out of the scene, to be used as a prefab.
        public static GameObject Prefab(GameObject prefab)
        {
            Roots.Remove(prefab.transform);
            return prefab;
        }

        // The scene's active objects, depth first, in child order.
        public static IEnumerable<GameObject> ActiveObjects()
        {
            return Roots.ToList().SelectMany(Active);
        }

        internal static IEnumerable<GameObject> Active(Transform transform)
        {
            return transform.gameObject.activeSelf
                ? transform.Children.ToList().SelectMany(Active).Prepend(transform.gameObject)
                : Enumerable.Empty<GameObject>();
        }

        internal static void Destroy(GameObject gameObject)
        {
            _destroyed.Add(gameObject);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            _routines.Add(routine);
            Step(routine);
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return ActiveObjects().SelectMany(o => o.Components.OfType<MonoBehaviour>()).Where(b => b.enabled);
        }

        private static bool Live(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        private static void Step(Routine routine)
        {
            try
            {
                if (routine.Body.MoveNext())
                {
                    routine.Frame = _frame;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            _routines.Remove(routine);
        }

        private static void Unload(bool all)
        {
            foreach (Transform root in Roots.Where(r => all || !r.gameObject.Kept).ToList())
            {
                DestroyNow(root.gameObject);
            }
        }

        private static void DestroyNow(GameObject gameObject)
        {
            if (!(gameObject.transform.parent?.Children ?? Roots).Remove(gameObject.transform))
            {
                return;
            }

            // OnDestroy goes only to behaviours that have started; Unity calls it on any behaviour
            // whose object was ever active.
            foreach (MonoBehaviour behaviour in Tree(gameObject.transform).SelectMany(o => o.Components.OfType<MonoBehaviour>()).Where(b => b.Started))
            {
                Call(behaviour, "OnDestroy");
            }
        }

        private static IEnumerable<GameObject> Tree(Transform transform)
        {
            return transform.Children.SelectMany(Tree).Prepend(transform.gameObject);
        }

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public int Frame;

            // A yield resumes in a later frame: null at once, WaitForSeconds when due, a web request when done.
            public bool Due()
            {
                // Any other yielded value, such as a Coroutine, resumes in the next frame; Unity
                // waits for a yielded Coroutine to finish.
                return Frame < _frame && Body.Current switch
                {
                    WaitForSeconds wait => wait.Until <= Time.time,
                    UnityWebRequestAsyncOperation operation => operation.isDone,
                    _ => true
                };
            }
        }
    }
}

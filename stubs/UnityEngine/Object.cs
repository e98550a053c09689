// Stand-in for Unity's UnityEngine.Object: Instantiate, Destroy and DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original, null, false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        // Copies the whole hierarchy; references inside it point at the copies, arrays are copied.
        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
        {
            // instantiateInWorldSpace is ignored; Unity uses it to choose between keeping world or
            // local placement under the parent.
            var map = new Dictionary<object, object>();
            GameObject copy = original.Copy(parent, map);

            foreach (Component component in map.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);

                        if (value != null && map.TryGetValue(value, out object mapped))
                        {
                            field.SetValue(component, mapped);
                        }
                        else if (value is Array array)
                        {
                            field.SetValue(component, array.Clone());
                        }
                    }
                }
            }

            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Casts to GameObject, so a component throws; Unity's Destroy also removes a single
            // component.
            Host.Destroy((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).Kept = true;
        }
    }
}

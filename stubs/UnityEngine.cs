// Stand-in for the Unity engine's assemblies (UnityEngine, UnityEngine.UI, TextMeshPro): objects, components
// and a frame loop that the host drives with Engine.Frame(). Not the engine; it renders nothing.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.destroyed;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            copy.components.Clear();
            foreach (Component component in original.components)
            {
                // Fields are copied shallowly, so lists and other references are shared with the
                // original; Unity gives the copy its own copies of serialized fields.
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (clone is Transform transform)
                {
                    transform.children = new List<Transform>();
                    transform.parentField = null;
                    copy.transform = transform;
                }
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.started = false;
                }
            }
            copy.transform.parent = parent;
            foreach (Transform child in original.transform.children.ToArray())
            {
                Instantiate(child.gameObject, copy.transform);
            }
            foreach (Component component in copy.components.ToArray())
            {
                (component as MonoBehaviour)?.Call("Awake");
            }
            return copy;
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray())
                {
                    DestroyImmediate(child.gameObject);
                }
                foreach (Component component in gameObject.components.ToArray())
                {
                    Remove(component);
                }
                gameObject.transform.parent = null;
                GameObject.all.Remove(gameObject);
                gameObject.destroyed = true;
            }
            else if (!(obj is Transform))
            {
                Remove((Component)obj);
            }
        }

        private static void Remove(Component component)
        {
            component.gameObject.components.Remove(component);
            component.destroyed = true;
            (component as MonoBehaviour)?.Call("OnDestroy");
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes here; no OnEnable or OnDisable runs, unlike Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform transform)
            {
                // A RectTransform takes the place of the plain one, as in the engine.
                components.Remove(this.transform);
                transform.parent = this.transform.parent;
                this.transform.parent = null;
                this.transform = transform;
            }
            // Awake runs right after the add even on an inactive object; Unity waits until the
            // object is first active and also calls OnEnable.
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            T[] found = transform.GetComponents<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : Component
        {
            // Only this object's own flag is checked, so a call on a child of an inactive parent
            // still searches; Unity requires the object to be active in the hierarchy.
            if (!includeInactive && !activeSelf)
            {
                return null;
            }
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                found = found ?? child.gameObject.GetComponentInChildren<T>(includeInactive);
            }
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component component in gameObject.components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : Component
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform parentField;

        public Transform parent
        {
            get { return parentField; }
            set
            {
                parentField?.children.Remove(this);
                parentField = value;
                parentField?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public struct Rect
    {
        public float width;
        public float height;
    }

    public sealed class RectTransform : Transform
    {
        public Rect rect;
    }

    public class ScriptableObject : Object
    {
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        /// <summary>
        /// There is no alpha here; Unity's three-argument constructor sets alpha to 1.
        /// </summary>
        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return $"{Byte(color.r):X2}{Byte(color.g):X2}{Byte(color.b):X2}";
        }

        private static int Byte(float channel)
        {
            // Channels are not clamped here, so a value above 1 gives more than two hex digits;
            // Unity clamps each channel to 0..1 first.
            return (int)System.Math.Round(channel * 255f);
        }
    }

    public static class Time
    {
        public static float unscaledTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    /// <summary>The host's frame: time moves on, then Start (once) and Update run on every live behaviour.</summary>
    public static class Engine
    {
        private const float FrameTime = 1f / 60f;

        public static void Frame()
        {
            Time.unscaledTime += FrameTime;
            foreach (GameObject gameObject in GameObject.all.ToArray())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && behaviour && behaviour.enabled && gameObject.activeInHierarchy)
                    {
                        if (!behaviour.started)
                        {
                            behaviour.started = true;
                            behaviour.Call("Start");
                        }
                        behaviour.Call("Update");
                    }
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public sealed class LayoutElement : MonoBehaviour
    {
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft
    }

    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
        public float fontSize;
        public float fontSizeMin;
        public float fontSizeMax;
        public TextAlignmentOptions alignment;
    }
}

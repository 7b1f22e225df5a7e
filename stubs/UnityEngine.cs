// A stand-in for the Unity engine, not the engine: only the UnityEngine and UnityEngine.UI members
// that the scripts in src/ and the start call, and a player loop that calls the scripts as Unity does.
// No rotation, scale, physics, rendering or UI event system.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public record struct Ray(Vector3 origin, Vector3 direction)
    {
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public record struct Plane(Vector3 inNormal, Vector3 inPoint)
    {
        public bool Raycast(Ray ray, out float enter)
        {
            // A ray parallel to the plane divides by zero here and can return true with an
            // infinite enter; Unity returns false and sets enter to zero.
            enter = Vector3.Dot(inPoint - ray.origin, inNormal) / Vector3.Dot(ray.direction, inNormal);
            return enter > 0;
        }
    }

    public enum KeyCode { None, Return, F }

    /// <summary>
    /// The host sets the state for the frame to come; the key and the wheel last one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        public static KeyCode keyDown;
        public static bool[] mouseButtons = new bool[3];

        public static bool GetMouseButton(int button) => mouseButtons[button];

        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 800 by 600 pixels here; Unity reports the real window size.
        /// </summary>
        public static int width => 800;
        public static int height => 600;
    }

    public static class Time
    {
        public static int frameCount;
    }

    public class HideInInspector : Attribute { }

    public class WaitForEndOfFrame { }

    public class Object
    {
        /// <summary>
        /// Copies the original's whole object and its public fields, pointing references inside it at the copies.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy((original as Component).gameObject, null, copies);
            foreach (var pair in copies.Where(pair => pair.Key is Component))
            {
                // Only public fields are copied here; Unity also copies private fields marked
                // SerializeField.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object o && copies.TryGetValue(o, out Object mapped) ? mapped : value);
                }
            }
            copy.transform.parent = parent;
            // The rotation argument is not used here; Unity applies it to the copy.
            copy.transform.position = position;
            copy.isPrefab = false;
            foreach (MonoBehaviour behaviour in copies.Values.OfType<MonoBehaviour>()) { behaviour.Send("Awake"); }
            return (T)copies[original];
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject { isPrefab = true };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Skip(1)) { copies[component] = copy.AddComponent(component.GetType()); }
            foreach (GameObject child in GameObject.all.Where(g => g.transform.parent == original.transform).ToList()) { Copy(child, copy.transform, copies); }
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame, with the object's children.
        /// </summary>
        public static void Destroy(Object obj) => PlayerLoop.destroying.Add((GameObject)obj);

        public static T[] FindObjectsOfType<T>() => GameObject.all.Where(g => g.Live).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        /// <summary>
        /// Stand-in only: an asset such as a prefab, with its children, is not in the scene.
        /// </summary>
        public bool isPrefab;

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get; }

        public GameObject()
        {
            components.Add(transform = new Transform { gameObject = this });
            all.Add(this);
        }

        internal bool Live => !destroyed && !isPrefab && activeSelf && (transform.parent == null || transform.parent.gameObject.Live);

        /// <summary>
        /// Only the flag changes here; Unity also calls OnDisable or OnEnable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (Live && component is MonoBehaviour behaviour) { behaviour.Send("Awake"); }
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
    }

    public class Transform : Component
    {
        public Transform parent { get; set; }

        public Vector3 localPosition { get; set; }

        public Vector3 forward => new Vector3(0, 0, 1);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        /// <summary>
        /// Runs the routine at once up to its first yield; every yield waits for the end of the frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) { PlayerLoop.waiting.Add((this, routine)); }
        }
    }

    /// <summary>
    /// Orthographic, looking along +z, over the screen's pixels with (0, 0) at the bottom left.
    /// </summary>
    public class Camera : Component
    {
        public static Camera main;

        public float orthographicSize = 5;

        /// <summary>
        /// Each new camera becomes main here; Unity's Camera.main is the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public Camera() => main = this;

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 point) => transform.position + new Vector3((point.x - Screen.width / 2f) * UnitsPerPixel, (point.y - Screen.height / 2f) * UnitsPerPixel, point.z);

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 offset = point - transform.position;
            return new Vector3(offset.x / UnitsPerPixel + Screen.width / 2f, offset.y / UnitsPerPixel + Screen.height / 2f, offset.z);
        }

        public Ray ScreenPointToRay(Vector3 point) => new Ray(ScreenToWorldPoint(new Vector3(point.x, point.y, 0)), transform.forward);
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[2];

        /// <summary>
        /// Keeps the caller's array itself, so later writes to that array show here; Unity copies
        /// the points.
        /// </summary>
        public void SetPositions(Vector3[] positions) => this.positions = positions;

        public Vector3 GetPosition(int index) => positions[index];
    }

    /// <summary>
    /// Each frame: mouse events, Start, Update, LateUpdate, then the coroutines waiting on the end of the frame, then Destroy.
    /// </summary>
    public static class PlayerLoop
    {
        internal static List<(MonoBehaviour owner, IEnumerator routine)> waiting = new List<(MonoBehaviour, IEnumerator)>();
        internal static List<GameObject> destroying = new List<GameObject>();
        static MonoBehaviour[] mouseTargets;
        static bool mouseWasDown;

        public static bool Waiting => waiting.Count > 0;

        public static void Reset()
        {
            GameObject.all.Clear();
            waiting.Clear();
            mouseWasDown = false;
            Time.frameCount = 0;
            Input.mouseButtons = new bool[3];
        }

        public static void Frame()
        {
            Time.frameCount++;
            bool down = Input.GetMouseButton(0);
            if (down && !mouseWasDown)
            {
                mouseTargets = Hit();
                Send(mouseTargets, "OnMouseDown");
            }
            else if (down) { Send(mouseTargets, "OnMouseDrag"); }
            else if (mouseWasDown) { Send(mouseTargets, "OnMouseUp"); }
            mouseWasDown = down;
            Starts();
            Send(Object.FindObjectsOfType<MonoBehaviour>(), "Update");
            Send(Object.FindObjectsOfType<MonoBehaviour>(), "LateUpdate");
            Starts();
            var resumed = waiting;
            waiting = new List<(MonoBehaviour, IEnumerator)>();
            foreach (var (owner, routine) in resumed.Where(r => r.owner.gameObject.Live)) { owner.StartCoroutine(routine); }
            Starts();
            destroying.ForEach(g => g.destroyed = true);
            destroying.Clear();
            Input.keyDown = KeyCode.None;
            Input.mouseScrollDelta = Vector2.zero;
        }

        static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.Live)) { behaviour.Send(message); }
        }

        static void Starts()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
        }

        /// <summary>
        /// The behaviours on the nearest object whose collider the ray from the camera through the cursor hits.
        /// </summary>
        static MonoBehaviour[] Hit()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            return Object.FindObjectsOfType<SphereCollider>()
                .Where(c =>
                {
                    Vector3 offset = c.transform.position - ray.GetPoint(c.transform.position.z - ray.origin.z);
                    return c.transform.position.z > ray.origin.z && Vector3.Dot(offset, offset) <= c.radius * c.radius;
                })
                .OrderBy(c => c.transform.position.z).Take(1)
                .SelectMany(c => c.gameObject.components.OfType<MonoBehaviour>()).ToArray();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component { }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

// Stand-in for the Unity engine and for the Android app that hosts the game: not Unity's code, only
// the members that src/ calls, plus Engine, the host side that loads a scene and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The host side: the scripts of the loaded scene, their timers, and a log of what the game asked for.
    public static class Engine
    {
        public const float Frame = 0.02f;
        public static readonly List<string> Log = new List<string>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Timer> timers = new List<Timer>();

        internal class Timer { public float left; public Action action; }

        public static void Say(string line)
        {
            Log.Add(line);
            Console.WriteLine(line);
        }

        // A new scene: the old scene's scripts and timers are gone.
        public static void NewScene()
        {
            behaviours.Clear();
            timers.Clear();
            Log.Clear();
        }

        // Runs frames for this many seconds: Start once, then Update on each active script, then the
        // timers of Invoke and WaitForSeconds, counted in scaled time.
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Frame));
            for (int frame = 0; frame < frames; frame++)
            {
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (!b.gameObject.activeSelf || !b.enabled) continue;
                    if (!b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                    b.Call("Update");
                }
                foreach (Timer t in timers.ToArray())
                {
                    t.left -= Frame * Time.timeScale;
                    if (t.left > 0) continue;
                    timers.Remove(t);
                    t.action();
                }
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public class Object { public string name; }

    public class Sprite : Object { }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class Transform : Component
    {
        public Vector3 position;
        readonly List<Transform> children = new List<Transform>();
        public Transform GetChild(int index) { return children[index]; }
        public void SetParent(Transform parent) { parent.children.Add(this); }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return null;
        }

        // Awake runs as the component is added.
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.behaviours.Add(b);
                b.Call("Awake");
            }
            return c;
        }
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Call(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.timers.Add(new Engine.Timer { left = time, action = () => Call(methodName) });
        }

        // Runs to the first yield now, and on from each yield when its WaitForSeconds has run out.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                float wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
                Engine.timers.Add(new Engine.Timer { left = wait, action = () => StartCoroutine(routine) });
            }
        }
    }

    // Keeps its parameters and the triggers set; no clips are played here.
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void Rebind() { bools.Clear(); triggers.Clear(); }
        public void Play(int stateNameHash) { }
    }

    public class CanvasGroup : Behaviour { public float alpha = 1; }

    // Saved data, in memory: whole and decimal numbers in one store; a key never set reads 0.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, double> store = new Dictionary<string, double>();
        public static int GetInt(string key) { return (int)GetFloat(key); }
        public static void SetInt(string key, int value) { store[key] = value; }
        public static float GetFloat(string key) { return store.TryGetValue(key, out double v) ? (float)v : 0; }
        public static void SetFloat(string key, float value) { store[key] = value; }
        public static void DeleteAll() { store.Clear(); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) { return random.Next(minInclusive, maxExclusive); }
    }

    public static class Time { public static float timeScale = 1; }

    public static class Debug
    {
        public static void Log(object message) { Engine.Say(message.ToString()); }
    }

    // The Android app: a call only says which method the game asked for; it grants nothing.
    public class AndroidJavaObject : IDisposable
    {
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }
        public void Call(string methodName) { Engine.Say("Android: " + methodName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.Say("LoadScene " + sceneBuildIndex); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text; }
    public class Image : Behaviour { public Sprite sprite; }
    public class Button : Behaviour { public bool interactable = true; }
}

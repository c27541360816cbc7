// Stand-in for the Unity engine: camera, renderers, sprites, audio and asset loading from Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        /// <summary>
        /// Any enabled camera on an active object counts, unlike Unity, which returns only a camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main =>
            PlayerLoop.all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

        // Orthographic: the screen centre is the camera position and half the screen height spans orthographicSize.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2 * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }
    }

    public class Canvas : Behaviour { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        // Blank clips have no length, so only a looping clip keeps playing.
        public bool isPlaying => playing && loop && clip != null;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // host side: builds a prefab with no lifecycle and keeps it out of the scene.
        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            GameObject g;
            PlayerLoop.suppress++;
            try { g = build(); }
            finally { PlayerLoop.suppress--; }
            var sub = new List<GameObject>();
            PlayerLoop.Collect(g, sub);
            foreach (var x in sub)
            {
                x.prefab = true;
                PlayerLoop.all.Remove(x);
                PlayerLoop.behaviours.RemoveAll(b => b.gameObject == x);
            }
            prefabs[name] = g;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)) && prefabs.TryGetValue(path, out var g)) return g;
            string file = Folder(path);
            if (type.IsAssignableFrom(typeof(Sprite)) && Asset(file + ".png") is Object s) return s;
            return type.IsAssignableFrom(typeof(AudioClip)) ? Asset(file + ".wav") : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Folder(path);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(Asset).OfType<T>().ToArray() : new T[0];
        }

        /// <summary>
        /// Does nothing and returns no operation to wait on, unlike Unity, which frees unreferenced
        /// assets asynchronously.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        static string Folder(string path) => Path.GetFullPath(Path.Combine(Application.dataPath, "Resources", path));

        // One blank asset per file, named after it: a clip for .wav, a sprite otherwise.
        static Object Asset(string file)
        {
            if (assets.TryGetValue(file, out var a)) return a;
            if (!File.Exists(file)) return null;
            a = file.EndsWith(".wav") ? new AudioClip() : (Object)new Sprite();
            a.name = Path.GetFileNameWithoutExtension(file);
            return assets[file] = a;
        }
    }
}

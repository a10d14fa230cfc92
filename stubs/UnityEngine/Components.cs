// Stand-in for Unity's built-in components and assets: Renderer, Collider, Camera (a plain
// orthographic mapping of the screen to the world), TextMesh, ParticleSystem, audio, textures,
// ScriptableObject, and the scene loading calls of Application.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        /// <summary>
        /// Fixed at 64 by 64 unless set, where Unity reads the size from the texture's image.
        /// </summary>
        public int width = 64, height = 64;
    }
    public class Texture2D : Texture { }

    public class Material : Object
    {
        public Texture mainTexture = new Texture2D();
        public Color color = Color.white;
    }

    public class Mesh : Object { }

    public abstract class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>The drawn size in local units; the bounds scale it by the transform.</summary>
        public Vector3 size = Vector3.one;
        public Material sharedMaterial = new Material();
        /// <summary>
        /// Returns the shared material itself, so a change reaches every renderer using it, while
        /// Unity's material property gives the renderer its own copy on first access.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public int sortingOrder;
        /// <summary>
        /// True whenever enabled and active, while Unity's isVisible is true only while some camera
        /// renders it.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh = new Mesh(); public Mesh sharedMesh; }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }

        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);

        /// <summary>The ray against the box of the collider (slab test).</summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Bounds b = bounds;
            float tmin = 0, tmax = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            hit = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = allCameras;
                // With no enabled camera tagged MainCamera, this falls back to the first enabled
                // one, where Unity gives null.
                return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        float unitsPerPixel => 2 * orthographicSize / Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unitsPerPixel + Screen.width / 2f, (p.y - c.y) / unitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 w = ScreenToWorldPoint(p);
            return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward);
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1;
        public int fontSize;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop;
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Clear() { }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Stays true until Stop, whatever the clip's length or loop flag, while Unity's turns
        /// false when a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Ignores allowSceneActivation, while Unity holds progress at 0.9 and isDone false as long
        /// as it is false.
        /// </summary>
        public bool isDone => Engine.loadedLevelName == sceneName;
        public float progress => isDone ? 1 : 0;
        public bool allowSceneActivation = true;
        internal string sceneName;
    }

    public static partial class Application
    {
        public static string loadedLevelName => Engine.loadedLevelName;
        public static void LoadLevel(string name) { Engine.RequestScene(name, false); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.RequestScene(name, false);
            return new AsyncOperation { sceneName = name };
        }
        public static void LoadLevelAdditive(string name) { Engine.RequestScene(name, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            Engine.RequestScene(name, true);
            return new AsyncOperation { sceneName = name };
        }
    }
}

// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// Plain parts, state only: cameras, lights, materials, textures, meshes, renderers, sounds,
// particles, animators, the immediate GUI, the screen, the application, the log, the phone's Java side.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;

        // The first active camera.
        public static Camera main
        {
            // In this stub any active camera will do, the first one found, while Unity's
            // Camera.main is the first enabled camera tagged MainCamera.
            get { return Object.FindObjectOfType<Camera>(); }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public void Render()
        {
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The screen point is ignored and the direction is left at its default, whereas Unity
            // casts the ray from the camera through that point.
            return new Ray { origin = transform.position };
        }
    }

    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Texture GetTexture(string propertyName)
        {
            object value;
            return _properties.TryGetValue(propertyName, out value) ? (Texture)value : null;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            _properties[propertyName] = value;
        }

        public void SetFloat(string propertyName, float value)
        {
            _properties[propertyName] = value;
        }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public sealed class Mesh : Object
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Stays true until Stop, because no clip ever ends in this stub; in Unity isPlaying
            // turns false once a non-looping clip finishes.
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public sealed class ParticleSystem : Component
    {
        public int maxParticles = 1000;

        public void Play()
        {
        }
    }

    public sealed class Animator : Behaviour
    {
        private string _state;

        /// <summary>
        /// Layer and time are ignored and one state name is kept for every layer, where Unity
        /// tracks each layer on its own.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            _state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name)
        {
            _name = name;
        }

        public bool IsName(string name)
        {
            return _name == name;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public sealed class GUIStyleState
    {
        public Color textColor;
    }

    public enum TextAnchor
    {
        UpperLeft = 0
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at a portrait 1080 by 1920 unless changed, where Unity reports the real display
        /// size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage = MachineLanguage();
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static ThreadPriority backgroundLoadingPriority;

        // The phone's language: the machine's (LANG), English where the enum has no name for it.
        internal static SystemLanguage MachineLanguage()
        {
            var culture = CultureInfo.CurrentUICulture;
            SystemLanguage language;
            return Enum.TryParse((culture.IsNeutralCulture ? culture : culture.Parent).EnglishName, out language)
                ? language : SystemLanguage.English;
        }

        public static string persistentDataPath
        {
            get { return Host.DataPath; }
        }

        public static void OpenURL(string url)
        {
            // Only logged here; Unity opens the URL.
            Debug.Log("OpenURL " + url);
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Spanish = 34
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum ThreadPriority
    {
        Low = 0
    }

    public static class Debug
    {
        // A build as shipped, not a development build.
        public static bool isDebugBuild = false;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // The phone's Java side: each call is logged; a call or field asked for an object gives one
    // standing for it.
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _name;

        public AndroidJavaObject(string className)
        {
            _name = className;
        }

        protected ReturnType Answer<ReturnType>(string member, object[] args)
        {
            Debug.Log("Java " + _name + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")"));
            return typeof(ReturnType) == typeof(AndroidJavaObject)
                ? (ReturnType)(object)new AndroidJavaObject(_name + "." + member + (args == null ? "" : "()"))
                : default(ReturnType);
        }

        public void Call(string methodName, params object[] args)
        {
            Answer<object>(methodName, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Answer<FieldType>(fieldName, null);
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>(methodName, args);
        }
    }
}

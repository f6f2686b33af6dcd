// Stand-ins for the rest of Unity that the game touches: sprites and their renderer, particle
// systems, the device (Handheld), Application, WWW, Analytics, IMGUI buttons (GUILayout), the
// editor attributes, and the Serialization name the scripts import. Device and
// outside-world effects print one line each instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A blank placeholder with a name; the art is not part of the scripts.
    /// </summary>
    public class Sprite : Object
    {
        public static Sprite Create(string name)
        {
            return new Sprite { name = name };
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum ParticleSystemGradientMode
    {
        Color,
        Gradient,
        TwoColors,
        TwoGradients,
        RandomColor
    }

    public class ParticleSystem : Component
    {
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.m_StartColor;
                set => system.m_StartColor = value;
            }
        }

        public MainModule main => new MainModule(this);

        public void Play()
        {
            Engine.Print("[fx] particles " + name);
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Engine.Print("[device] vibrate");
        }
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxEditor = 16,
    }

    /// <summary>
    /// The host plays Unity's editor.
    /// </summary>
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxEditor;

        public static bool isEditor => true;

        public static void OpenURL(string url)
        {
            Engine.Print("[app] open " + url);
        }
    }

    /// <summary>
    /// Reads file:// and http(s) URLs for real, error set on failure: a local file at once (as a
    /// frame would take no longer), the web off the loop, so simulated time doesn't outrun a file read.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<string> download;

        public WWW(string url)
        {
            this.url = url;
            download = new Uri(url).IsFile ? Read(url) : Task.Run(() => Read(url));
        }

        static async Task<string> Read(string url)
        {
            var uri = new Uri(url);
            if (uri.IsFile)
            {
                return File.ReadAllText(uri.LocalPath);
            }
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            return await client.GetStringAsync(uri);
        }

        public string url { get; }

        public bool isDone => download.IsCompleted;

        public override bool keepWaiting => !isDone;

        public string error => download.IsFaulted ? download.Exception.GetBaseException().Message : (download.IsCompleted ? null : string.Empty);

        public string text => download.IsCompletedSuccessfully ? download.Result : string.Empty;

        /// <summary>Nothing native to release: each read's client is disposed when the read ends.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// IMGUI buttons: GUILayout.Button(label) is true in the frame the host clicks that label.
    /// </summary>
    public static class GUILayout
    {
        static readonly List<string> drawing = new List<string>();
        static string clickRequest;

        /// <summary>
        /// Labels of the buttons drawn in the last frame.
        /// </summary>
        public static IReadOnlyList<string> shown { get; private set; } = new string[0];

        /// <summary>
        /// Host: click the button with this label in the next frame.
        /// </summary>
        public static void Click(string label)
        {
            clickRequest = label;
        }

        public static bool Button(string text)
        {
            drawing.Add(text);
            if (clickRequest == text)
            {
                clickRequest = null;
                return true;
            }
            return false;
        }

        internal static void BeginFrame()
        {
            drawing.Clear();
        }

        internal static void EndFrame()
        {
            shown = drawing.ToArray();
            clickRequest = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        public RequireComponent(Type requiredComponent)
        {
            m_Type = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Engine.Print("[analytics] " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

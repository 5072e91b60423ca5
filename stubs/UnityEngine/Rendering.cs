// Stand-in for the Unity engine's rendering side (Camera, SpriteRenderer, MeshRenderer, TextMesh, ParticleSystem,
// Gradient, ColorUtility, Vector4, FilterMode, QualitySettings): not Unity, only what the project's scripts call.
// Nothing is drawn: renderers and particle systems hold their state; the camera maps viewport and screen points
// to the world.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Keeps renderer, text, particle and camera state without drawing, parses and writes HTML
    /// colours, and maps viewport and screen points to world points for a camera.
    /// </summary>
    public enum FilterMode { Point, Bilinear, Trilinear }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public static class ColorUtility
    {
        /// <summary>Reads #RGB, #RGBA, #RRGGBB and #RRGGBBAA; on failure the colour is black and false returns.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (htmlString == null || !htmlString.StartsWith("#")) return false;
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var wide = "";
                foreach (var ch in hex) wide += new string(ch, 2);
                hex = wide;
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public class Renderer : Component
    {
        Material own;
        int ownerId;

        public bool enabled = true;
        public Material sharedMaterial = new Material();

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (own == null || own != sharedMaterial || ownerId != GetInstanceID())
                {
                    own = sharedMaterial = new Material(sharedMaterial);
                    ownerId = GetInstanceID();
                }
                return own;
            }
            set
            {
                own = sharedMaterial = value;
                ownerId = GetInstanceID();
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>Particles are not simulated: Play/Stop set isPlaying, the modules write through to the system.</summary>
    public class ParticleSystem : Component
    {
        int maxParticles = 1000;
        float startSpeedValue = 5f;
        MinMaxGradient startColorValue = new MinMaxGradient(Color.white), lifetimeColor = new MinMaxGradient(Color.white);
        MinMaxCurve rateOverTimeValue = new MinMaxCurve(10f);

        public bool isPlaying { get; private set; }
        public float time;
        public float startSize = 1f;
        public float startLifetime = 5f;

        public float startSpeed { get { return startSpeedValue; } set { startSpeedValue = value; } }

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        /// <summary>Plays this system and the ones under it, as Unity does by default.</summary>
        public void Play()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.isPlaying = true;
        }

        public void Stop()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.isPlaying = false;
        }

        /// <summary>
        /// Clear and Emit do nothing here; in Unity they remove live particles and emit new ones.
        /// </summary>
        public void Clear() { }

        public void Emit(int count) { }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public Gradient gradient;

            public MinMaxGradient(Color color) { colorMin = colorMax = color; gradient = null; }

            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; gradient = null; }

            public MinMaxGradient(Gradient gradient) { colorMin = colorMax = Color.white; this.gradient = gradient; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor { get { return system.startColorValue; } set { system.startColorValue = value; } }

            public MinMaxCurve startSpeed { get { return new MinMaxCurve(system.startSpeedValue); } set { system.startSpeedValue = value.constant; } }

            public int maxParticles { get { return system.maxParticles; } set { system.maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime { get { return system.rateOverTimeValue; } set { system.rateOverTimeValue = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient color { get { return system.lifetimeColor; } set { system.lifetimeColor = value; } }
        }
    }

    /// <summary>Camera.main is the first enabled Camera on an active object tagged "MainCamera". Points map
    /// as for an orthographic camera: orthographicSize is half the view height, the width follows Screen.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var go in Host.Objects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>
        /// The orthographic flag is ignored, so the mapping is always orthographic, whereas Unity
        /// uses a perspective projection when the flag is false.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * Screen.width / Math.Max(Screen.height, 1);
            var local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Math.Max(Screen.width, 1), position.y / Math.Max(Screen.height, 1), position.z));
        }
    }
}

// Stand-in for the Unity engine's art assets (Texture2D, Sprite, Material, AudioClip): blank placeholders
// that keep their sizes and settings; nothing is drawn or played.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Blank asset placeholders: textures default to 4 by 4 and decode nothing, and audio clips
    /// report a length of one second.
    /// </summary>
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, DXT1 = 10 }

    public class Texture : Object
    {
        public int width { get; protected set; } = 4;
        public int height { get; protected set; } = 4;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        byte[] data = new byte[0];

        public Texture2D() { }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Keeps the bytes; the size stays what it was (no decoding in the stand-in).</summary>
        public bool LoadImage(byte[] bytes)
        {
            data = bytes ?? new byte[0];
            return data.Length > 0;
        }

        public byte[] GetRawTextureData() { return data; }

        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
        }

        /// <summary>
        /// pixelsPerUnit is ignored here, unlike in Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();
        readonly System.Collections.Generic.Dictionary<string, Vector4> vectors = new System.Collections.Generic.Dictionary<string, Vector4>();

        public Color color = Color.white;
        public Vector2 mainTextureOffset;

        public Material() { }

        /// <summary>
        /// Only colour and texture offset are copied, not values set by SetFloat or SetVector,
        /// unlike Unity's copy, which takes every property.
        /// </summary>
        public Material(Material source) { if (source != null) { color = source.color; mainTextureOffset = source.mainTextureOffset; } }

        public void SetFloat(string property, float value) { floats[property] = value; }

        public float GetFloat(string property) { return floats.TryGetValue(property, out var v) ? v : 0f; }

        public void SetVector(string property, Vector4 value) { vectors[property] = value; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }
}

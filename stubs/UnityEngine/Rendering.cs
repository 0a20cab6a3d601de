// Stand-in for the Unity engine (UnityEngine): rendering placeholders (no drawing) - textures, sprites, materials,
// renderers, particle systems, canvases, audio clips, asset bundles, text assets.
using System;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The format and mipChain arguments are ignored. Unity creates the texture with that
        /// format and with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        // Only PNG is read, and only its IHDR header (the size); no pixels are kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        private bool _created;

        /// <summary>
        /// The depth and format arguments are ignored. Unity allocates the render texture with that
        /// depth buffer and color format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create() => _created = true;

        public bool IsCreated() => _created;

        public void Release() => _created = false;

        public void DiscardContents()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored. Unity uses them to set the
        /// sprite's rectangle, pivot and size in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, name = texture?.name };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    // No particles are simulated: a system is alive for Unity's default duration + startLifetime (5 s + 5 s) after it
    // starts playing (for ever while looping). It starts playing when its object becomes active (playOnAwake).
    public class ParticleSystem : Component
    {
        private const float Lifetime = 10f;

        private bool _playing;
        private float _startedAt;
        private bool _loop = true;
        private Color _startColor = Color.white;

        public MainModule main => new MainModule(this);

        public bool isPlaying => _playing && IsAlive();

        public bool isStopped => !IsAlive();

        public void Play()
        {
            _playing = true;
            _startedAt = Time.time;
        }

        /// <summary>
        /// Here IsAlive turns false at once. Unity's Stop, by default, only stops emitting, so
        /// IsAlive stays true until the existing particles have died.
        /// </summary>
        public void Stop() => _playing = false;

        public bool IsAlive() => _playing && (_loop || Time.time - _startedAt < Lifetime);

        internal override void OnHierarchyActive(bool active)
        {
            if (active) Play();
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool loop
            {
                get => _system._loop;
                set => _system._loop = value;
            }

            public MinMaxGradient startColor
            {
                get => new MinMaxGradient(_system._startColor);
                set => _system._startColor = value.color;
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public class AudioClip : Object
    {
    }

    public class AssetBundle : Object
    {
        internal AssetBundle(byte[] bytes)
        {
            this.bytes = bytes;
        }

        internal byte[] bytes { get; }

        /// <summary>
        /// The argument is ignored. In Unity, passing true also destroys the assets already loaded
        /// from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => _destroyed = true;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public override string ToString() => text;
    }
}

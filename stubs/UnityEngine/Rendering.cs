// Stand-in for the Unity engine: textures, sprites, materials, renderers, particles, camera, screen and sorting layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    /// <summary>Base of textures: a size and a wrap mode.</summary>
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }

        /// <summary>Counts the uploads (Apply calls).</summary>
        public uint updateCount { get; protected set; }
    }

    /// <summary>A texture whose pixels are kept in memory; reads and writes outside wrap by wrapMode.</summary>
    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.white;
            }
        }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return y * width + x;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Index(x, y)] = color;
        }

        /// <summary>Uploads the pixel changes (counted in updateCount).</summary>
        public void Apply()
        {
            updateCount++;
        }
    }

    /// <summary>A rectangle of a texture placed in world units around a pivot.</summary>
    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <summary>Local bounds in world units, centred according to the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3(rect.width / 2f - pivot.x, rect.height / 2f - pivot.y, 0f) / pixelsPerUnit;
                return new Bounds(center, size);
            }
        }

        /// <summary>A sprite over rect of texture; pivot is normalised (0.5, 0.5 = centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
        }
    }

    /// <summary>A shader, known by name.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>A material named after its shader, with named textures.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out var texture) ? texture : null;
        }
    }

    /// <summary>Base of renderers: visibility, sorting and material.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Material sharedMaterial { get; set; }
    }

    /// <summary>Draws a sprite in a colour.</summary>
    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Draws the particles of the ParticleSystem on the same object.</summary>
    public class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>
    /// A particle effect: plays from Play until Stop, or for its duration when it does not loop. Play and Stop also
    /// act on the particle systems below it.
    /// </summary>
    public class ParticleSystem : Component
    {
        private bool playing;
        private float playTime;
        private bool looping = true;
        private float length = 5f;
        private Color startColorValue = Color.white;

        public bool isPlaying { get { return playing; } }

        public MainModule main { get { return new MainModule(this); } }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.playing = false;
                ps.playTime = 0f;
            }
        }

        internal override void EngineTick(float deltaTime)
        {
            if (playing && !looping && (playTime += deltaTime) >= length)
            {
                Stop(false);
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        /// <summary>Main settings; like Unity's, a copy still writes through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get { return system.looping; }
                set { system.looping = value; }
            }

            /// <summary>Seconds a system that does not loop plays.</summary>
            public float duration
            {
                get { return system.length; }
                set { system.length = value; }
            }

            public MinMaxGradient startColor
            {
                get { return system.startColorValue; }
                set { system.startColorValue = value.color; }
            }
        }

        /// <summary>A particle colour setting (a single colour here).</summary>
        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }

    /// <summary>An orthographic camera mapping the fixed Screen to the world around its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        /// <summary>The first enabled camera of an active object; one is created when there is none.</summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam.enabled)
                    {
                        return cam;
                    }
                }
                var go = new GameObject("Main Camera");
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.AddComponent<Camera>();
            }
        }

        /// <summary>Screen pixels (origin bottom-left) to world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(
                p.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                p.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize,
                p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(
                ((position.x - p.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((position.y - p.y) / (2f * orthographicSize) + 0.5f) * Screen.height,
                position.z - p.z);
        }
    }

    /// <summary>The fixed screen the engine renders to.</summary>
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    /// <summary>
    /// The sorting layers, back to front: value is the drawing order, id the stable identifier renderers store.
    /// </summary>
    public struct SortingLayer
    {
        private static readonly string[] names =
        {
            "Background", "Default", "Range_01", "Range_02", "Range_03", "Range_04", "Range_05", "Area", "FrontPlan", "UI"
        };

        public int id { get; private set; }
        public string name { get; private set; }

        public static SortingLayer[] layers
        {
            get
            {
                var all = new SortingLayer[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    all[i] = new SortingLayer { id = IdOf(i), name = names[i] };
                }
                return all;
            }
        }

        // Default keeps id 0 (the id a new renderer has); the others get ids unlike their values.
        private static int IdOf(int index)
        {
            return names[index] == "Default" ? 0 : 1000 + index;
        }

        private static int IndexOfId(int id)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (IdOf(i) == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetLayerValueFromName(string name)
        {
            return Array.IndexOf(names, name) < 0 ? GetLayerValueFromID(0) : Array.IndexOf(names, name);
        }

        public static int GetLayerValueFromID(int id)
        {
            int i = IndexOfId(id);
            return i < 0 ? IndexOfId(0) : i;
        }
    }

    /// <summary>The physics layers: Unity's built-in ones plus the game's "Area" (8).</summary>
    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Area" };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Sorts a whole hierarchy of renderers as one, by its own layer and order.</summary>
    public class SortingGroup : Behaviour
    {
    }
}

// Stand-in for Unity's engine (UnityEngine.dll): shaders, materials, textures, renderers, particle
// systems and render settings. They draw nothing; they hold the values set on them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        // The engine's own shaders; a bundle brings copies of its own under the same names.
        private static readonly Dictionary<string, Shader> builtIn = new[] { "Standard", "Particles/Standard Unlit", "Sprites/Default" }
            .ToDictionary(n => n, n => new Shader(n));

        internal Shader(string name) => this.name = name;
        /// <summary>
        /// Only the three names above are found here; Unity finds any shader included in the build.
        /// </summary>
        public static Shader Find(string name) => builtIn.TryGetValue(name, out Shader s) ? s : null;
    }

    public class Material : Object
    {
        public readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader.name; }
        public void SetFloat(string property, float value) => values[property] = value;
        public void SetInt(string property, int value) => values[property] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;
        private readonly int width;

        /// <summary>
        /// The format and mip-chain arguments are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Unity clamps or repeats out-of-range coordinates by the wrap mode; here they index the
        /// flat array directly, so they may throw or land on another row.
        /// </summary>
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// Unity uploads the pixels to the GPU here; this stub does nothing.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Material sharedMaterial
        {
            get => sharedMaterials.FirstOrDefault();
            set => sharedMaterials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer { }

    public enum ParticleSystemRenderMode { Billboard }
    public enum ParticleSystemSimulationSpace { Local }
    public enum ParticleSystemShapeType { Sphere = 0 }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Unity's modules are structs that write straight through to the system; here they are
        /// plain classes holding fields.
        /// </summary>
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();
        public SizeOverLifetimeModule sizeOverLifetime { get; } = new SizeOverLifetimeModule();
        /// <summary>
        /// Only sets the flag; nothing is emitted, and playOnAwake never starts playback here,
        /// unlike Unity.
        /// </summary>
        public void Play() => isPlaying = true;

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public AnimationCurve curve;
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; curve = null; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { constantMin = constantMax = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant, constant);
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
        }

        public class MainModule
        {
            public float duration;
            public bool loop, playOnAwake;
            public MinMaxCurve startLifetime, startSpeed, startSize, startRotation, gravityModifier;
            public ParticleSystemSimulationSpace simulationSpace;
            public int maxParticles;
        }

        public class EmissionModule { public MinMaxCurve rateOverTime; }

        public class ShapeModule
        {
            public bool enabled;
            public ParticleSystemShapeType shapeType;
            public float radius, radiusThickness;
        }

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public MinMaxGradient color;
        }

        public class SizeOverLifetimeModule
        {
            public bool enabled;
            public MinMaxCurve size;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; private set; }
        public GradientAlphaKey[] alphaKeys { get; private set; }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys { get; }
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
        public static Color fogColor { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}

// Stand-in for Unity's lights, colliders, renderers, materials and shaders: they hold their settings, and a shader
// found by name has that shader's properties. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere }

    public enum LightType { Point = 2 }

    public enum MaterialGlobalIlluminationFlags { RealtimeEmissive = 1 }

    public class Light : Behaviour
    {
        public LightType type;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Collider : Component
    {
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field in this stub; Unity's Renderer.material instead hands back a per-renderer
        /// copy of the shared material on first read.
        /// </summary>
        public Material material;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>
        {
            ["Standard"] = new Shader("Standard", "_Color", "_EmissionColor"),
            ["Sprites/Default"] = new Shader("Sprites/Default", "_Color"),
        };

        internal readonly HashSet<int> properties;

        private Shader(string name, params string[] propertyNames)
        {
            this.name = name;
            properties = new HashSet<int>(propertyNames.Select(PropertyToID));
        }

        public static Shader Find(string name) => Shaders.TryGetValue(name, out Shader shader) ? shader : null;

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out int id))
            {
                Ids[name] = id = Ids.Count;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; }

        /// <summary>
        /// Kept apart from SetColor and GetColor in this stub, whereas Unity's Material.color reads
        /// and writes the shader's _Color property.
        /// </summary>
        public Color color { get; set; } = Color.white;

        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        public bool HasProperty(int nameID) => shader.properties.Contains(nameID);

        public void EnableKeyword(string keyword) => keywords.Add(keyword);

        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        public void SetColor(int nameID, Color value) => colors[nameID] = value;

        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color value) ? value : default;
    }
}

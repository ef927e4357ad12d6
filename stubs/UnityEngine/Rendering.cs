// Stand-in for the Unity engine's rendering: materials keep properties and keywords, Shader.Find returns a
// shader for any name, temporary render textures are plain textures, Graphics.Blit draws nothing. Cameras get
// OnPreRender/OnRenderImage/OnPostRender from Host each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly HashSet<string> s_globalKeywords = new HashSet<string>();
        /// <summary>
        /// Unlike Unity, which returns null for a shader it cannot find, this gives a new shader of
        /// that name for any string.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void EnableKeyword(string keyword) => s_globalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_globalKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => s_globalKeywords.Contains(keyword);
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();
        readonly HashSet<string> m_keywords = new HashSet<string>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }
        Material() { }

        public string[] shaderKeywords { get => m_keywords.ToArray(); set { m_keywords.Clear(); m_keywords.UnionWith(value); } }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public bool HasProperty(string name) => m_properties.ContainsKey(name);
        public void SetFloat(string name, float v) => m_properties[name] = v;
        public float GetFloat(string name) => m_properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInt(string name, int v) => m_properties[name] = (float)v;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color v) => m_properties[name] = v;
        public Color GetColor(string name) => m_properties.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetVector(string name, Vector4 v) => m_properties[name] = v;
        public void SetTexture(string name, Texture v) => m_properties[name] = v;
        public Texture GetTexture(string name) => m_properties.TryGetValue(name, out object v) ? v as Texture : null;
        public void EnableKeyword(string k) => m_keywords.Add(k);
        public void DisableKeyword(string k) => m_keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => m_keywords.Contains(k);
        public void CopyPropertiesFromMaterial(Material m)
        {
            foreach (var p in m.m_properties) m_properties[p.Key] = p.Value;
            m_keywords.Clear(); m_keywords.UnionWith(m.m_keywords);
        }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, DefaultHDR = 9, R8 = 16, RHalf = 15 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored, so depth stays 0 unless set; Unity sets the depth buffer
        /// bits from it.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        /// <summary>
        /// Each call makes a new texture, where Unity may hand back a pooled one.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
            => new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
        /// <summary>
        /// The body is empty here; Unity returns the texture to its pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture rt) { }
    }

    public static class Graphics
    {
        /// <summary>Stand-in API: the blits of the running frame, as (material's shader name, pass).</summary>
        public static readonly List<string> Blits = new List<string>();
        public static void Blit(Texture source, RenderTexture dest) => Blits.Add("copy");
        /// <summary>
        /// This records an entry instead of drawing; Unity renders the source through the
        /// material's pass.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) => Blits.Add(mat?.shader?.name + ":" + pass);
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        /// <summary>Reading instances the shared materials, as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < sharedMaterials.Length; i++)
                    if (sharedMaterials[i] != null && !m_instanced.Contains(sharedMaterials[i]))
                    {
                        sharedMaterials[i] = new Material(sharedMaterials[i]);
                        m_instanced.Add(sharedMaterials[i]);
                    }
                return sharedMaterials.ToArray();
            }
            set => sharedMaterials = value.ToArray();
        }
        public Material material
        {
            get => materials.FirstOrDefault();
            set => sharedMaterial = value;
        }
        [NonSerialized] readonly HashSet<Material> m_instanced = new HashSet<Material>();
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
        public DepthTextureMode depthTextureMode;
        public RenderTexture targetTexture;
        public bool allowHDR;
        public bool hdr { get => allowHDR; set => allowHDR = value; }
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>
        /// The screen point is ignored: the ray starts at the camera and runs along its forward
        /// axis, unlike Unity, which casts through that point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, transform.forward);
        /// <summary>
        /// This gives the point in the camera's local space, not Unity's normalized 0 to 1 viewport
        /// coordinates.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p) => transform.InverseTransformPoint(p);
    }

    /// <summary>Only its presence is used.</summary>
    public class Terrain : Behaviour { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}

// The scripts import UnityEngine.Rendering and use none of its types; this keeps the namespace known.
namespace UnityEngine.Rendering
{
    internal static class RenderingNamespace { }
}

// Stand-in for the Unity engine: renderers, materials and styles. Nothing is drawn; properties are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// The ID is the string's hash, so two different names can share one ID here, unlike Unity,
        /// which gives each distinct name its own ID.
        /// </summary>
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Texture : Object { public int width { get; set; } public int height { get; set; } }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }

    public static class ImageConversion
    {
        /// <summary>Reads the size of a PNG image into the texture (pixels are not decoded); false for other data.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG data is accepted here, and only its size is read from the header, so the
            // texture gets no pixels; Unity also loads JPG data and decodes the pixels.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') return false;
            int At(int i) => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
            tex.width = At(16); tex.height = At(20);
            return true;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private Material() { } // for a material written in place in prefab data
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; CopyPropertiesFromMaterial(source); name = source.name; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        private T Get<T>(string n) => properties.TryGetValue(n, out var v) && v is T t ? t : default;
        public bool HasProperty(string n) => properties.ContainsKey(n);
        public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m.properties) properties[p.Key] = p.Value; }
        public Color GetColor(string n) => Get<Color>(n);
        public void SetColor(string n, Color v) => properties[n] = v;
        public Color[] GetColorArray(string n) => Get<Color[]>(n);
        public void SetColorArray(string n, Color[] v) => properties[n] = v;
        public float GetFloat(string n) => Get<float>(n);
        public void SetFloat(string n, float v) => properties[n] = v;
        public float[] GetFloatArray(string n) => Get<float[]>(n);
        public void SetFloatArray(string n, float[] v) => properties[n] = v;
        public int GetInt(string n) => Get<int>(n);
        public void SetInt(string n, int v) => properties[n] = v;
        public Matrix4x4 GetMatrix(string n) => Get<Matrix4x4>(n);
        public void SetMatrix(string n, Matrix4x4 v) => properties[n] = v;
        public Matrix4x4[] GetMatrixArray(string n) => Get<Matrix4x4[]>(n);
        public void SetMatrixArray(string n, Matrix4x4[] v) => properties[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n);
        public void SetTexture(string n, Texture v) => properties[n] = v;
        public Vector2 GetTextureOffset(string n) => Get<Vector2>(n + "_ST_offset");
        public void SetTextureOffset(string n, Vector2 v) => properties[n + "_ST_offset"] = v;
        public Vector2 GetTextureScale(string n) => Get<Vector2>(n + "_ST_scale");
        public void SetTextureScale(string n, Vector2 v) => properties[n + "_ST_scale"] = v;
        public Vector4 GetVector(string n) => Get<Vector4>(n);
        public void SetVector(string n, Vector4 v) => properties[n] = v;
        public Vector4[] GetVectorArray(string n) => Get<Vector4[]>(n);
        public void SetVectorArray(string n, Vector4[] v) => properties[n] = v;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = Array.Empty<Material>();
        /// <summary>
        /// Both materials and material return the shared materials themselves, so a change reaches
        /// every renderer that uses them, unlike Unity, where these give this renderer its own
        /// copies.
        /// </summary>
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        public Material sharedMaterial { get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null; set => sharedMaterials = new[] { value }; }
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block.Clear(); foreach (var p in properties.values) block.values[p.Key] = p.Value; }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); foreach (var p in block.values) dest.values[p.Key] = p.Value; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    [Serializable]
    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    [Serializable]
    public class GUIStyleState { public Color textColor { get; set; } = Color.black; }

    /// <summary>Immediate-mode drawing: nothing is drawn.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}

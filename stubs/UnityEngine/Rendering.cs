// Stand-in for UnityEngine rendering (headless engine): state only — textures, sprites, renderers, cameras, canvases.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void Apply() { }
        /// <summary>Headless: keeps the encoded bytes; a PNG's size is read from its header, nothing is decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            _data = data;
            // Only a PNG header sets the size here. Other data, such as JPEG, is stored with width
            // and height unchanged, whereas Unity decodes the image and resizes the texture.
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
        internal byte[] _data;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// pixelsPerUnit is ignored here, while Unity's sprite keeps it and sizes itself in world
        /// units by it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This stub never returns null: any name gives a new shader. Unity returns null for a
        /// shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; foreach (var p in source._props) _props[p.Key] = p.Value; name = source.name; }
        public void SetColor(string name, Color value) => _props[name] = value;
        public Color GetColor(string name) => _props.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public void SetFloat(string name, float value) => _props[name] = value;
        public float GetFloat(string name) => _props.TryGetValue(name, out var v) ? (float)v : 0f;
    }

    public class Renderer : Component
    {
        Material[] _materials = { new Material((Shader)null) { name = "Default-Material" } };
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>
        /// This gives the same shared instance as sharedMaterial. Unity's material getter instead
        /// clones the material for this renderer on first use.
        /// </summary>
        public Material material { get => _materials[0]; set => _materials[0] = value; }
        public Material sharedMaterial { get => _materials[0]; set => _materials[0] = value; }
        public Material[] materials { get => (Material[])_materials.Clone(); set => _materials = (Material[])value.Clone(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }


    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // Simple pinhole projection: screen x,y in pixels, z = distance along the view direction.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = transform.InverseTransformPoint(p);
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
            if (Mathf.Abs(h) < 1e-6f) h = 1e-6f;
            return new Vector3((v.x / (h * aspect) + 1) * 0.5f * pixelWidth, (v.y / h + 1) * 0.5f * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * s.z;
            var local = new Vector3((s.x / pixelWidth * 2 - 1) * h * aspect, (s.y / pixelHeight * 2 - 1) * h, s.z);
            return transform.TransformPoint(local);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            var far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1f));
            var origin = orthographic ? ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)) : transform.position;
            return new Ray(origin, orthographic ? transform.forward : far - origin);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

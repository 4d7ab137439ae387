// Engine stand-in: the engine components and assets the game's scripts touch (Camera, Light, Renderer,
// Material, Sprite, Texture2D, RenderTexture, Mesh, Animator, ParticleSystem, colliders, Physics, Shader,
// LayerMask, legacy Input, Canvas). They keep the values set on them; rendering and physics are not simulated:
// Raycast and Linecast report no hit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped here, while Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect };
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>Pixels are kept; EncodeToPNG writes them as a PNG image.</summary>
    public class Texture2D : Texture
    {
        internal Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The texture format is ignored here: pixels are always kept as float colors. GetPixels32
        /// rounds them only when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            for (int x = 0; x < (int)source.width; x++)
            {
                int tx = destX + x, ty = destY + y;
                // With no active RenderTexture this writes black, while Unity reads the screen. An
                // active RenderTexture also gives black here for every pixel.
                if (tx < width && ty < height) pixels[ty * width + tx] = src != null ? src.GetPixel((int)source.x + x, (int)source.y + y) : Color.black;
            }
        }

        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);
        public void Apply() { }
        public byte[] EncodeToPNG() => Png.Encode(width, height, pixels);
    }

    /// <summary>A render target: the engine's render is a blank (black) image of its size.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        internal Color GetPixel(int x, int y) => Color.black;
    }

    public class Mesh : Object { }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> _colors = new();
        public Material() { }
        /// <summary>
        /// Only color and mainTextureOffset are copied, so colors set through SetColor are lost.
        /// Unity's copy constructor copies every property.
        /// </summary>
        public Material(Material source) { color = source.color; mainTextureOffset = source.mainTextureOffset; }
        /// <summary>
        /// This is kept apart from SetColor values, so SetColor("_Color", c) does not change it. In
        /// Unity, color reads and writes the shader's main color property.
        /// </summary>
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
        /// <summary>
        /// The name is ignored here, so any texture name moves the main texture's offset.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 offset) => mainTextureOffset = offset;
        public void SetColor(int id, Color c) => _colors[id] = c;
        public void SetColor(string id, Color c) => SetColor(Shader.PropertyToID(id), c);
        public Color GetColor(int id) => _colors.TryGetValue(id, out var c) ? c : Color.white;
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> _colors = new();
        public void SetColor(int id, Color c) => _colors[id] = c;
        public Color GetColor(int id) => _colors.TryGetValue(id, out var c) ? c : default;
        public void Clear() => _colors.Clear();
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> Ids = new();
        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id)) Ids[name] = id = Ids.Count + 1;
            return id;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        private MaterialPropertyBlock _block;
        public bool enabled { get; set; } = true;

        /// <summary>The renderer's own copy of its material, made on first access as the engine does.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material();
                else if (!m_Material.name.EndsWith(" (Instance)")) m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                return m_Material;
            }
            set => m_Material = value;
        }

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// Only one material is kept here. Setting an array keeps its first entry, and an empty
        /// array clears the material.
        /// </summary>
        public Material[] materials { get => new[] { material }; set => m_Material = value.Length > 0 ? value[0] : null; }
        public void SetPropertyBlock(MaterialPropertyBlock block) => _block = block;
        public MaterialPropertyBlock propertyBlock => _block;
        /// <summary>
        /// Here bounds is always a one-unit box at the object's position, as it is for
        /// Collider.bounds below. Unity computes bounds from the mesh or the collider shape.
        /// </summary>
        public Bounds bounds => new(transform.position, Vector3.one);
    }

    public class MeshRenderer : Renderer { }


    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic;
        public float fieldOfView = 60;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// Screen size is used even when targetTexture is set. Unity maps to the target texture's
        /// pixels in that case.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            if (orthographic)
                return new Vector3(Screen.width / 2f + local.x / orthographicSize * Screen.height / 2f,
                    Screen.height / 2f + local.y / orthographicSize * Screen.height / 2f, local.z);
            float f = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float z = local.z == 0 ? 1e-5f : local.z;
            return new Vector3(Screen.width / 2f + local.x / z * f, Screen.height / 2f + local.y / z * f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            if (orthographic)
                return transform.TransformPoint(new Vector3((s.x - Screen.width / 2f) / (Screen.height / 2f) * orthographicSize,
                    (s.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, s.z));
            float f = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return transform.TransformPoint(new Vector3((s.x - Screen.width / 2f) / f * s.z, (s.y - Screen.height / 2f) / f * s.z, s.z));
        }

        /// <summary>
        /// In perspective mode the ray starts at the camera's position. In orthographic mode it
        /// starts on the camera's plane. Unity starts both on the near clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 s)
        {
            var near = ScreenToWorldPoint(new Vector3(s.x, s.y, 1));
            var origin = orthographic ? ScreenToWorldPoint(new Vector3(s.x, s.y, 0)) : transform.position;
            return new Ray(origin, orthographic ? transform.forward : near - origin);
        }
    }

    /// <summary>Keeps its parameters; no animation is played.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _params = new();
        public float speed = 1;

        /// <summary>
        /// These ids differ from Unity's hashes, so only ids made by this method match the ones
        /// stored here.
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = 17;
                foreach (var c in name) h = h * 31 + c;
                return h;
            }
        }

        public bool GetBool(int id) => _params.TryGetValue(id, out var v) && v is true;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public void SetBool(int id, bool v) => _params[id] = v;
        public void SetBool(string name, bool v) => SetBool(StringToHash(name), v);
        public float GetFloat(int id) => _params.TryGetValue(id, out var v) && v is float f ? f : 0;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetFloat(int id, float v) => _params[id] = v;
        public void SetFloat(string name, float v) => SetFloat(StringToHash(name), v);
        /// <summary>
        /// A trigger stays true here until it is set to something else. Unity resets it once a
        /// transition consumes it, and Unity warns on names the controller lacks, which this
        /// accepts.
        /// </summary>
        public void SetTrigger(string name) => _params[StringToHash(name)] = true;
        public void SetTrigger(int id) => _params[id] = true;
    }

    /// <summary>Keeps play state; nothing is drawn.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => new(transform.position, Vector3.one);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>No colliders are simulated: casts report no hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default; return false; }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => false;
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new() { m_Mask = v };
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder;
        public static void ForceUpdateCanvases() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, RightShift = 303, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>The legacy input state; the host or a test sets it (the device's part), the game reads it.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new(), Released = new();
        private static readonly bool[] Buttons = new bool[3], Down = new bool[3], Up = new bool[3];
        private static readonly List<Touch> Touches = new();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Released.Contains(key);
        public static bool GetMouseButtonDown(int b) => Down[b];
        public static bool GetMouseButtonUp(int b) => Up[b];

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) Held.Add(key);
            else if (Held.Remove(key)) Released.Add(key);
        }

        public static void SetMouseButton(int b, bool held)
        {
            if (held && !Buttons[b]) Down[b] = true;
            if (!held && Buttons[b]) Up[b] = true;
            Buttons[b] = held;
        }

        /// <summary>Clears this frame's key-up and button-down/up states.</summary>
        public static void EndFrame()
        {
            Released.Clear();
            Array.Clear(Down);
            Array.Clear(Up);
            mouseScrollDelta = Vector2.zero;
        }
    }
}

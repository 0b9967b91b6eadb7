// Stand-in for Unity's rendering, physics and audio components, which draw, simulate and sound
// nothing here: cameras map screen points to the world (orthographic, as NGUI's), raycasts hit box
// colliders, textures keep their size (an encoded texture is a blank PNG), and particle systems live
// for their duration.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 1;

        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Draws nothing in this stub and leaves targetTexture untouched; Unity renders the
        /// camera's view, into targetTexture when one is set.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// The screen's height spans twice orthographicSize in world units, centred on the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unit = orthographicSize * 2 / Screen.height;
            var local = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
            return transform.position + local;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var origin = ScreenToWorldPoint(pos);
            origin.z = transform.position.z;
            return new Ray(origin, Vector3.forward);
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Colliders other than BoxCollider never report a hit in this stub, unlike Unity, where a
        /// raycast can hit every collider shape.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Slab test against the box in this object's local space.
        /// </summary>
        internal override bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var toLocal = transform.worldToLocalMatrix;
            var origin = toLocal.MultiplyPoint3x4(ray.origin);
            var direction = toLocal.MultiplyPoint3x4(ray.origin + ray.direction) - origin;
            var min = center - size * 0.5f;
            var max = center + size * 0.5f;
            float near = float.MinValue, far = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0)
                return false;
            var t = Math.Max(near, 0);
            var point = ray.origin + ray.direction * t;
            hit = new RaycastHit { collider = this, point = point, distance = Vector3.Distance(ray.origin, point) };
            return true;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider of an active object that the ray meets.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (var collider in EngineHost.SceneObjects(false).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()))
            {
                RaycastHit hit;
                if (collider.enabled && collider.Raycast(ray, out hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }

    public enum ForceMode
    {
        Force,
        Impulse,
        VelocityChange,
        Acceleration,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// This stub adds force straight to velocity and ignores position, mode and mass; Unity
        /// applies force and torque at that point, weighted by mass and time step as the ForceMode
        /// says.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            velocity += force;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        /// <summary>
        /// Straight lines between the keys; the ends hold their values.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0;
            var sorted = keys.OrderBy(k => k.time).ToArray();
            if (time <= sorted[0].time)
                return sorted[0].value;
            for (int i = 1; i < sorted.Length; i++)
            {
                if (time <= sorted[i].time)
                {
                    var a = sorted[i - 1];
                    var b = sorted[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return sorted[sorted.Length - 1].value;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;

        /// <summary>
        /// Returns the shared material itself in this stub; Unity's getter gives the renderer its
        /// own copy on first read, so here a change reaches every renderer sharing it.
        /// </summary>
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        public int sortingOrder { get; set; }
    }

    public class ParticleSystem : Behaviour
    {
        public float duration = 1;

        float _startTime;
        bool _stopped;

        void OnEnable()
        {
            _startTime = Time.time;
            _stopped = false;
        }

        public void Stop()
        {
            _stopped = true;
        }

        public bool IsAlive()
        {
            return !_stopped && gameObject.activeInHierarchy && Time.time - _startTime < duration;
        }
    }

    public class Material : Object
    {
        public int renderQueue { get; set; }

        public Texture mainTexture { get; set; }
    }

    public enum TextureFormat
    {
        RGB24,
        RGBA32,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        /// <summary>
        /// Takes the size from a PNG or JPEG header; other data is refused.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length; i += 2 + (data[i + 2] << 8 | data[i + 3]))
                {
                    if (data[i] != 0xFF)
                        break;
                    if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
                    {
                        h = data[i + 5] << 8 | data[i + 6];
                        w = data[i + 7] << 8 | data[i + 8];
                        break;
                    }
                }
            }
            if (w <= 0 || h <= 0)
                return false;
            width = w;
            height = h;
            _pixels = new Color32[w * h];
            return true;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            _pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// ReadPixels and Apply do nothing here, so the pixels stay as they were; in Unity,
        /// ReadPixels copies from the active render target and Apply uploads the pixels to the GPU.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>
        /// A blank image of this size, coded as PNG.
        /// </summary>
        public byte[] EncodeToJPG()
        {
            return EncodeToPNG();
        }

        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 3 + 1) * height];
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
                z.Write(raw, 0, raw.Length);
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            WriteInt(s, (int)Crc32(body));
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool isPlaying { get; set; }
    }
}

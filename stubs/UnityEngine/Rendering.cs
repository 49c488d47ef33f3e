// Stand-in for Unity's cameras, renderers, sprites, textures and effects, written from the game's callers; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only the state that callers read back: an orthographic mapping between screen and
    /// world for the main camera, a lazily made white material, settable line positions, and a
    /// pixel array that textures copy in and out and can encode as PNG.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public static Camera main
        {
            get
            {
                return Runtime.s_Live.Where(go => go.tag == "MainCamera" && !go.m_Destroyed && go.activeInHierarchy)
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        // An orthographic view: the screen's height spans twice orthographicSize world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            var local = new Vector3((position.x / Screen.width * 2 - 1) * w, (position.y / Screen.height * 2 - 1) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / w + 1) / 2 * Screen.width, (local.y / h + 1) / 2 * Screen.height, local.z);
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material m_Material;

        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }

        // A unit-sized shape scaled by the transform.
        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
        }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop have empty bodies in this stub, so nothing is emitted or halted, unlike
        /// Unity, where Play starts emission and Stop ends it.
        /// </summary>
        public void Play()
        {
        }

        public void Stop(bool withChildren)
        {
        }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Object
    {
        Color[] m_Pixels;

        public int width { get; private set; }
        public int height { get; private set; }
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = Enumerable.Repeat(new Color(0, 0, 0, 1), width * height).ToArray();
        }

        // The screen shows nothing, so what is read is black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>
        /// The mip level is ignored and the full-size pixels come back, unlike Unity, which returns
        /// the smaller image of that level.
        /// </summary>
        public Color[] GetPixels(int miplevel = 0)
        {
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }

        /// <summary>
        /// This gives the nearest pixel with no blending between neighbours, unlike Unity, which
        /// interpolates bilinearly.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            int x = Mathf.Clamp((int)(u * width), 0, width - 1), y = Mathf.Clamp((int)(v * height), 0, height - 1);
            return m_Pixels[y * width + x];
        }

        // An 8-bit RGB PNG of the pixels, rows top first.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = m_Pixels[y * width + x];
                    foreach (var f in new[] { c.r, c.g, c.b })
                    {
                        raw.WriteByte((byte)Mathf.Clamp(f * 255 + 0.5f, 0, 255));
                    }
                }
            }
            var data = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x01);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true))
            {
                d.Write(data, 0, data.Length);
            }
            uint a = 1, b = 0;
            foreach (var v in data)
            {
                a = (a + v) % 65521;
                b = (b + a) % 65521;
            }
            WriteBE(z, (b << 16) | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteBE(header, (uint)width);
            WriteBE(header, (uint)height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBE(Stream s, uint v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBE(s, (uint)data.Length);
            var body = type.Select(ch => (byte)ch).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var v in body)
            {
                crc ^= v;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBE(s, ~crc);
        }
    }
}

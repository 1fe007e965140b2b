// Stand-in for Unity's graphics types (UnityEngine). Real where the scripts compute with them:
// Mesh data and CombineMeshes, Texture2D pixels with PNG encoding and decoding, PackTextures and
// ReadPixels, camera rays and frustum planes. Plain, holding state only: materials, renderers,
// sprites, reflection probes, lens flares, Gizmos (drawn lines go to the log) and GUI.Button.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }
        public int vertexCount => vertices.Length;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Every instance's whole triangle list goes into one list, and subMeshIndex is never read.
        /// With mergeSubMeshes false, only subMeshCount changes. Unity instead takes just the given
        /// submesh of each mesh, and keeps one submesh per instance when not merging.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var tris = new List<int>();
            var weights = new List<BoneWeight>();
            int used = 0;
            for (int i = 0; i < combine.Length; i++)
            {
                Mesh m = combine[i].mesh;
                if (m == null) { Debug.LogError("Combine mesh instance " + i + " is null."); continue; }
                Matrix4x4 mat = useMatrices ? combine[i].transform : Matrix4x4.identity;
                int offset = verts.Count;
                verts.AddRange(m.vertices.Select(v => mat.MultiplyPoint3x4(v)));
                uvs.AddRange(m.uv.Length == m.vertexCount ? m.uv : new Vector2[m.vertexCount]);
                tris.AddRange(m.triangles.Select(t => t + offset));
                weights.AddRange(m.boneWeights);
                used++;
            }
            vertices = verts.ToArray();
            uv = uvs.ToArray();
            triangles = tris.ToArray();
            boneWeights = weights.Count == verts.Count ? weights.ToArray() : new BoneWeight[0];
            subMeshCount = mergeSubMeshes ? 1 : used;
            RecalculateBounds();
        }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal Color32[] pixels;
        public TextureFormat format { get; private set; }
        static Texture2D white;
        /// <summary>One small all-white texture, shared.</summary>
        public static Texture2D whiteTexture => white ??= new Texture2D(4, 4) { pixels = Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray() };

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here. Unity clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, pixels.Length);
        /// <summary>
        /// Does nothing in this stub, because pixels live only in the pixels array. In Unity, Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies from RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < width && dy < height && sx < rt.width && sy < rt.height) pixels[dy * width + dx] = rt.pixels[sy * rt.width + sx];
                }
        }

        /// <summary>Packs the textures in rows into this texture, sized to the smallest power of two that holds them; returns their UV rects.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048)
        {
            int size = 1;
            Vector2[] places;
            while ((places = Place(textures, padding, size)) == null && size < maximumAtlasSize) size *= 2;
            // When the textures do not fit within maximumAtlasSize, they are laid out with no size
            // limit, and the copy below crops whatever falls outside the atlas. Unity instead
            // scales the textures down until they fit.
            places ??= Place(textures, padding, int.MaxValue);
            Resize(size, size);
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                int px = (int)places[i].x, py = (int)places[i].y;
                for (int y = 0; y < t.height && py + y < size; y++)
                    for (int x = 0; x < t.width && px + x < size; x++)
                        pixels[(py + y) * size + px + x] = t.pixels[y * t.width + x];
                rects[i] = new Rect((float)px / size, (float)py / size, (float)t.width / size, (float)t.height / size);
            }
            return rects;
        }

        static Vector2[] Place(Texture2D[] textures, int padding, int size)
        {
            var places = new Vector2[textures.Length];
            int x = 0, y = 0, rowHeight = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (x > 0 && x + t.width > size) { x = 0; y += rowHeight + padding; rowHeight = 0; }
                if (t.width > size || y + t.height > size) return null;
                places[i] = new Vector2(x, y);
                x += t.width + padding;
                rowHeight = Math.Max(rowHeight, t.height);
            }
            return places;
        }
    }

    /// <summary>PNG as Unity reads and writes it: 8-bit RGB or RGBA, rows stored top first.</summary>
    public static class ImageConversion
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3, w = tex.width, h = tex.height;
            var raw = new byte[(w * channels + 1) * h];
            for (int y = 0; y < h; y++)
            {
                int row = (h - 1 - y) * (w * channels + 1);
                for (int x = 0; x < w; x++)
                {
                    Color32 c = tex.pixels[y * w + x];
                    int i = row + 1 + x * channels;
                    raw[i] = c.r; raw[i + 1] = c.g; raw[i + 2] = c.b;
                    if (alpha) raw[i + 3] = c.a;
                }
            }
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(Signature, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, w);
            BigEndian(header, 4, h);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Only non-interlaced 8-bit RGB or RGBA PNG data loads here. JPG and other PNG colour
        /// types or bit depths return false, whereas Unity's LoadImage reads them.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 8 || !data.Take(8).SequenceEqual(Signature)) return false;
            int pos = 8, w = 0, h = 0, type = 0;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                string kind = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (kind == "IHDR")
                {
                    w = (data[pos + 8] << 24) | (data[pos + 9] << 16) | (data[pos + 10] << 8) | data[pos + 11];
                    h = (data[pos + 12] << 24) | (data[pos + 13] << 16) | (data[pos + 14] << 8) | data[pos + 15];
                    if (data[pos + 16] != 8 || data[pos + 20] != 0) return false;
                    type = data[pos + 17];
                }
                else if (kind == "IDAT") idat.Write(data, pos + 8, len);
                pos += 12 + len;
            }
            if (type != 2 && type != 6) return false;
            int channels = type == 6 ? 4 : 3, stride = w * channels;
            var raw = new MemoryStream();
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] r = raw.ToArray();
            var prev = new byte[stride];
            var cur = new byte[stride];
            tex.Resize(w, h);
            for (int y = 0; y < h; y++)
            {
                int filter = r[y * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int v = r[y * (stride + 1) + 1 + i];
                    cur[i] = (byte)(v + (filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0));
                }
                for (int x = 0; x < w; x++)
                {
                    int i = x * channels;
                    tex.pixels[(h - 1 - y) * w + x] = new Color32(cur[i], cur[i + 1], cur[i + 2], channels == 4 ? cur[i + 3] : (byte)255);
                }
                (prev, cur) = (cur, prev);
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string kind, byte[] body)
        {
            var head = new byte[8];
            BigEndian(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in head.Skip(4).Concat(body))
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    /// <summary>Nothing renders into it here: it holds the pixels it was created with.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal Color32[] pixels;
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
    }

    public class RuntimeAnimatorController : Object { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored, so the sprite always stands for the whole texture. Unity
        /// uses both to cut the sprite out of the texture and place its origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Renderer : Component
    {
        Material shared;
        bool instanced;
        public bool enabled { get; set; } = true;
        public Transform probeAnchor { get; set; }
        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }
        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared == null ? new Material((Shader)null) : new Material(shared) { name = shared.name + " (Instance)" };
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// This returns and replaces the shared mesh itself. Unity's MeshFilter.mesh makes and
        /// returns the filter's own copy on first access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class ReflectionProbe : Behaviour { }

    public sealed class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        /// <summary>
        /// This is always the screen's ratio and cannot be set. Unity's Camera.aspect can be
        /// assigned.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>The first running camera tagged MainCamera.</summary>
        public static Camera main => World.LiveObjects().Where(g => g.tag == "MainCamera").SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.running);

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float n = nearClipPlane, f = farClipPlane;
                var m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1 / (orthographicSize * aspect); m.m11 = 1 / orthographicSize;
                    m.m22 = -2 / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1;
                }
                else
                {
                    float c = 1 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                    m.m00 = c / aspect; m.m11 = c;
                    m.m22 = -(f + n) / (f - n); m.m23 = -2 * f * n / (f - n); m.m32 = -1;
                }
                return m;
            }
        }

        /// <summary>The ray from the near plane through a pixel (from the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = 2 * position.x / pixelWidth - 1, y = 2 * position.y / pixelHeight - 1;
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane), transform.forward);
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            Vector3 d = transform.rotation * new Vector3(x * t * aspect, y * t, 1);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
    }

    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far, normals pointing inside.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            return new[] { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 }.Select(p =>
            {
                float len = new Vector3(p.x, p.y, p.z).magnitude;
                return new Plane(new Vector3(p.x, p.y, p.z) / len, p.w / len);
            }).ToArray();
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) => Host.Write("Gizmos.DrawLine " + from + " " + to);
    }

    public static class GUI
    {
        internal static Vector2? click;
        /// <summary>True when the host's click of this frame lies inside the button.</summary>
        public static bool Button(Rect position, string text)
        {
            if (click == null || !position.Contains(click.Value)) return false;
            click = null;
            return true;
        }
    }
}

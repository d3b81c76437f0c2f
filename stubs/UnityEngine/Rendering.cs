// Stand-in for Unity: textures that hold their pixels in memory (a Texture2D keeps a CPU copy that Apply
// uploads), Graphics.CopyTexture, the Shader globals, and ComputeShader standing in for the GPU running the
// game's snow-amount shader, whose asset is not among the sources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32,
        RFloat
    }

    public enum RenderTextureFormat
    {
        RFloat
    }

    public enum FilterMode
    {
        Point
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public abstract class Texture : Object
    {
        internal readonly Color[] gpuPixels;

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            gpuPixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : base(width, height)
        {
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public Color GetPixel(int x, int y) => pixels[Wrap(y, height) * width + Wrap(x, width)];

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), x - x0),
                Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), x - x0), y - y0);
        }

        public void Apply(bool updateMipmaps) => Array.Copy(pixels, gpuPixels, pixels.Length);

        // Reads from RenderTexture.active into the CPU copy; pixels outside it are not read.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            for (int y = 0; y < source.height; y++)
                for (int x = 0; x < source.width; x++)
                {
                    int fromX = (int)source.x + x, fromY = (int)source.y + y;
                    if (fromX >= 0 && fromX < active.width && fromY >= 0 && fromY < active.height)
                        pixels[(destY + y) * width + destX + x] = active.gpuPixels[fromY * active.width + fromX];
                }
        }

        private int Wrap(int i, int size) => wrapMode == TextureWrapMode.Repeat ? (i % size + size) % size : Math.Clamp(i, 0, size - 1);
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height)
        {
        }

        public static RenderTexture active { get; set; }
        public bool enableRandomWrite { get; set; }

        public bool Create() => true;
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst) => Array.Copy(src.gpuPixels, dst.gpuPixels, dst.gpuPixels.Length);
    }

    public static class Shader
    {
        private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        public static void SetGlobalTexture(string name, Texture value) => globals[name] = value;

        public static void SetGlobalFloat(string name, float value) => globals[name] = value;

        public static Texture GetGlobalTexture(string name) => globals.TryGetValue(name, out object value) ? value as Texture : null;
    }

    // The snow-amount shader's four kernels, run on the global `_GlobalSnowAmountTex` with `_SnowAmount`,
    // `_TileCoordX` and `_TileCoordY`: the Set kernels set the amount, the Change kernels add it and keep a tile
    // within 0..1; the Global kernels touch every tile, the Tile kernels only that one.
    public sealed class ComputeShader : Object
    {
        private static readonly string[] kernels = { "GlobalSetSnowAmount", "GlobalChangeSnowAmount", "TileSetSnowAmount", "TileChangeSnowAmount" };
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetInt(string name, int value) => values[name] = value;

        public int FindKernel(string name) => Array.IndexOf(kernels, name);

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            var snowAmountTex = (RenderTexture)Shader.GetGlobalTexture("_GlobalSnowAmountTex");
            string kernel = kernels[kernelIndex];
            float amount = values["_SnowAmount"];
            for (int i = 0; i < snowAmountTex.gpuPixels.Length; i++)
                if (kernel.StartsWith("Global") || i % snowAmountTex.width == values["_TileCoordX"] && i / snowAmountTex.width == values["_TileCoordY"])
                    snowAmountTex.gpuPixels[i].r = kernel.EndsWith("SetSnowAmount") ? amount : Mathf.Clamp01(snowAmountTex.gpuPixels[i].r + amount);
        }
    }
}

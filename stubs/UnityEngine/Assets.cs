// Stand-in for Unity's assets: Resources, textures with real PNG output, text, fonts and zip asset bundles.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine;

// A prefab the host registered under the path, else <dataPath>/Resources/<path>.wav or .png.
public static class Resources
{
    private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    public static Object Load(string path) => Load(path, typeof(Object));
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

    public static Object Load(string path, Type systemTypeInstance)
    {
        if (Player.prefabs.TryGetValue(path, out GameObject prefab) && systemTypeInstance.IsInstanceOfType(prefab))
        {
            return prefab;
        }
        string file = Path.Combine(Application.dataPath, "Resources", path);
        string name = Path.GetFileName(path);
        if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)) && File.Exists(file + ".wav"))
        {
            return Cached(file + ".wav", () => AudioClip.FromWav(File.ReadAllBytes(file + ".wav"), name));
        }
        if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file + ".png"))
        {
            return Cached(file + ".png", () => Texture2D.FromPng(File.ReadAllBytes(file + ".png"), name));
        }
        return null;
    }

    /// <summary>
    /// Frees nothing and is done at once; Unity's call unloads assets that nothing references.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null, true);

    internal static void Forget() => loaded.Clear();

    private static Object Cached(string file, Func<Object> read)
    {
        if (!loaded.TryGetValue(file, out Object asset))
        {
            loaded[file] = asset = read();
        }
        return asset;
    }
}

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

// The stand-in screen is blank, so pixels are never stored: PNGs come out black.
public class Texture2D : Texture
{
    private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
    private static uint[] crcTable;

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
    {
    }

    public Texture2D(int width, int height, TextureFormat format, bool mipmap)
    {
        this.width = width;
        this.height = height;
        this.format = format;
    }

    public TextureFormat format { get; private set; }

    public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
    {
    }

    /// <summary>
    /// Keeps the format unchanged; Unity's Compress switches the texture to a compressed format.
    /// </summary>
    public void Compress(bool highQuality)
    {
    }

    /// <summary>
    /// Does nothing here; Unity uploads the changed pixels to the GPU.
    /// </summary>
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
    {
    }

    // Takes the size from the PNG header.
    public bool LoadImage(byte[] data)
    {
        // Accepts only PNG and reads just its size; Unity's LoadImage also decodes JPG, which
        // returns false here, and loads the pixels.
        if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(Signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
        {
            return false;
        }
        width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
        height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
        return true;
    }

    public byte[] EncodeToPNG()
    {
        bool rgb = format == TextureFormat.RGB24;
        int pixel = rgb ? 3 : 4, stride = width * pixel + 1;
        var raw = new byte[stride * height];
        if (!rgb)
        {
            for (int row = 0; row < height; row++)
            {
                for (int x = 0; x < width; x++)
                {
                    raw[row * stride + 1 + x * 4 + 3] = 255;
                }
            }
        }
        var packed = new MemoryStream();
        using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true))
        {
            z.Write(raw, 0, raw.Length);
        }
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8;
        header[9] = (byte)(rgb ? 2 : 6);
        var png = new MemoryStream();
        png.Write(Signature, 0, 8);
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    internal static Texture2D FromPng(byte[] data, string name)
    {
        var texture = new Texture2D(8, 8) { name = name };
        texture.LoadImage(data);
        return texture;
    }

    private static void Chunk(Stream output, string type, byte[] data)
    {
        var head = new byte[8];
        BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        output.Write(head, 0, 8);
        output.Write(data, 0, data.Length);
        var tail = new byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(tail, Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu);
        output.Write(tail, 0, 4);
    }

    private static uint Crc(uint crc, byte[] data, int start, int count)
    {
        if (crcTable == null)
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            crcTable = table;
        }
        for (int i = start; i < start + count; i++)
        {
            crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
        }
        return crc;
    }
}

public class TextAsset : Object
{
    public TextAsset(string text = "")
    {
        this.text = text ?? "";
    }

    public string text { get; }

    public override string ToString() => text;
}

public class Font : Object
{
    public Font()
    {
    }

    public Font(string name)
    {
        this.name = name;
    }
}

// A downloaded zip: LoadAsset finds the entry whose file name without extension is the asset's name.
public class AssetBundle : Object
{
    private readonly byte[] data;

    internal AssetBundle(byte[] data)
    {
        this.data = data;
        using (new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
        {
        }
    }

    public Object LoadAsset(string name)
    {
        using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
        {
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                if (entry.Name.Length == 0 || !string.Equals(Path.GetFileNameWithoutExtension(entry.Name), name, StringComparison.Ordinal))
                {
                    continue;
                }
                string extension = Path.GetExtension(entry.Name).ToLowerInvariant();
                if (extension == ".ttf" || extension == ".otf")
                {
                    return new Font(name);
                }
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    return new TextAsset(reader.ReadToEnd()) { name = name };
                }
            }
        }
        return null;
    }

    public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;

    /// <summary>
    /// Only marks the bundle destroyed; with true, Unity also destroys the objects loaded from it.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
}

public static class Caching
{
    /// <summary>
    /// Clears nothing and always reports success; Unity's returns false while a cached bundle is in
    /// use.
    /// </summary>
    public static bool CleanCache() => true;
}

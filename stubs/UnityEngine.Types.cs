// Stand-in for Unity's value types, attributes, sprites and textures (UnityEngine).
using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 left => new Vector3(-1, 0, 0);
        /// <summary>
        /// The record's generated == compares exactly, unlike Unity's Vector3 ==, which counts
        /// vectors within a tiny distance of each other as equal.
        /// </summary>
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public record struct Vector4(float x, float y, float z, float w);

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color clear => new Color(0, 0, 0, 0);
    }

    public record struct Rect(float x, float y, float width, float height);

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class ContextMenuAttribute : Attribute { public ContextMenuAttribute(string item) { } }
    /// <summary>
    /// Nothing reads this attribute here, while Unity adds the named component when a script that
    /// carries it is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect textureRect;
        public Vector4 border;
    }

    public class Texture2D : Object
    {
        public readonly int width, height;
        /// <summary>
        /// A settable field here, unlike Unity, where isReadable is read-only and comes from the
        /// texture's import settings.
        /// </summary>
        public bool isReadable = true;
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            if (!isReadable) throw new UnityException("Texture '" + name + "' is not readable");
            return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        /// <summary>Copies the screen; nothing renders here, so the screen is black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < source.height; y++)
                for (int x = 0; x < source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>
        /// Empty here, while Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var bytes = Enumerable.Range(0, width * height)
                .Select(i => pixels[(height - 1 - i / width) * width + i % width])
                .SelectMany(c => new[] { c.r, c.g, c.b, c.a }).Select(f => (byte)Math.Round(f * 255)).ToArray();
            var stream = new MemoryStream();
            new ImageWriter().WritePng(bytes, width, height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    /// <summary>Stand-in for the phone's Java side: prints each call, answers java.io.File.exists for
    /// real and default values otherwise, so the host app answers unpaid.</summary>
    public class AndroidJavaObject
    {
        readonly string description;
        readonly object[] args;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.args = args;
            description = args.Length == 0 ? className : className + "(" + string.Join(", ", args) + ")";
        }

        public override string ToString() => description;

        public void Call(string method, params object[] args) => Call<object>(method, args);

        public T Call<T>(string method, params object[] args)
        {
            Console.WriteLine("android: " + description + "." + method + "(" + string.Join(", ", args) + ")");
            if (method == "exists" && description.StartsWith("java.io.File(")) return (T)(object)File.Exists((string)this.args[0]);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(description + "." + method, args);
            return default;
        }

        public T CallStatic<T>(string method, params object[] args) => Call<T>(method, args);

        public T GetStatic<T>(string field)
        {
            // A string field gives its dotted name here, not the Java field's value that Unity's
            // GetStatic reads.
            if (typeof(T) == typeof(string)) return (T)(object)(description + "." + field);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(description + "." + field);
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

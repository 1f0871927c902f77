// Plain stand-in of the host's GH_IO assembly: an in-memory chunk archive for the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GH_IO
{
    public interface GH_ISerializable
    {
        bool Write(Serialization.GH_IWriter writer);
        bool Read(Serialization.GH_IReader reader);
    }
}

namespace GH_IO.Types
{
    public struct GH_Interval1D
    {
        public double a, b;
        public GH_Interval1D(double t0, double t1) { a = t0; b = t1; }
    }

    public struct GH_Point3D
    {
        public double x, y, z;
        public GH_Point3D(double X, double Y, double Z) { x = X; y = Y; z = Z; }
    }

    public struct GH_Plane
    {
        public GH_Point3D Origin, XAxis, YAxis;
        public GH_Plane(double ox, double oy, double oz, double xx, double xy, double xz, double yx, double yy, double yz)
        {
            Origin = new GH_Point3D(ox, oy, oz); XAxis = new GH_Point3D(xx, xy, xz); YAxis = new GH_Point3D(yx, yy, yz);
        }
    }
}

namespace GH_IO.Serialization
{
    using GH_IO.Types;

    public interface GH_IReader
    {
        bool ItemExists(string name);
        double GetDouble(string name);
        int GetInt32(string name);
        string GetString(string name);
        double[] GetDoubleArray(string name);
        GH_Interval1D GetInterval1D(string name);
        GH_Plane GetPlane(string name);
        Bitmap GetDrawingBitmap(string name);
        byte[] GetByteArray(string name);
        GH_IReader FindChunk(string name);
        GH_IReader FindChunk(string name, int index);
    }

    public interface GH_IWriter
    {
        void SetDouble(string name, double value);
        void SetInt32(string name, int value);
        void SetString(string name, string value);
        void SetDoubleArray(string name, double[] value);
        void SetInterval1D(string name, GH_Interval1D value);
        void SetPlane(string name, GH_Plane value);
        void SetDrawingBitmap(string name, Bitmap value);
        void SetByteArray(string name, byte[] value);
        GH_IWriter CreateChunk(string name);
        GH_IWriter CreateChunk(string name, int index);
    }

    /// <summary>A named chunk of items and sub-chunks held in memory; both reader and writer.</summary>
    public class GH_Chunk : GH_IReader, GH_IWriter
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
        private readonly Dictionary<string, GH_Chunk> m_chunks = new Dictionary<string, GH_Chunk>();
        public GH_Chunk(string name) { Name = name; }
        public string Name { get; }

        private T Get<T>(string name)
        {
            if (!m_items.TryGetValue(name, out object v)) throw new KeyError(name);
            return (T)v;
        }
        public bool ItemExists(string name) => m_items.ContainsKey(name);
        public double GetDouble(string name) => Get<double>(name);
        public int GetInt32(string name) => Get<int>(name);
        public string GetString(string name) => Get<string>(name);
        public double[] GetDoubleArray(string name) => (double[])Get<double[]>(name).Clone();
        public GH_Interval1D GetInterval1D(string name) => Get<GH_Interval1D>(name);
        public GH_Plane GetPlane(string name) => Get<GH_Plane>(name);
        public Bitmap GetDrawingBitmap(string name) { var b = Get<Bitmap>(name); return b == null ? null : new Bitmap(b); }
        public byte[] GetByteArray(string name) => (byte[])Get<byte[]>(name)?.Clone();
        public GH_IReader FindChunk(string name) => m_chunks.TryGetValue(name, out var c) ? c : null;
        /// <summary>
        /// Indexed chunks are stored under the single key name[index], so FindChunk(name, i) finds
        /// only chunks made by CreateChunk(name, i), and such a chunk's Name carries the bracketed
        /// suffix; GH_IO keeps a chunk's index apart from its name.
        /// </summary>
        public GH_IReader FindChunk(string name, int index) => FindChunk(name + "[" + index + "]");

        public void SetDouble(string name, double value) => m_items[name] = value;
        public void SetInt32(string name, int value) => m_items[name] = value;
        public void SetString(string name, string value) => m_items[name] = value;
        public void SetDoubleArray(string name, double[] value) => m_items[name] = value == null ? null : (double[])value.Clone();
        public void SetInterval1D(string name, GH_Interval1D value) => m_items[name] = value;
        public void SetPlane(string name, GH_Plane value) => m_items[name] = value;
        public void SetDrawingBitmap(string name, Bitmap value) => m_items[name] = value == null ? null : new Bitmap(value);
        public void SetByteArray(string name, byte[] value) => m_items[name] = value?.Clone();
        public GH_IWriter CreateChunk(string name) { var c = new GH_Chunk(name); m_chunks[name] = c; return c; }
        public GH_IWriter CreateChunk(string name, int index) => CreateChunk(name + "[" + index + "]");

        private class KeyError : KeyNotFoundException { public KeyError(string n) : base("No item named '" + n + "' in this chunk.") { } }
    }
}

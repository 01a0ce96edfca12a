// Stand-in for the Grasshopper host (GH_IO): the archive chunks that components read their state from and write it to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Types
{
    public struct GH_Version
    {
        public int major, minor, revision;
        public GH_Version(int major, int minor, int revision) { this.major = major; this.minor = minor; this.revision = revision; }
    }
}

namespace GH_IO.Serialization
{
    public interface GH_IReader
    {
        string Name { get; }
        bool ItemExists(string name);
        bool GetBoolean(string name);
        int GetInt32(string name);
        double GetDouble(string name);
        string GetString(string name);
        bool TryGetBoolean(string name, ref bool value);
        bool TryGetInt32(string name, ref int value);
        bool TryGetString(string name, int index, ref string value);
    }

    public interface GH_IWriter
    {
        string Name { get; }
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetDouble(string name, double value);
        void SetString(string name, string value);
        void SetString(string name, int index, string value);
    }

    /// <summary>A named set of typed items, kept by name and index; written to and read from XML.</summary>
    public class GH_LooseChunk : GH_IReader, GH_IWriter
    {
        readonly Dictionary<(string, int), (string type, string text)> m_items = new Dictionary<(string, int), (string, string)>();

        public GH_LooseChunk(string name) { Name = name; }
        public string Name { get; private set; }
        public int ItemCount => m_items.Count;

        void Set(string name, int index, string type, string text) => m_items[(name, index)] = (type, text);
        string Get(string name, int index = -1)
        {
            if (m_items.TryGetValue((name, index), out var v)) return v.text;
            throw new KeyNotFoundException($"Item '{name}' is not in chunk '{Name}'.");
        }
        public bool ItemExists(string name) => m_items.ContainsKey((name, -1));

        public void SetBoolean(string name, bool value) => Set(name, -1, "bool", value ? "true" : "false");
        public void SetInt32(string name, int value) => Set(name, -1, "int", value.ToString(CultureInfo.InvariantCulture));
        public void SetDouble(string name, double value) => Set(name, -1, "double", value.ToString("R", CultureInfo.InvariantCulture));
        public void SetString(string name, string value) => Set(name, -1, "string", value);
        public void SetString(string name, int index, string value) => Set(name, index, "string", value);

        public bool GetBoolean(string name) => bool.Parse(Get(name));
        public int GetInt32(string name) => int.Parse(Get(name), CultureInfo.InvariantCulture);
        public double GetDouble(string name) => double.Parse(Get(name), CultureInfo.InvariantCulture);
        public string GetString(string name) => Get(name);

        public bool TryGetBoolean(string name, ref bool value)
        {
            if (!ItemExists(name)) return false;
            value = GetBoolean(name); return true;
        }
        public bool TryGetInt32(string name, ref int value)
        {
            if (!ItemExists(name)) return false;
            value = GetInt32(name); return true;
        }
        public bool TryGetString(string name, int index, ref string value)
        {
            if (!m_items.TryGetValue((name, index), out var v)) return false;
            value = v.text; return true;
        }

        public string Serialize_Xml() => new XElement("Archive", new XAttribute("name", Name),
            m_items.Select(kv => new XElement("item", new XAttribute("name", kv.Key.Item1), new XAttribute("index", kv.Key.Item2), new XAttribute("type", kv.Value.type), kv.Value.text))).ToString();

        public void Deserialize_Xml(string xml)
        {
            var root = XElement.Parse(xml);
            Name = (string)root.Attribute("name") ?? Name;
            m_items.Clear();
            foreach (var e in root.Elements("item"))
                Set((string)e.Attribute("name"), (int)e.Attribute("index"), (string)e.Attribute("type"), e.Value);
        }
    }
}

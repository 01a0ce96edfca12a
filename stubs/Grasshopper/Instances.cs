// Stand-in for the Grasshopper host: the static entry points of the running application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static partial class Instances
    {
        static GH_SettingsServer m_settings;
        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();
        public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();
        public static GH_SettingsServer Settings => m_settings ?? (m_settings = new GH_SettingsServer("grasshopper_kernel"));
        public static GH_DocumentEditor DocumentEditor { get; set; }
        public static GH_Canvas ActiveCanvas { get; set; }

        public delegate void CanvasCreatedEventHandler(GH_Canvas canvas);
        public static event CanvasCreatedEventHandler CanvasCreated;
        /// <summary>
        /// Makes the canvas the active one and tells the listeners, as the editor does when it creates a canvas. A listener
        /// that throws is reported, and the others still hear of the canvas.
        /// </summary>
        public static void OnCanvasCreated(GH_Canvas canvas)
        {
            ActiveCanvas = canvas;
            foreach (CanvasCreatedEventHandler handler in CanvasCreated?.GetInvocationList() ?? new Delegate[0])
            {
                try { handler(canvas); }
                catch (Exception e) { Console.Error.WriteLine($"CanvasCreated handler {handler.Method.DeclaringType}.{handler.Method.Name} failed: {e}"); }
            }
        }

        public static void RedrawCanvas() => ActiveCanvas?.Refresh();
    }
}

namespace Grasshopper.Kernel
{
    public partial class GH_DocumentServer : IEnumerable<GH_Document>
    {
        readonly List<GH_Document> m_documents = new List<GH_Document>();
        public void AddDocument(GH_Document document) { if (!m_documents.Contains(document)) m_documents.Add(document); }
        public void RemoveDocument(GH_Document document) => m_documents.Remove(document);
        public int DocumentCount => m_documents.Count;
        public IEnumerator<GH_Document> GetEnumerator() => m_documents.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Settings kept as text by key and saved to an XML file in the user's application data
    /// (the folder GH_SETTINGS_DIR names, when set), so they outlive the program.
    /// </summary>
    public partial class GH_SettingsServer
    {
        readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        public string FilePath { get; }

        public GH_SettingsServer(string name)
        {
            string dir = Environment.GetEnvironmentVariable("GH_SETTINGS_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Grasshopper");
            FilePath = Path.Combine(dir, name + ".xml");
            if (File.Exists(FilePath))
                foreach (var e in XElement.Load(FilePath).Elements("entry")) m_values[(string)e.Attribute("key")] = e.Value;
        }

        public int Count => m_values.Count;
        public bool ConstainsEntry(string key) => m_values.ContainsKey(key);
        public bool ContainsEntry(string key) => m_values.ContainsKey(key);

        public string GetValue(string key, string @default) => m_values.TryGetValue(key, out var v) ? v : @default;
        public bool GetValue(string key, bool @default) => m_values.TryGetValue(key, out var v) && bool.TryParse(v, out bool b) ? b : @default;
        public int GetValue(string key, int @default) => m_values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : @default;
        public double GetValue(string key, double @default) => m_values.TryGetValue(key, out var v) && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : @default;

        public void SetValue(string key, string value) { m_values[key] = value; WriteSettings(); }
        public void SetValue(string key, bool value) => SetValue(key, value ? "True" : "False");
        public void SetValue(string key, int value) => SetValue(key, value.ToString(CultureInfo.InvariantCulture));
        public void SetValue(string key, double value) => SetValue(key, value.ToString("R", CultureInfo.InvariantCulture));
        public void DeleteValue(string key) { if (m_values.Remove(key)) WriteSettings(); }

        public void WriteSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            new XElement("settings", m_values.Select(kv => new XElement("entry", new XAttribute("key", kv.Key), kv.Value))).Save(FilePath);
        }
    }
}

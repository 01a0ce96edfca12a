// The start program's definition files: plain text, one line per component, value or wire (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;

namespace GrasshopperHost
{
    public class Definition
    {
        readonly string[] m_lines;
        readonly Dictionary<string, IGH_DocumentObject> m_objects = new Dictionary<string, IGH_DocumentObject>();
        int m_lineNumber;

        public Definition(string text) { m_lines = text.Replace("\r", "").Split('\n'); }
        public static Definition FromFile(string path) => new Definition(File.ReadAllText(path));

        public GH_Document Document { get; private set; }
        public TextWriter Writer { get; set; } = Console.Out;
        public IGH_DocumentObject this[string id] => m_objects[id];
        public T Get<T>(string id) where T : class => m_objects[id] as T;

        /// <summary>Creates the objects in the document, sets values, wires, then solves and prints; returns the document.</summary>
        public GH_Document Run(GH_Document document = null)
        {
            Document = document ?? new GH_Document();
            foreach (string raw in m_lines)
            {
                m_lineNumber++;
                string line = StripComment(raw).Trim();
                if (line.Length == 0) continue;
                try { Execute(line); }
                catch (Exception e) when (!(e is DefinitionException))
                {
                    throw new DefinitionException($"line {m_lineNumber}: {line}: {e.Message}", e);
                }
            }
            Document.NewSolution(false);
            GH_PreviewArgs.RedrawViewports(Document);
            Print();
            return Document;
        }

        static string StripComment(string line)
        {
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"') quoted = !quoted;
                else if (line[i] == '#' && !quoted) return line.Substring(0, i);
            }
            return line;
        }

        void Execute(string line)
        {
            Match m;
            if (line == "solve") { Document.NewSolution(false); return; }
            if (line == "print") { Print(); return; }
            if ((m = Regex.Match(line, @"^menu\s+(\w+)\s+(.+)$")).Success) { ClickMenu(Find(m.Groups[1].Value), Unquote(m.Groups[2].Value.Trim())); return; }
            if ((m = Regex.Match(line, @"^(\w+)\.state\s+(\w+)\s*=\s*(.+)$")).Success) { SetState(Find(m.Groups[1].Value), m.Groups[2].Value, Literals.Parse(m.Groups[3].Value).Single()); return; }
            if ((m = Regex.Match(line, @"^(\w+)\.([^\s=<]+)\s*<-\s*(\w+)(?:\.(\S+))?$")).Success) { Wire(m); return; }
            if ((m = Regex.Match(line, @"^(\w+)\.([^\s=<]+)\s*=\s*(.+)$")).Success) { SetValue(Find(m.Groups[1].Value), m.Groups[2].Value, Literals.Parse(m.Groups[3].Value)); return; }
            if ((m = Regex.Match(line, @"^(\w+)\s*=\s*toggle\s+(true|false)$")).Success) { Toggle(m.Groups[1].Value, m.Groups[2].Value == "true"); return; }
            if ((m = Regex.Match(line, @"^(\w+)\s*=\s*(.+)$")).Success) { Create(m.Groups[1].Value, Unquote(m.Groups[2].Value.Trim())); return; }
            throw new DefinitionException($"line {m_lineNumber}: cannot read '{line}'");
        }

        static string Unquote(string s) => s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        IGH_DocumentObject Find(string id) =>
            m_objects.TryGetValue(id, out var o) ? o : throw new DefinitionException($"line {m_lineNumber}: no object '{id}'");

        void Add(string id, IGH_DocumentObject obj)
        {
            if (m_objects.ContainsKey(id)) throw new DefinitionException($"line {m_lineNumber}: '{id}' is already defined");
            obj.Attributes.Pivot = new System.Drawing.PointF(40 + 200 * (m_objects.Count % 5), 40 + 120 * (m_objects.Count / 5));
            m_objects[id] = obj;
            Document.AddObject(obj, false);
        }

        void Create(string id, string name)
        {
            var proxy = Instances.ComponentServer.FindObjectByName(name, true, true)
                ?? throw new DefinitionException($"line {m_lineNumber}: no component named '{name}'");
            Add(id, proxy.CreateInstance());
        }

        void Toggle(string id, bool value)
        {
            if (m_objects.TryGetValue(id, out var existing))
            {
                ((GH_BooleanToggle)existing).Value = value;
                existing.ExpireSolution(false);
                return;
            }
            Add(id, new GH_BooleanToggle { Value = value });
        }

        static IGH_Param FindParam(List<IGH_Param> list, string key) =>
            list.FirstOrDefault(p => p.NickName == key) ?? list.FirstOrDefault(p => p.Name == key)
            ?? (int.TryParse(key, out int i) && i >= 0 && i < list.Count ? list[i] : null);

        IGH_Param Input(IGH_DocumentObject obj, string key) =>
            (obj is IGH_Component c ? FindParam(c.Params.Input, key) : obj as IGH_Param)
            ?? throw new DefinitionException($"line {m_lineNumber}: {obj.NickName} has no input '{key}'");

        IGH_Param Output(IGH_DocumentObject obj, string key) =>
            (obj is IGH_Component c ? (key == null ? c.Params.Output.FirstOrDefault() : FindParam(c.Params.Output, key)) : obj as IGH_Param)
            ?? throw new DefinitionException($"line {m_lineNumber}: {obj.NickName} has no output '{key}'");

        void Wire(Match m)
        {
            var target = Input(Find(m.Groups[1].Value), m.Groups[2].Value);
            var source = Output(Find(m.Groups[3].Value), m.Groups[4].Success ? m.Groups[4].Value : null);
            target.AddSource(source);
            target.ExpireSolution(false);
        }

        void SetValue(IGH_DocumentObject obj, string key, List<object> values)
        {
            var p = Input(obj, key);
            p.GetType().GetMethod("SetPersistentData").Invoke(p, new object[] { values.ToArray() });
            p.ExpireSolution(false);
        }

        /// <summary>Writes the object's state into a chunk, changes one item and reads the chunk back, as a file round trip does.</summary>
        void SetState(IGH_DocumentObject obj, string key, object value)
        {
            var chunk = new GH_LooseChunk("Object");
            var o = (GH_DocumentObject)obj;
            o.Write(chunk);
            switch (value)
            {
                case bool b: chunk.SetBoolean(key, b); break;
                case int i: chunk.SetInt32(key, i); break;
                case double d: chunk.SetDouble(key, d); break;
                default: chunk.SetString(key, value?.ToString()); break;
            }
            o.Read(chunk);
            obj.ExpireSolution(false);
        }

        /// <summary>Builds the object's context menu and clicks the item with this text.</summary>
        void ClickMenu(IGH_DocumentObject obj, string text)
        {
            using (var menu = new ContextMenuStrip())
            {
                ((GH_DocumentObject)obj).AppendMenuItems(menu);
                // "Heading > Item" takes the first item of that text after the heading, for menus that repeat a text under several headings.
                int split = text.IndexOf(" > ");
                var item = All(menu.Items).SkipWhile(i => split >= 0 && i.Text?.Trim() != text.Substring(0, split)).FirstOrDefault(i => i.Text?.Trim() == (split >= 0 ? text.Substring(split + 3) : text))
                    ?? throw new DefinitionException($"line {m_lineNumber}: {obj.NickName} has no menu item '{text}' (has: {string.Join(", ", All(menu.Items).Select(i => i.Text))})");
                item.PerformClick();
            }
        }

        static IEnumerable<ToolStripMenuItem> All(ToolStripItemCollection items)
        {
            foreach (var i in items.OfType<ToolStripMenuItem>())
            {
                yield return i;
                foreach (var sub in All(i.DropDownItems)) yield return sub;
            }
        }

        /// <summary>Prints every output of every object, with the messages of each.</summary>
        public void Print()
        {
            foreach (var kv in m_objects)
            {
                var obj = kv.Value;
                var sb = new StringBuilder();
                sb.Append($"== {kv.Key}: {obj.Name.Trim()}");
                if (obj is IGH_Component comp && !string.IsNullOrEmpty(comp.Message)) sb.Append($"  [{comp.Message.Replace(Environment.NewLine, " | ")}]");
                Writer.WriteLine(sb.ToString());
                if (obj is GH_ActiveObject active)
                    foreach (var msg in active.AllRuntimeMessages) Writer.WriteLine($"   {msg.Type}: {msg.Message}");
                var outputs = obj is IGH_Component c ? c.Params.Output : new List<IGH_Param> { (IGH_Param)obj };
                foreach (var p in outputs)
                    Writer.WriteLine($"   {p.NickName} ({p.VolatileDataCount}) = {p.VolatileData}");
            }
            Writer.Flush();
        }
    }

    public class DefinitionException : Exception
    {
        public DefinitionException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>The literals of definition files.</summary>
    public static class Literals
    {
        static readonly Regex Token = new Regex(@"""[^""]*""|[A-Za-z]+\([^)]*\)|\S+");

        public static List<object> Parse(string text) => Token.Matches(text).Cast<Match>().Select(m => ParseOne(m.Value)).ToList();

        static double[] Numbers(string args) =>
            args.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();

        static List<Point3d> Points(double[] v, int need = 0)
        {
            if (v.Length % 3 != 0 || v.Length < need * 3) throw new FormatException("points need x,y,z triples");
            return Enumerable.Range(0, v.Length / 3).Select(i => new Point3d(v[3 * i], v[3 * i + 1], v[3 * i + 2])).ToList();
        }

        public static object ParseOne(string token)
        {
            if (token.StartsWith("\"")) return token.Trim('"');
            if (token == "true" || token == "false") return token == "true";
            if (token == "null") return null;
            if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
            var m = Regex.Match(token, @"^([A-Za-z]+)\((.*)\)$");
            if (!m.Success) return token;
            double[] v = Numbers(m.Groups[2].Value);
            switch (m.Groups[1].Value)
            {
                case "pt": return Points(v, 1)[0];
                case "vec": return new Vector3d(v[0], v[1], v[2]);
                case "iv": return new Interval(v[0], v[1]);
                case "line": var ends = Points(v, 2); return new LineCurve(ends[0], ends[1]);
                case "polyline": return new PolylineCurve(Points(v, 2));
                case "rect":
                    return new PolylineCurve(new[] { new Point3d(v[0], v[1], 0), new Point3d(v[2], v[1], 0), new Point3d(v[2], v[3], 0), new Point3d(v[0], v[3], 0), new Point3d(v[0], v[1], 0) });
                case "box": return BoxMesh(new Point3d(v[0], v[1], v[2]), new Point3d(v[3], v[4], v[5]));
                case "quad": var quad = new Mesh(); Points(v, 4).ForEach(p => quad.Vertices.Add(p)); quad.Faces.AddFace(0, 1, 2, 3); return quad;
                default: throw new FormatException($"unknown literal '{token}'");
            }
        }

        /// <summary>A closed box mesh: 8 corners, 6 quads facing outwards.</summary>
        public static Mesh BoxMesh(Point3d a, Point3d b)
        {
            var mesh = new Mesh();
            for (int k = 0; k < 8; k++)
                mesh.Vertices.Add((k & 1) == 0 ? a.X : b.X, (k & 2) == 0 ? a.Y : b.Y, (k & 4) == 0 ? a.Z : b.Z);
            mesh.Faces.AddFace(0, 2, 3, 1); mesh.Faces.AddFace(4, 5, 7, 6);
            mesh.Faces.AddFace(0, 1, 5, 4); mesh.Faces.AddFace(2, 6, 7, 3);
            mesh.Faces.AddFace(0, 4, 6, 2); mesh.Faces.AddFace(1, 3, 7, 5);
            return mesh;
        }
    }
}

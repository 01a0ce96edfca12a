/*
 * A Grasshopper toolbar button that toggles a canvas overlay of cluster instances and, on
 * right-click, splits the selected cluster instances away from other instances of their
 * definition. The constructor binds to the active canvas first (Load) and then restores the saved
 * on/off state (Initialize, then RunCommand), which attaches or detaches the pre-paint handler
 * that draws the overlay. Right-click reads and rewrites each selected cluster's private
 * internal-document id through reflection. This gives the selection one fresh shared id and a
 * tinted icon. The overlay groups clusters by document id and colours each group with a hue hashed
 * from its key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using dorraVan;
using dorraVan.Rules;
using Rhino.Display;

namespace prisaTor.ZalveTor
{
    public class DisentangleClusters : ToolStripButton
    {
        /// <summary>
        /// Canvas the overlay painter subscribes to; it is set by Load through the Canvas property
        /// and must be non-null before AttachPaintHandler does anything.
        /// </summary>
        private GH_Canvas canvas;

        public DisentangleClusters()
        {
            // Load must run before Initialize, because Initialize may call RunCommand(true), whose
            // AttachPaintHandler does nothing while the canvas field is still null.
            this.Load();
            this.Initialize();
            this.MouseDown += new MouseEventHandler(this.OnMouseDown);
        }

        private void Initialize()
        {
            this.Name = @"Disentangle Clusters";
            this.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            this.Image = prisaTor_Res.prisaTor_DisentangleClusters;
            this.ToolTipText = @"Activates the edit mode for Cluster: De-grouping object from it's cluster";
            this.Margin = new Padding(1, 1, 1, 1);
            // The setting holds "Disentangle Clusters" when on and "prisaTor_DisentangleClusters"
            // when off; the second string is also the default, so a missing setting starts the
            // button off.
            bool enabled = Instances.Settings.GetValue(typeof(prisaTor_Res).Name, @"prisaTor_DisentangleClusters") == @"Disentangle Clusters";
            this.RunCommand(enabled);
        }

        private void Load()
        {
            // Removing before adding keeps exactly one subscription even when Load runs again from
            // OnDocumentChanged.
            Instances.ActiveCanvas.DocumentChanged -= new GH_Canvas.DocumentChangedEventHandler(this.OnDocumentChanged);
            Instances.ActiveCanvas.DocumentChanged += new GH_Canvas.DocumentChangedEventHandler(this.OnDocumentChanged);
            this.Canvas = Instances.ActiveCanvas;
        }

        private void OnDocumentChanged(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e)
        {
            // Re-reads the active canvas after a document switch; the paint handler is not
            // re-attached here.
            this.Load();
        }

        /// <summary>
        /// Swaps image and tooltip, persists the state string that Initialize reads back, and
        /// attaches or detaches the overlay painter.
        /// </summary>
        public void RunCommand(bool _bool)
        {
            if (_bool)
            {
                this.Image = prisaTor_Res.prisaTor_DisentangleClustersOn;
                this.ToolTipText = @"Activates the edit mode for Cluster: Adding object to it's cluster";
                this.Checked = true;
                Instances.Settings.SetValue(typeof(prisaTor_Res).Name, @"Disentangle Clusters");
                this.AttachPaintHandler();
            }
            else
            {
                this.Image = prisaTor_Res.prisaTor_DisentangleClusters;
                this.ToolTipText = @"Activates the edit mode for Cluster: De-grouping object from it's cluster";
                this.Checked = false;
                Instances.Settings.SetValue(typeof(prisaTor_Res).Name, @"prisaTor_DisentangleClusters");
                this.DetachPaintHandler();
            }
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Left click only toggles the overlay; the right-button check below stops it from
                // reaching the disentangle logic.
                this.Checked = !this.Checked;
                this.RunCommand(this.Checked);
            }
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            if (Instances.ActiveCanvas.Document == null)
            {
                return;
            }
            if (Instances.ActiveCanvas.Document.ObjectCount <= 0)
            {
                return;
            }
            List<IGH_DocumentObject> selectedObjects = Instances.ActiveCanvas.Document.SelectedObjects();
            // Guid.Empty means no definition id seen yet; the first selected cluster with an id
            // fixes the id every later one must match.
            Guid clusterDocID = Guid.Empty;
            List<GH_Cluster> list = new List<GH_Cluster>();
            if (selectedObjects != null && selectedObjects.Count != 0)
            {
                foreach (IGH_DocumentObject current in Instances.ActiveCanvas.Document.SelectedObjects())
                {
                    if (!(current is GH_Cluster))
                    {
                        continue;
                    }
                    GH_Cluster cluster = (GH_Cluster)current;
                    Guid id = this.GetClusterDocID(cluster);
                    // A cluster whose id is Guid.Empty leaves clusterDocID unset, so the next
                    // cluster's id becomes the reference instead.
                    if (clusterDocID == Guid.Empty)
                    {
                        clusterDocID = id;
                        list.Add(cluster);
                    }
                    else if (clusterDocID != id)
                    {
                        // Mixed definitions abort the whole operation before any id is changed.
                        MessageBox.Show(@"The selected clusters do not share the same definition.", @"Disentangle Clusters", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    else
                    {
                        list.Add(cluster);
                    }
                }
                if (list.Count != 0)
                {
                    // A lone selection needs at least one other linked instance; with two or more
                    // matching selections the split goes ahead without this check.
                    if (list.Count == 1 && this.CountLinkedClusters(list[0]) <= 0)
                    {
                        MessageBox.Show(@"The selected cluster has no other instances to disentangle from.", @"Disentangle Clusters", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // One new id and one colour for the whole selection, so the selected instances
                    // stay linked to each other but not to unselected instances of the old
                    // definition.
                    Guid newId = Guid.NewGuid();
                    Color color = ClusterColours.RandomColour();
                    foreach (GH_Cluster cluster in list)
                    {
                        if (cluster != null)
                        {
                            // Writes newId into the private DocumentIdField of the cluster's
                            // internal document, the same field GetClusterDocID reads.
                            this.SetPrivateFieldValue(cluster, newId);
                            Bitmap icon = cluster.Icon_24x24;
                            // The tint marks every newly split instance with the shared random
                            // colour.
                            Bitmap bitmap = ClusterColours.Tint(icon, color);
                            cluster.SetIconOverride(bitmap);
                        }
                    }
                }
            }
            Instances.ActiveCanvas.Refresh();
        }

        private int CountLinkedClusters(GH_Cluster cluster)
        {
            // Subtracts one entry from the linked list, so OnMouseDown reads zero or less as
            // having no other instances.
            return this.GetLinkedClusters(cluster).Count() - 1;
        }

        private IEnumerable<GH_Cluster> GetLinkedClusters(GH_Cluster cluster)
        {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            Type type = cluster.GetType();
            // LinkedClusters is a non-public instance method reached only through reflection; if
            // it is not found, GetMethod returns null and the Invoke below throws.
            MethodInfo method = type.GetMethod(@"LinkedClusters", bindingFlags);
            IEnumerable<GH_Cluster> clusters = (IEnumerable<GH_Cluster>)method.Invoke(cluster, null);
            return clusters;
        }

        public GH_Document AllClusterInCurrentDoc()
        {
            // Gives every selected cluster the same fresh id and returns the internal document of
            // the first cluster that has one, or null when none does; later calls pass that
            // document, so their null result is ignored.
            Guid id = Guid.NewGuid();
            GH_Document document = null;
            foreach (IGH_DocumentObject current in Instances.ActiveCanvas.Document.SelectedObjects())
            {
                if (current is GH_Cluster)
                {
                    GH_Cluster cluster = (GH_Cluster)current;
                    if (document == null)
                    {
                        document = this.SetPrivateFieldValue(cluster, id, null);
                    }
                    else
                    {
                        this.SetPrivateFieldValue(cluster, id, document);
                    }
                }
            }
            return document;
        }

        public Guid GetClusterDocID(object obj)
        {
            // Reads the private InternalDocument field and then its DocumentIdField; a cluster
            // with no internal document yields Guid.Empty.
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            Type type = obj.GetType();
            FieldInfo field = type.GetField(@"InternalDocument", bindingFlags);
            object value = field.GetValue(obj);
            Guid result = Guid.Empty;
            if (value == null)
            {
                return result;
            }
            Type type2 = value.GetType();
            FieldInfo field2 = type2.GetField(@"DocumentIdField", bindingFlags);
            object value2 = field2.GetValue(value);
            if (value2 != null)
            {
                result = (Guid)value2;
            }
            return result;
        }

        /// <summary>
        /// The return value is the internal document only when document is null and an internal
        /// document exists; otherwise it is null, which lets AllClusterInCurrentDoc capture the
        /// document once.
        /// </summary>
        public GH_Document SetPrivateFieldValue(object obj, Guid id, GH_Document document)
        {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo field = obj.GetType().GetField(@"InternalDocument", bindingFlags);
            object obj2 = field.GetValue(obj);
            GH_Document result;
            if (obj2 == null)
            {
                result = null;
            }
            else
            {
                FieldInfo field2 = obj2.GetType().GetField(@"DocumentIdField", bindingFlags);
                field2.SetValue(obj2, id);
                if (document != null)
                {
                    result = null;
                }
                else
                {
                    result = (GH_Document)obj2;
                }
            }
            return result;
        }

        /// <summary>
        /// Same write as the three-argument overload but with no return value; a cluster with no
        /// internal document is left unchanged.
        /// </summary>
        public void SetPrivateFieldValue(object obj, Guid id)
        {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo field = obj.GetType().GetField(@"InternalDocument", bindingFlags);
            object value = field.GetValue(obj);
            if (value != null)
            {
                FieldInfo field2 = value.GetType().GetField(@"DocumentIdField", bindingFlags);
                field2.SetValue(value, id);
            }
        }

        private void AttachPaintHandler()
        {
            if (this.canvas != null)
            {
                // Unsubscribing first means repeated toggling never paints the overlay twice;
                // Refresh repaints at once.
                this.canvas.CanvasPrePaintGroups -= this.OnCanvasPrePaintGroups;
                this.canvas.CanvasPrePaintGroups += this.OnCanvasPrePaintGroups;
                this.canvas.Refresh();
            }
        }

        private void DetachPaintHandler()
        {
            if (this.canvas != null)
            {
                this.canvas.CanvasPrePaintGroups -= this.OnCanvasPrePaintGroups;
                this.canvas.Refresh();
            }
        }

        /// <summary>
        /// Builds a closed path that starts and ends at the top edge's midpoint and runs clockwise.
        /// radius is the side of each corner arc's bounding square, so the visible corner radius is
        /// radius/2. For a 100×50 rectangle at the origin and radius 20, the top line runs from
        /// (50,0) to (90,0), where the top-right arc (box 80,0,20,20, centre (90,10)) begins.
        /// </summary>
        private GraphicsPath CreateRoundedRectangle(RectangleF rectangle, float radius)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            float x = rectangle.X;
            float y = rectangle.Y;
            float width = rectangle.Width;
            float height = rectangle.Height;
            graphicsPath.StartFigure();
            graphicsPath.AddLine(new PointF(x + width / 2f, y), new PointF(x + width - radius / 2f, y));
            graphicsPath.AddArc(new RectangleF(x + width - radius, y, radius, radius), 270f, 90f);
            graphicsPath.AddArc(new RectangleF(x + width - radius, y + height - radius, radius, radius), 0f, 90f);
            graphicsPath.AddArc(new RectangleF(x, y + height - radius, radius, radius), 90f, 90f);
            graphicsPath.AddArc(new RectangleF(x, y, radius, radius), 180f, 90f);
            graphicsPath.AddLine(new PointF(x + radius / 2f, y), new PointF(x + width / 2f, y));
            graphicsPath.CloseFigure();
            return graphicsPath;
        }

        /// <summary>
        /// Runs in the pre-paint-groups stage, so the halos are drawn before groups and objects.
        /// </summary>
        private void OnCanvasPrePaintGroups(GH_Canvas sender)
        {
            GraphicsPath graphicsPath = null;
            RectangleF rectangleF = RectangleF.Empty;
            float radius = 20f;
            float offset = 20f;
            GH_Document document = this.canvas.Document;
            List<GH_Cluster> list = (document == null) ? null : document.Objects
                .Where(obj => obj is GH_Cluster)
                .Select(obj => obj as GH_Cluster)
                .ToList();
            // With no document, list is null and this test is false; the loop bound below also
            // compares against null and is false, so nothing is drawn.
            if (list?.Count == 0)
            {
                return;
            }
            Dictionary<Guid, List<GH_Cluster>> dictionary = new Dictionary<Guid, List<GH_Cluster>>();
            for (int i = 0; i < list?.Count; i++)
            {
                GH_Cluster cluster = list[i];
                List<GH_Cluster> clusters = new List<GH_Cluster>();
                GH_Document owner = cluster.OnPingDocument();
                // Clusters without an owner document or with an empty DocumentId get a group of
                // their own, keyed by InstanceGuid.
                if (owner == null || cluster.DocumentId == Guid.Empty)
                {
                    clusters.Add(cluster);
                    dictionary.Add(cluster.InstanceGuid, clusters);
                }
                else
                {
                    Guid clusterDocID = cluster.DocumentId;
                    // Only the first cluster of each definition queries FindClusters, and later
                    // ones find the key already present; an empty result is replaced by the
                    // cluster alone.
                    if (!dictionary.ContainsKey(clusterDocID))
                    {
                        clusters = owner.FindClusters(clusterDocID);
                        if (clusters.Count == 0)
                        {
                            clusters.Add(cluster);
                        }
                        dictionary.Add(clusterDocID, clusters);
                    }
                }
            }
            for (int j = 0; j < dictionary.Count; j++)
            {
                // Alpha 0.3 makes the fill translucent, and the hue comes from hashing the group
                // key, so a group keeps the same colour on every repaint.
                Color color = new ColorHSV(0.3, this.RandomFromStrSeed(dictionary.Keys.ElementAt(j).ToString(), @"Cluster"), 1.0, 1.0).ToArgbColor();
                SolidBrush brush = new SolidBrush(color);
                // Keys and Values enumerate in matching order, so index j pairs each key with its
                // own list.
                List<GH_Cluster> group = dictionary.Values.ElementAt(j);
                for (int k = 0; k < group.Count; k++)
                {
                    GH_Cluster cluster = group[k];
                    rectangleF = cluster.Attributes.Bounds;
                    // Grows the bounds by 20 on every side, so a 100×40 component gets a 140×80
                    // halo.
                    rectangleF.Inflate(offset, offset);
                    graphicsPath = this.CreateRoundedRectangle(rectangleF, radius);
                    sender.Graphics.FillPath(brush, graphicsPath);
                    using (Pen pen = new Pen(Color.FromArgb(200, 0, 0, 0), 3f)) sender.Graphics.DrawPath(pen, graphicsPath);
                    graphicsPath.Dispose();
                    // Every member of a group shows the same number, the size of its group.
                    int count = group.Count;
                    using (Font font = new Font(@"Arial", 12f))
                    using (SolidBrush textBrush = new SolidBrush(Color.Black))
                        sender.Graphics.DrawString(@"Instances: " + count.ToString(), font, textBrush, rectangleF.X, rectangleF.Top - 17f);
                }
                brush.Dispose();
            }
        }

        /// <summary>
        /// Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters.
        /// </summary>
        public string UserMd5(string str)
        {
            string text = str;
            string result = "";
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            for (int i = 0; i < hash.Length; i++)
            {
                result = result + hash[i].ToString("x2");
            }
            return result;
        }

        /// <summary>
        /// Polynomial string hash with multiplier 1313131; int overflow wraps in the default
        /// unchecked context, and the final mask clears the sign bit so the result is never
        /// negative. For "ab" the hash is 97, then 97×1313131+98 = 127373805. An empty string
        /// yields 0.
        /// </summary>
        public int Hash1(string str)
        {
            int seed = 1313131;
            int hash = 0;
            char[] chars = str.ToCharArray();
            int length = chars.Length;
            while (length > 0)
            {
                hash = hash * seed + chars[chars.Length - length];
                length--;
            }
            return hash & int.MaxValue;
        }

        /// <summary>
        /// Scales 0–1 channels to 0–255 and clamps out-of-range input. Convert.ToInt32 rounds half
        /// to even, so 0.5 becomes 127.5 and then 128, while 1.2 clamps to 255.
        /// </summary>
        public Color ColorFromARGB(double A, double R, double G, double B)
        {
            int alpha = Convert.ToInt32(A * 255.0);
            int red = Convert.ToInt32(R * 255.0);
            int green = Convert.ToInt32(G * 255.0);
            int blue = Convert.ToInt32(B * 255.0);
            alpha = Math.Min(alpha, 255);
            alpha = Math.Max(alpha, 0);
            red = Math.Min(red, 255);
            red = Math.Max(red, 0);
            green = Math.Min(green, 255);
            green = Math.Max(green, 0);
            blue = Math.Min(blue, 255);
            blue = Math.Max(blue, 0);
            return Color.FromArgb(alpha, red, green, blue);
        }

        /// <summary>
        /// Gives a repeatable value in [0,1): the same seed and str always give the same number,
        /// via MD5 hex, then Hash1, then a seeded Random.
        /// </summary>
        public double RandomFromStrSeed(string seed, string str)
        {
            string text = str + seed;
            int seed2 = Hash1(UserMd5(text));
            Random random = new Random(seed2);
            return random.NextDouble();
        }

        public GH_Canvas Canvas
        {
            get
            {
                return this.canvas;
            }
            // Assigning only swaps the reference; a paint handler attached earlier stays
            // subscribed to the previous canvas.
            set
            {
                if (this.canvas != null)
                {
                    this.canvas = null;
                }
                this.canvas = value;
            }
        }
    }
}

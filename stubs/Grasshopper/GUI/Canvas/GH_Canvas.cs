// Stand-in for the Grasshopper host: the canvas that shows a document, with its viewport (pan and zoom).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas
{
    /// <summary>Maps canvas coordinates to control pixels: a pan offset and a zoom factor.</summary>
    public partial class GH_Viewport
    {
        public PointF Tx { get; set; }
        public float Zoom { get; set; } = 1f;
        public Size Size { get; set; }
        public PointF ProjectPoint(PointF canvasPoint) => new PointF(canvasPoint.X * Zoom + Tx.X, canvasPoint.Y * Zoom + Tx.Y);
        public PointF UnprojectPoint(PointF controlPoint) => new PointF((controlPoint.X - Tx.X) / Zoom, (controlPoint.Y - Tx.Y) / Zoom);
        public RectangleF ProjectRectangle(RectangleF canvasRect)
        {
            PointF a = ProjectPoint(canvasRect.Location);
            return new RectangleF(a.X, a.Y, canvasRect.Width * Zoom, canvasRect.Height * Zoom);
        }
        public void ApplyTransformation(Graphics g)
        {
            g.ResetTransform();
            g.TranslateTransform(Tx.X, Tx.Y);
            g.ScaleTransform(Zoom, Zoom);
        }
    }

    public partial class GH_Canvas : Control
    {
        GH_Document m_document;

        public GH_Canvas()
        {
            DoubleBuffered = true;
            BackColor = Color.FromArgb(212, 208, 200);
            Viewport = new GH_Viewport();
        }

        public GH_Viewport Viewport { get; }
        public bool IsDocument => m_document != null;
        public GH_Document Document
        {
            get => m_document;
            set { m_document = value; if (value != null) Instances.DocumentServer.AddDocument(value); Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Viewport.Size = Size;
            if (m_document == null) return;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Viewport.ApplyTransformation(g);
            foreach (var obj in m_document.Objects) PaintWires(g, obj);
            foreach (var obj in m_document.Objects) PaintObject(g, obj);
            g.ResetTransform();
        }

        static void PaintWires(Graphics g, IGH_DocumentObject obj)
        {
            var inputs = obj is IGH_Component c ? c.Params.Input : obj is IGH_Param p ? new System.Collections.Generic.List<IGH_Param> { p } : null;
            if (inputs == null) return;
            foreach (var input in inputs)
            {
                if (input.WireDisplay == GH_ParamWireDisplay.hidden) continue;
                using (var pen = new Pen(input.WireDisplay == GH_ParamWireDisplay.faint ? Color.FromArgb(60, Color.Black) : Color.Black, 2f))
                    foreach (var s in input.Sources)
                    {
                        PointF a = s.Attributes.OutputGrip, b = input.Attributes.InputGrip;
                        float dx = Math.Max(20f, (b.X - a.X) / 2);
                        g.DrawBezier(pen, a, new PointF(a.X + dx, a.Y), new PointF(b.X - dx, b.Y), b);
                    }
            }
        }

        /// <summary>
        /// Draws every object as a plain box with its label and grips. In Grasshopper each object's
        /// attributes render it, so custom attribute drawing never shows on this canvas.
        /// </summary>
        void PaintObject(Graphics g, IGH_DocumentObject obj)
        {
            RectangleF box = obj.Attributes.Bounds;
            using (var fill = new SolidBrush(obj.Attributes.Selected ? Color.FromArgb(160, 200, 160) : Color.FromArgb(200, 200, 200)))
                g.FillRectangle(fill, box);
            g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
            string label = obj.NickName;
            if (obj is Kernel.Special.GH_BooleanToggle t) label += ": " + t.Value;
            if (obj is IGH_Component comp)
            {
                foreach (var p in comp.Params.Input.Concat(comp.Params.Output))
                {
                    RectangleF r = p.Attributes.Bounds;
                    g.DrawString(p.NickName, Font, Brushes.Black, r.X + 2, r.Y + 3);
                    PointF grip = comp.Params.Input.Contains(p) ? p.Attributes.InputGrip : p.Attributes.OutputGrip;
                    g.FillEllipse(Brushes.White, grip.X - 4, grip.Y - 4, 8, 8);
                    g.DrawEllipse(Pens.Black, grip.X - 4, grip.Y - 4, 8, 8);
                }
                using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    g.DrawString(label, Font, Brushes.Black, box, sf);
            }
            else
            {
                g.DrawString(label, Font, Brushes.Black, box.X + 4, box.Y + 3);
                foreach (var grip in new[] { obj.Attributes.InputGrip, obj.Attributes.OutputGrip })
                    g.FillEllipse(Brushes.White, grip.X - 4, grip.Y - 4, 8, 8);
            }
        }
    }
}

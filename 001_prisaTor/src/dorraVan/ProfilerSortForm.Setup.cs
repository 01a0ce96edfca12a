using System.Collections.Generic;
using System.Drawing;
using Grasshopper;

namespace dorraVan
{
    public partial class ProfilerSortForm
    {
        /// <summary>
        /// Builds the controls, wires the form's own events and attaches it to the active canvas, so
        /// Canvas is set as soon as the form exists.
        /// </summary>
        public ProfilerSortForm()
        {
            items = new List<Profiler_Item>();
            InitializeComponent();
            FormClosed += ProfilerSortForm_FormClosed;
            Shown += FixTextRendering;
            Resize += RefreshList;
            Canvas = Instances.ActiveCanvas;
        }

        private partial class Profiler_Item
        {
            /// <summary>
            /// A row is an icon square at the left, the time in the right third and the name between
            /// them.
            /// </summary>
            public void SetBounds(Rectangle bounds)
            {
                Bounds = bounds;
                IconBounds = new Rectangle(bounds.X, bounds.Y, bounds.Height, bounds.Height);
                int timeWidth = bounds.Width / 3;
                TimeBounds = new Rectangle(bounds.Right - timeWidth, bounds.Y, timeWidth, bounds.Height);
                NameBounds = new Rectangle(IconBounds.Right, bounds.Y, TimeBounds.Left - IconBounds.Right, bounds.Height);
            }
        }
    }
}

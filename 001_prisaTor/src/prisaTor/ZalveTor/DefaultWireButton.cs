/*
 * A Grasshopper toolbar button that, on a left click, sets the wire display of the chosen
 * parameters back to the default style as one undoable step. The constructor sets the button's
 * text, tooltip and image and attaches the mouse handler. The handler gathers parameters from the
 * selection, records an undo record, changes the parameters, then redraws the canvas. Static
 * helpers pass calls on to the serialization and resource classes, and the static constructor runs
 * two of them once before any instance exists.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;
using prisaTor.Serialization;
// ReSharper disable ObjectCreationAsStatement

namespace prisaTor.ZalveTor
{
    public class DefaultWireButton : ToolStripButton
    {
        internal static DefaultWireButton IncludePrototype;

        public DefaultWireButton()
        {
            // Called first, before InitializeButton reads any text through ConcatPrototype.
            FlushPrototype();
            InitializeButton();
            Load();
            MouseDown += OnButtonMouseDown;
        }

        private void InitializeButton()
        {
            // Text and tooltip are fetched from ConcatPrototype by integer key; the cast to string
            // throws if the lookup returns another type.
            this.Text = (string)ConcatPrototype(798);
            this.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            Image = dorraVan.prisaTor_Res.prisaTor_DefaultWire;
            this.ToolTipText = (string)ConcatPrototype(4278);
            this.Margin = new Padding(1, 1, 1, 1);
        }

        private void Load()
        {
        }

        private void OnButtonMouseDown(object value, MouseEventArgs ivk)
        {
            // Right and middle clicks are ignored.
            if (ivk.Button != MouseButtons.Left)
                return;

            GH_Document document = Instances.ActiveCanvas.Document;
            if (document == null)
                return;
            // Nothing happens unless at least one object is selected.
            if (document.SelectedCount <= 0)
                return;

            List<IGH_ActiveObject> activeObjects = new List<IGH_ActiveObject>();
            List<IGH_DocumentObject> selectedObjects = document.SelectedObjects();
            // If the selection list is null or empty despite a positive count, every active object
            // in the document is used instead.
            if (selectedObjects == null || selectedObjects.Count == 0)
            {
                activeObjects = document.ActiveObjects();
            }
            else
            {
                activeObjects = selectedObjects.Where(obj => obj is IGH_ActiveObject).Cast<IGH_ActiveObject>().ToList();
            }

            GH_ParamWireDisplay wireDisplay = GH_ParamWireDisplay.@default;
            // Selected parameters are taken whatever their current wire display, while components
            // only contribute their input parameters below.
            List<IGH_Param> parameters = activeObjects.Where(obj => obj is IGH_Param).Cast<IGH_Param>().ToList();
            List<IGH_Component> components = activeObjects.Where(obj => obj is IGH_Component).Cast<IGH_Component>().ToList();

            components.ForEach(component =>
            {
                foreach (IGH_Param param in component.Params.Input)
                {
                    // Only inputs not already on the default display are added, so unchanged
                    // component inputs get no undo action.
                    if (param.WireDisplay != wireDisplay)
                        parameters.Add(param);
                }
            });

            // The undo record is built before the loop below changes any WireDisplay, so each
            // action is created while its parameter still has its old setting.
            document.UndoUtil.RecordEvent(CreateUndoRecord((string)ConcatPrototype(4446), parameters));

            parameters.ForEach(param =>
            {
                // Skips parameters already on default, such as a selected parameter that needed no
                // change.
                if (param.WireDisplay != wireDisplay)
                    param.WireDisplay = wireDisplay;
            });

            // Redraws so the new wire style shows at once.
            Instances.ActiveCanvas.Refresh();
        }

        /// <summary>
        /// Builds one GH_UndoRecord named by first, with one GH_WireDisplayAction per parameter; an
        /// empty sequence gives a record with no actions.
        /// </summary>
        private GH_UndoRecord CreateUndoRecord(string first, IEnumerable<IGH_Param> ivk)
        {
            GH_UndoRecord record = new GH_UndoRecord(first);
            foreach (IGH_Param param in ivk)
            {
                GH_WireDisplayAction action = new GH_WireDisplayAction(param);
                record.AddAction(action);
            }

            return record;
        }

        /// <summary>
        /// Runs once per type, before the first instance, and calls SetPrototype before
        /// PatchPrototype.
        /// </summary>
        static DefaultWireButton()
        {
            SetPrototype();
            PatchPrototype();
        }

        internal static void FlushPrototype()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
        }

        /// <summary>
        /// True while IncludePrototype is null; SearchPrototype returns that same field.
        /// </summary>
        internal static bool FillPrototype() => IncludePrototype == null;

        internal static DefaultWireButton SearchPrototype() => IncludePrototype;

        internal static object ConcatPrototype(int res_Ptr)
        {
            return WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }

        /// <summary>
        /// Takes a GH_Document passed as object and returns its UndoUtil; any other argument type
        /// makes the cast throw.
        /// </summary>
        internal static object ConnectPrototype(object b) => ((GH_Document)b).UndoUtil;

        internal static void SetPrototype()
        {
            WrapperAdapterDeSerializer.PopAuthentication();
        }

        internal static void PatchPrototype()
        {
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}

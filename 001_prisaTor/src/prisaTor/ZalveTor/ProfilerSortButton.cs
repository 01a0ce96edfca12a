/*
 * A toolbar button that opens a search form on a left click and a profiler form on a right click.
 * Each form lives in a field and is rebuilt when that field is null or a check on it returns true.
 * It is then passed, with a window found by a lookup, to follow-up calls, with an extra step when
 * that window is a GH_DocumentEditor. The static constructor runs two setup calls once, and each
 * instance constructor configures the button before wiring its mouse-down handler.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Widgets;
using prisaTor.Serialization;
using dorraVan;
using dorraVan.Containers;
using dorraVan.Items;

namespace prisaTor.ZalveTor
{
	public class ProfilerSortButton : ToolStripButton
	{
		/// <summary>
		/// Reused across right-clicks and replaced only when null or when the check in
		/// ShowProfilerForm returns true.
		/// </summary>
		public ProfilerSortForm profilerForm;

		public SearchContentForm searchForm;

		/// <summary>
		/// The mouse-down handler is registered last, after CalcDecorator, InitializeButton and the
		/// empty Load have run.
		/// </summary>
		public ProfilerSortButton()
		{
			CalcDecorator();
			InitializeButton();
			Load();
			StructDatabase.ResolveDatabase(this, new MouseEventHandler(OnButtonMouseDown), StructDatabase.CheckSetter);
		}

		/// <summary>
		/// Applies five settings, each given to a helper with this button and a selector: a text
		/// looked up by number, SizeToFit image scaling, the search-content image, a second
		/// looked-up value and one-pixel padding on every side.
		/// </summary>
		private void InitializeButton()
		{
			DecoratorDatabase.ResolveDatabase(this, (string)TestDecorator(712), DecoratorDatabase.DeleteSetter);
			ObjectDatabase.ResolveDatabase(this, ToolStripItemImageScaling.SizeToFit, ObjectDatabase.ViewSetter);
			ReaderDatabase.ResolveDatabase(this, (Image)StartDecorator(), ReaderDatabase.InitSetter);
			DecoratorDatabase.ResolveDatabase(this, WrapperAdapterDeSerializer.VisitAuthentication(11598), DecoratorDatabase.OrderSetter);
			ReponseDatabase.ResolveDatabase(this, new Padding(1, 1, 1, 1), ReponseDatabase.InvokeSetter);
		}

		private void Load()
		{
		}

		/// <summary>
		/// The two tests are independent, so a left click opens only the search form, a right click
		/// only the profiler form, and any other button does nothing.
		/// </summary>
		private void OnButtonMouseDown(object sender, MouseEventArgs e)
		{
			if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Left)
			{
				ShowSearchForm();
			}
			if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Right)
			{
				ShowProfilerForm();
			}
		}

		internal void ShowSearchForm()
		{
			if (searchForm == null || ManagerDatabase.ResolveDatabase(searchForm, ManagerDatabase.CustomizeDatabase))
			{
				searchForm = new SearchContentForm();
				// The new form is passed along with a value built from its Canvas and the point
				// (0, 10).
				AttrDatabase.ResolveDatabase(searchForm, ClassSetter.ResolveDatabase(searchForm.Canvas, new Point(0, 10), ClassSetter.FillProcess), AttrDatabase.FlushDatabase);
			}
			// Any exception from the window lookup or the hand-off is caught and discarded, so the
			// click ends quietly.
			try
			{
				Form form = SingletonSetter.ResolveDatabase(MessageDatabase.ResolveDatabase(MessageDatabase.ChangeDatabase), SingletonSetter.SearchProcess);
				if (form != null && form is GH_DocumentEditor)
				{
					VisitorSetter.ResolveDatabase(CandidateSetter.ResolveDatabase((GH_DocumentEditor)form, CandidateSetter.FlushProcess), searchForm, VisitorSetter.ConcatProcess);
				}
				ContainerSetter.ResolveDatabase(searchForm, form, ContainerSetter.ConnectProcess);
			}
			catch
			{
			}
		}

		internal void ShowProfilerForm()
		{
			if (profilerForm == null || ManagerDatabase.ResolveDatabase(profilerForm, ManagerDatabase.CustomizeDatabase))
			{
				profilerForm = new ProfilerSortForm();
				// Same as in ShowSearchForm, but the Canvas comes through AssetDecorator and the
				// point is (0, 5).
				AttrDatabase.ResolveDatabase(profilerForm, ClassSetter.ResolveDatabase(AssetDecorator(profilerForm), new Point(0, 5), ClassSetter.FillProcess), AttrDatabase.FlushDatabase);
			}
			try
			{
				Form form = SingletonSetter.ResolveDatabase(MessageDatabase.ResolveDatabase(MessageDatabase.ChangeDatabase), SingletonSetter.SearchProcess);
				if (form != null && form is GH_DocumentEditor)
				{
					VisitorSetter.ResolveDatabase(CandidateSetter.ResolveDatabase((GH_DocumentEditor)form, CandidateSetter.FlushProcess), profilerForm, VisitorSetter.ConcatProcess);
				}
				ContainerSetter.ResolveDatabase(profilerForm, form, ContainerSetter.ConnectProcess);
				List<IGH_Widget> widgets = WorkerDatabase.ResolveDatabase(TagDatabase.ResolveDatabase(TagDatabase.SetDatabase), WorkerDatabase.ExcludeEvent);
				// Takes the first widget whose looked-up value matches the string fetched by
				// number, or null when none matches.
				IGH_Widget widget = widgets.Where(p => WriterDatabase.ResolveDatabase(RegAttr.ResolveDatabase(p, RegAttr.CustomizeSchema), (string)TestDecorator(19236), WriterDatabase.CountDatabase)).FirstOrDefault();
				// Only a found widget that fails the check gets true passed to it, followed by one
				// more call.
				if (widget != null && !ManagerDatabase.ResolveDatabase(widget, ManagerDatabase.DestroyEvent))
				{
					CallbackDatabase.ResolveDatabase(widget, true, CallbackDatabase.CloneEvent);
					TokenDatabase.ResolveDatabase(TokenDatabase.AwakeEvent);
				}
			}
			catch
			{
			}
		}

		static ProfilerSortButton()
		{
			WrapperAdapterDeSerializer.PopAuthentication();
			ValidateDecorator();
		}

		internal static void CalcDecorator()
		{
			PrinterWriterItem.CloneCallback();
		}

		internal static object TestDecorator(int res_Ptr)
		{
			return WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
		}

		internal static object StartDecorator()
		{
			return prisaTor_Res.prisaTor_SearchContent;
		}

		/// <summary>
		/// Throws InvalidCastException when b is not a ProfilerSortForm.
		/// </summary>
		internal static object AssetDecorator(object b)
		{
			return ((ProfilerSortForm)b).Canvas;
		}

		internal static void ValidateDecorator()
		{
			MappingList.kLjw4iIsCLsZtxc4lksN0j();
		}
	}
}

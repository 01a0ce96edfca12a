using System.Windows.Forms;
using prisaTor.Serialization;
using dorraVan;
using dorraVan.Containers;
using dorraVan.Items;

namespace prisaTor.ZalveTor
{
	public class ManagePlugins : ToolStripButton
	{
		private ManagePluginsDialog m_PluginsDialog;

		private ManageGhuserDialog m_GhuserDialog;

		public ManagePlugins()
		{
			PostDecorator();
			InitializeButton();
			Load();
			StructDatabase.ResolveDatabase(this, new MouseEventHandler(OnButtonMouseDown), StructDatabase.CheckSetter);
		}

		private void InitializeButton()
		{
			DecoratorDatabase.ResolveDatabase(this, WrapperAdapterDeSerializer.VisitAuthentication(990), DecoratorDatabase.DeleteSetter);
			ObjectDatabase.ResolveDatabase(this, ToolStripItemImageScaling.SizeToFit, ObjectDatabase.ViewSetter);
			ReaderDatabase.ResolveDatabase(this, prisaTor_Res.prisaTor_ManagePlugins2, ReaderDatabase.InitSetter);
			DecoratorDatabase.ResolveDatabase(this, (string)RunDecorator(11180), DecoratorDatabase.OrderSetter);
			ReponseDatabase.ResolveDatabase(this, new Padding(1, 1, 1, 1), ReponseDatabase.InvokeSetter);
		}

		private void Load()
		{
		}

		private void OnButtonMouseDown(object sender, MouseEventArgs e)
		{
			if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Left)
			{
				// The plugins dialog is created once and reused on later left clicks.
				if (m_PluginsDialog == null)
				{
					m_PluginsDialog = new ManagePluginsDialog();
				}
				SystemDatabase.ResolveDatabase(m_PluginsDialog, FormStartPosition.CenterScreen, SystemDatabase.DefineSetter);
				RegistryDatabase.ResolveDatabase(m_PluginsDialog, RegistryDatabase.PrintSetter);
			}
			// This is a separate if rather than an else, but only one button value can match, so
			// at most one branch runs.
			if (ExceptionDatabase.ResolveDatabase(e, ExceptionDatabase.ListSetter) == MouseButtons.Right)
			{
				// The user-object dialog is not cached: each right click creates a new instance
				// and overwrites the field.
				m_GhuserDialog = new ManageGhuserDialog();
				SystemDatabase.ResolveDatabase(m_GhuserDialog, FormStartPosition.CenterScreen, SystemDatabase.DefineSetter);
				RegistryDatabase.ResolveDatabase(m_GhuserDialog, RegistryDatabase.PrintSetter);
			}
		}

		static ManagePlugins()
		{
			RegisterDecorator();
			NewDecorator();
		}

		internal static void PostDecorator()
		{
			PrinterWriterItem.CloneCallback();
		}

		internal static object RunDecorator(int res_Ptr)
		{
			return WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
		}

		internal static void RegisterDecorator()
		{
			WrapperAdapterDeSerializer.PopAuthentication();
		}

		internal static void NewDecorator()
		{
			MappingList.kLjw4iIsCLsZtxc4lksN0j();
		}
	}
}

/*
 * Keeps a static date and warning text and forwards its calls to methods on other types.
 * ShowWarningMessage feeds the stored date, along with values from AuthenticationDatabase and
 * DatabaseDatabase, into DatabaseDatabase.ResolveDatabase and returns its result.
 */
using prisaTor.Serialization;
using dorraVan.Containers;
using dorraVan.Items;
using System;
using System.Diagnostics;

namespace prisaTor.PluginLoading
{
	public class Astrict
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static DateTime pastdate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static string warning;

		private static Astrict RunMessage;

		public static DateTime Pastdate
		{
			get
			{
				return pastdate;
			}
			set
			{
				pastdate = value;
			}
		}

		public static string Warning
		{
			get
			{
				return warning;
			}
			set
			{
				warning = value;
			}
		}

		public static bool ShowWarningMessage()
		{
			// The date argument comes from EnableMessage, which returns Pastdate, so Pastdate
			// should be set before this call.
			bool flag = DatabaseDatabase.ResolveDatabase(AuthenticationDatabase.ResolveDatabase(AuthenticationDatabase.IncludeDatabase), EnableMessage(), DatabaseDatabase.FillDatabase);
			return flag;
		}

		public Astrict()
		{
			// Every construction runs PublishMessage, which calls PrinterWriterItem.CloneCallback.
			PublishMessage();
		}

		internal static DateTime EnableMessage()
		{
			return Pastdate;
		}

		/// <summary>
		/// Reports whether the static RunMessage field is still null.
		/// </summary>
		internal static bool RegisterMessage()
		{
			return RunMessage == null;
		}

		internal static Astrict NewMessage()
		{
			return RunMessage;
		}

		internal static void PublishMessage()
		{
			PrinterWriterItem.CloneCallback();
		}

		internal static void ChangeMessage()
		{
			WrapperAdapterDeSerializer.PopAuthentication();
		}

		internal static void CalcMessage()
		{
			MappingList.kLjw4iIsCLsZtxc4lksN0j();
		}

		/// <summary>
		/// Passes res_Ptr unchanged to VisitAuthentication and returns its result as object.
		/// </summary>
		internal static object TestMessage(int res_Ptr)
		{
			return WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
		}
	}
}

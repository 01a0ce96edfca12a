/*
 * Reorders the tab list of the Grasshopper ribbon. Both SortTabs overloads keep the first ten tabs
 * where they are. After those come the tabs that match a wanted-name list, in that list's order,
 * and then every other tab, sorted by its string key. The ribbon is reached through GetGHRibbon,
 * and the new list is written back through reflection. The parameterless overload builds its name
 * list from a '|'-separated string, while the other overload takes the list from the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grasshopper.GUI;
using Grasshopper.GUI.Ribbon;
using prisaTor.Serialization;

namespace prisaTor.ZalveTor
{
    public class TabFunctions
    {
        static TabFunctions()
        {
            WrapperAdapterDeSerializer.PopAuthentication();
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
        public TabFunctions()
        {
            ForgotAlgo();
        }
        /// <summary>
        /// Gives the ribbon as an object; callers cast it back to GH_Ribbon.
        /// </summary>
        internal static object AwakeAlgo() => GetGHRibbon();
        internal static int WriteAlgo(object b) => ((List<string>)b).Count;
        internal static object ComputeAlgo(object b) => ((List<GH_RibbonTab>)b).ToArray();
        internal static object PopAlgo(object b) => ((List<int>)b).ToArray();
        internal static bool DestroyAlgo() => (ExcludeAlgo) == null;
        internal static TabFunctions CloneAlgo() => ExcludeAlgo;
        internal static object StopAlgo(int res_Ptr)
        {
            return WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }
        internal static void ForgotAlgo()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
        }
        private static TabFunctions ExcludeAlgo;
        public static void SortTabs()
        {
            // The text read here is split on '|' into the wanted names, and each name's position
            // becomes its place in the order.
            string text = BaseDatabase.ResolveDatabase(ExpressionDatabase.ResolveDatabase(ExpressionDatabase.CompareSetter), WrapperAdapterDeSerializer.VisitAuthentication(11030), "", BaseDatabase.AddSetter);
            List<string> list = new List<string>(SystemSetter.ResolveDatabase(text, new char[]
            {
                '|'
            }, SystemSetter.ReadProcess));
            // Entries for which the ProcessAttr predicate holds are dropped before matching, so
            // they never claim a tab.
            list.RemoveAll((string x) => ProcessAttr.ResolveDatabase(x, ProcessAttr.CalcMerchant));
            var ghribbon = (GH_Ribbon)AwakeAlgo();
            // SortTabs makes this call before it reorders anything and makes two more
            // EventDatabase calls after the write-back, so all three stay in that order around the
            // edit.
            EventDatabase.ResolveDatabase(ghribbon, EventDatabase.TestSetter);
            List<GH_RibbonTab> list2 = new List<GH_RibbonTab>();
            List<GH_RibbonTab> list3 = new List<GH_RibbonTab>();
            List<GH_RibbonTab> list4 = new List<GH_RibbonTab>();
            List<GH_RibbonTab> exp = SerializerSetter.ResolveDatabase(ghribbon, SerializerSetter.PopTag);
            // The fixed count of ten needs exp to hold at least ten tabs, or indexing throws.
            // Those tabs are copied unchanged to the front.
            for (int i = 0; i < 10; i++)
            {
                list2.Add(exp[i]);
            }
            var list5 = new List<int>();
            // A tab goes to list3 with the index k of the first name it matches. With names
            // ["B","A"], tab A gets k=1 and tab B gets k=0. A tab that matches no name goes to
            // list4.
            for (int j = 10; j < exp.Count; j++)
            {
                bool flag = true;
                for (int k = 0; k < list.Count; k++)
                {
                    // The comparison ignores case under the current culture, so names need not
                    // match the tab key's casing.
                    if (InterpreterDatabase.ResolveDatabase(UtilsDatabase.ResolveDatabase(exp[j], UtilsDatabase.StopTag), list[k], StringComparison.CurrentCultureIgnoreCase, InterpreterDatabase.ConnectSetter))
                    {
                        list5.Add(k);
                        list3.Add(exp[j]);
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    list4.Add(exp[j]);
                }
            }
            var array = list3.ToArray();
            var array2 = list4.ToArray();
            var array3 = list5.ToArray();
            // This sorts the matched tabs by their name index. In the example, keys [1,0] turn
            // [A,B] into [B,A]. Array.Sort is not stable, so two tabs that match the same name may
            // come out in either order.
            Array.Sort(array3, array);
            list2.AddRange(array.ToList());
            string[] array4 = (from x in array2
                               select UtilsDatabase.ResolveDatabase(x, UtilsDatabase.StopTag)).ToArray();
            // Unmatched tabs are sorted by the same string key that was used for matching, and
            // they follow the matched ones.
            Array.Sort(array4, array2);
            list2.AddRange(array2.ToList());
            // A non-public instance member of GH_Ribbon, found by reflection, is set to the
            // rebuilt list.
            PrinterSetter.ResolveDatabase(SchemaDatabase.ResolveDatabase(CustomerDatabase.ResolveDatabase(typeof(GH_Ribbon).TypeHandle, CustomerDatabase.EnableDatabase), WrapperAdapterDeSerializer.VisitAuthentication(13072), BindingFlags.NonPublic | BindingFlags.Instance, SchemaDatabase.PublishDatabase), ghribbon, list2, PrinterSetter.EnableProcess);
            EventDatabase.ResolveDatabase(ghribbon, EventDatabase.StartSetter);
            EventDatabase.ResolveDatabase(ghribbon, EventDatabase.PrepareDatabase);
        }
        /// <summary>
        /// This overload does the same as the parameterless one, but with a caller-supplied list.
        /// RemoveAll changes that list in place, so the caller sees the filtered result.
        /// </summary>
        public static void SortTabs(List<string> list)
        {
            list.RemoveAll((string x) => ProcessAttr.ResolveDatabase(x, ProcessAttr.CalcMerchant));
            var ghribbon = GetGHRibbon();
            EventDatabase.ResolveDatabase(ghribbon, EventDatabase.TestSetter);
            var list2 = new List<GH_RibbonTab>();
            var list3 = new List<GH_RibbonTab>();
            var list4 = new List<GH_RibbonTab>();
            var exp = SerializerSetter.ResolveDatabase(ghribbon, SerializerSetter.PopTag);

            for (int i = 0; i < 10; i++) list2.Add(exp[i]);

            var rList = new List<int>();
            for (int j = 10; j < exp.Count; j++)
            {
                var mark = true;
                for (int k = 0; k < list.Count; k++)
                {
                    if (InterpreterDatabase.ResolveDatabase(UtilsDatabase.ResolveDatabase(exp[j], UtilsDatabase.StopTag), list[k], StringComparison.CurrentCultureIgnoreCase, InterpreterDatabase.ConnectSetter))
                    {
                        rList.Add(k);
                        list3.Add(exp[j]);
                        mark = false;
                        break;
                    }
                }
                if (mark)
                {
                    list4.Add(exp[j]);
                }
            }

            var bList3 = list3.ToArray();
            var bList4 = list4.ToArray();
            var rArray = rList.ToArray();

            Array.Sort(rArray, bList3);
            list2.AddRange(bList3.ToList());

            var array2 = (from x in bList4 select UtilsDatabase.ResolveDatabase(x, UtilsDatabase.StopTag)).ToArray();
            Array.Sort(array2, bList4);
            list2.AddRange(bList4.ToList());

            PrinterSetter.ResolveDatabase(SchemaDatabase.ResolveDatabase(CustomerDatabase.ResolveDatabase(typeof(GH_Ribbon).TypeHandle, CustomerDatabase.EnableDatabase), WrapperAdapterDeSerializer.VisitAuthentication(13072), BindingFlags.NonPublic | BindingFlags.Instance, SchemaDatabase.PublishDatabase), ghribbon, list2, PrinterSetter.EnableProcess);
            EventDatabase.ResolveDatabase(ghribbon, EventDatabase.StartSetter);
            EventDatabase.ResolveDatabase(ghribbon, EventDatabase.PrepareDatabase);
        }
        /// <summary>
        /// Makes only the opening EventDatabase call of the sort, with no reordering and no
        /// write-back.
        /// </summary>
        public static void RestoreTabs()
        {
            var ghribbon = (GH_Ribbon)AwakeAlgo();
            EventDatabase.ResolveDatabase(ghribbon, EventDatabase.TestSetter);
        }

        /// <summary>
        /// Reads a non-public instance property of GH_DocumentEditor from the object that
        /// MessageDatabase returns and casts it to GH_Ribbon. The cast throws if the property holds
        /// any other type.
        /// </summary>
        public static GH_Ribbon GetGHRibbon()
        {
            var a1 = MessageDatabase.ResolveDatabase(MessageDatabase.ChangeDatabase);
            var type = CustomerDatabase.ResolveDatabase(typeof(GH_DocumentEditor).TypeHandle, CustomerDatabase.EnableDatabase);
            var bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty;
            var propertyInfo = IssuerDatabase.ResolveDatabase(type, (string)StopAlgo(2274), bindingFlags, IssuerDatabase.ChangeSetter);
            object a17 = PrototypeDatabase.ResolveDatabase(propertyInfo, a1, PrototypeDatabase.CalcSetter);
            var val = (GH_Ribbon)a17;
            return val;
        }
    }

}

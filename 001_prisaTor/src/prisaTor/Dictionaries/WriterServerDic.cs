using System;
using System.Reflection;
using prisaTor.Serialization;

namespace prisaTor.Dictionaries
{
    internal class WriterServerDic
    {
        internal static object m_MethodList;
        private static object EnableWriter;

        /// <summary>
        /// typemdt is a TypeDef row number. 33554432 is 0x02000000, the TypeDef table prefix in
        /// ECMA-335 metadata tokens, so row 5 gives token 0x02000005.
        /// </summary>
        internal static void ExcludeCallback(int typemdt)
        {
            Type array = (Type)GetterEvent.ResolveDatabase(
                    m_MethodList,
                    33554432 + typemdt,
                    GetterEvent.CollectSchema
            );

            FieldInfo[] Pi = default;

            // Each static field of that type is filled with a delegate. The loop assumes the
            // lookup never returns null.
            Pi = (FieldInfo[])CallbackEvent.ResolveDatabase(
                    array,
                    CallbackEvent.ResetSchema
            );

            int locali;

            for (locali = 0; locali < Pi.Length; locali++)
            {
                FieldInfo field = Pi[locali];
                // The field's metadata token plus 100663296 (0x06000000, the MethodDef prefix)
                // resolves the method the delegate will point to. A bad token throws here and
                // stops the remaining fields.
                MethodInfo newget = (MethodInfo)InstanceEvent.ResolveDatabase(
                        m_MethodList,
                        ParserAttr.ResolveDatabase(field, ParserAttr.SelectSchema) + 100663296,
                        InstanceEvent.RateSchema
                );

                // A null target sets a static field, so each field must be static and typed to
                // match the created delegate.
                PrinterSetter.ResolveDatabase(
                        field,
                        null,
                        (MulticastDelegate)PolicyEvent.ResolveDatabase(
                                array,
                                newget,
                                PolicyEvent.RevertSchema
                        ),
                        PrinterSetter.EnableProcess
                );
            }
        }

        public WriterServerDic()
        {
            CalcWriter();
        }

        internal static bool PublishWriter()
        {
            // True until EnableWriter has been assigned.
            return EnableWriter == null;
        }

        internal static WriterServerDic ChangeWriter()
        {
            return (WriterServerDic)EnableWriter;
        }

        internal static void CalcWriter()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
        }

        internal static void TestWriter()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
        }

        internal static void StartWriter()
        {
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}

/*
 * Exposes the assembly's embedded bitmaps and one icon as static properties, each of which looks
 * up an object by key in a shared, lazily created ResourceManager and casts it to the expected
 * type. Some keys are string literals and others are returned by
 * WrapperAdapterDeSerializer.VisitAuthentication for an integer argument, so those lookups depend
 * on that method's result. The static constructor calls PopAuthentication and then PostUtils
 * before the first use of any static member or the first instance is built. Culture is shared
 * static state handed to every lookup, so changing it affects all later reads at once.
 */
namespace dorraVan
{
    using System.Diagnostics;

    /// <summary>
    /// Strongly typed access to the images embedded under the resource name
    /// "dorraVan.prisaTor_Res"; each property loads its image from the resource manager on every
    /// read.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    internal class prisaTor_Res
    {

        /// <summary>
        /// Cached manager behind the ResourceManager property; it stays null until that getter
        /// first runs, and from then on the same instance is returned to every caller.
        /// </summary>
        private static global::System.Resources.ResourceManager callbackList;

        /// <summary>
        /// Culture passed to every GetObject call. It starts as null and changes only through the
        /// Culture setter.
        /// </summary>
        private static global::System.Globalization.CultureInfo m_EventList;

        /// <summary>
        /// Shared instance slot read by FlushUtils and ConcatUtils; nothing in this class assigns
        /// it, so it starts as null.
        /// </summary>
        internal static prisaTor_Res SearchUtils;

        /// <summary>
        /// Creating an instance first runs the static constructor if it has not run yet, then calls
        /// ConnectUtils, which forwards to PrinterWriterItem.CloneCallback.
        /// </summary>
        internal prisaTor_Res()
        {
            ConnectUtils();
        }

        /// <summary>
        /// Builds the manager on its first read from the base name "dorraVan.prisaTor_Res" and this
        /// class's assembly, then reuses it for all later reads.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((callbackList == null))
                {
                    // The manager is built into a local variable and stored only afterwards, so
                    // callbackList is either null or holds a fully constructed manager.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("dorraVan.prisaTor_Res", typeof(prisaTor_Res).Assembly);
                    callbackList = temp;
                }
                return callbackList;
            }
        }

        /// <summary>
        /// Every getter passes this value to GetObject. When it is null, ResourceManager falls back
        /// to the current UI culture, so a null culture still finds the neutral resources.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return m_EventList;
            }
            set
            {
                m_EventList = value;
            }
        }

        /// <summary>
        /// Each bitmap getter does the same two steps: fetch by key with Culture, then cast. A key
        /// with no resource makes GetObject return null, and the cast passes that null through. A
        /// resource of another type under the key makes the cast throw InvalidCastException.
        /// </summary>
        internal static System.Drawing.Bitmap prisaTor_About3
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_About3", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_AboutInValid
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_AboutInValid", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_AboutValid
        {
            get
            {
                // Here the key is the value VisitAuthentication returns for 17482 on each read,
                // not a literal. The lookup finds the image only if that value matches the name
                // under which the image was stored.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(17482), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_AutoBackupOff
        {
            get
            {
                // Same computed-key pattern with argument 17514. The paired prisaTor_AutoBackupOn
                // below uses a literal key, so the Off and On images are found by different means.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(17514), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_AutoBackupOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_AutoBackupOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_CustomViewport
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_CustomViewport", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_DefaultWire
        {
            get
            {
                // The key comes from VisitAuthentication, like prisaTor_AboutValid; renaming the
                // resource will not update it.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(798), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Off and On images, as in this pair, are separate resources under separate keys. A
        /// missing key in one does not affect the other.
        /// </summary>
        internal static System.Drawing.Bitmap prisaTor_DeleteWireOff
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_DeleteWireOff", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_DeleteWireOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_DeleteWireOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_DisentangleClusters
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_DisentangleClusters", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_DisentangleClustersOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_DisentangleClustersOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_EasyWireOff
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_EasyWireOff", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_EasyWireOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_EasyWireOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_FaintWireOff
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_FaintWireOff", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_FaintWireOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_FaintWireOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// These two logo keys begin with the namespace name "dorraVan_" rather than the
        /// "prisaTor_" prefix used by most other keys in this class.
        /// </summary>
        internal static System.Drawing.Bitmap dorraVan_LOGO_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("dorraVan_LOGO_16x16", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap dorraVan_LOGO_24x24
        {
            get
            {
                object obj = ResourceManager.GetObject("dorraVan_LOGO_24x24", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_HideReferenceObject
        {
            get
            {
                // Computed key with argument 748. The neighbouring prisaTor_HideReferenceObject2
                // uses a literal, so the two variants are located differently.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(748), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_HideReferenceObject2
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_HideReferenceObject2", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_HideWireOff
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_HideWireOff", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_HideWireOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_HideWireOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_IconWaterMark
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_IconWaterMark", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_IconWaterMark2
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_IconWaterMark2", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisator_LOGO_16x16
        {
            get
            {
                // The key here is computed, while prisator_LOGO_24x24 below uses a literal
                // "prisaTor_LOGO_24x24", so the two logos are found by different means.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18152), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisator_LOGO_24x24
        {
            get
            {
                // The literal key starts with "prisaTor_", whose case differs from the property name;
                // the lookup uses this string, not the property name.
                object obj = ResourceManager.GetObject("prisaTor_LOGO_24x24", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_ManagePlugins
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_ManagePlugins", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_ManagePlugins2
        {
            get
            {
                // Computed key with argument 18216, while prisaTor_ManagePlugins above uses a
                // literal key.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18216), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_OpenCluster
        {
            get
            {
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18256), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_ProfilerSort
        {
            get
            {
                // Computed key with argument 712. Arguments here are not in increasing property
                // order, so they cannot be inferred from a property's position.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(712), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_ReloadGHA
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_ReloadGHA", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_ReloadGHA_50x50
        {
            get
            {
                // Computed key with argument 18320, between the literal keys of prisaTor_ReloadGHA
                // and prisaTor_ReloadGHA2.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18320), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_ReloadGHA2
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_ReloadGHA2", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_SearchContent
        {
            get
            {
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18394), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_SortRibbonTabs
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_SortRibbonTabs", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_SortRibbonTabsOff
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_SortRibbonTabsOff", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_SortRibbonTabsOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_SortRibbonTabsOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_WhitePalette
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_WhitePalette", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_WhitePaletteOff
        {
            get
            {
                // Computed key with argument 18558, while its siblings prisaTor_WhitePalette and
                // prisaTor_WhitePaletteOn use literals.
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18558), Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap prisaTor_WhitePaletteOn
        {
            get
            {
                object obj = ResourceManager.GetObject("prisaTor_WhitePaletteOn", Culture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// This is the only getter that casts to Icon instead of Bitmap. The resource under its
        /// computed key, from argument 18640, must be stored as an icon, or the cast throws.
        /// </summary>
        internal static System.Drawing.Icon prisaTorLOGO_CL
        {
            get
            {
                object obj = ResourceManager.GetObject(prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(18640), Culture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        /// <summary>
        /// The runtime runs this once, before any static member of the class is used or any
        /// instance is created. PopAuthentication therefore completes before any getter calls
        /// VisitAuthentication for a key. If either call throws, the type fails to initialize, and
        /// every later use of the class throws TypeInitializationException.
        /// </summary>
        static prisaTor_Res()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
            PostUtils();
        }
        /// <summary>
        /// Static, so it can be called without an instance. The instance constructor calls it after
        /// the static constructor has finished.
        /// </summary>
        internal static void ConnectUtils()
        {
            dorraVan.Items.PrinterWriterItem.CloneCallback();
        }
        /// <summary>
        /// Returns true while SearchUtils is null, which includes the state right after type
        /// initialization because nothing here assigns it.
        /// </summary>
        internal static bool FlushUtils()
        {
            return (SearchUtils == null);
        }
        /// <summary>
        /// Returns the shared SearchUtils instance as is. This is null unless other code has
        /// assigned it.
        /// </summary>
        internal static prisaTor_Res ConcatUtils()
        {
            return SearchUtils;
        }
        /// <summary>
        /// Returns the same manager as the ResourceManager property, typed as object, and creates
        /// it on the first call if no getter has done so yet.
        /// </summary>
        internal static object SetUtils()
        {
            return ResourceManager;
        }
        /// <summary>
        /// Forwards res_Ptr to VisitAuthentication and returns the result as object. For example,
        /// PatchUtils(17482) makes the same call the prisaTor_AboutValid getter makes for its key.
        /// </summary>
        internal static object PatchUtils(int res_Ptr)
        {
            return prisaTor.Serialization.WrapperAdapterDeSerializer.VisitAuthentication(res_Ptr);
        }
        /// <summary>
        /// Called last by the static constructor, after PopAuthentication. It only forwards to
        /// MappingList.kLjw4iIsCLsZtxc4lksN0j.
        /// </summary>
        internal static void PostUtils()
        {
            dorraVan.Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}

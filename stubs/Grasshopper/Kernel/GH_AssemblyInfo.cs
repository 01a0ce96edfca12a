// Stand-in for the Grasshopper host: plug-in library descriptions, the loading priority hook and the component server that loads plug-ins.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        protected GH_AssemblyInfo() { }
        public virtual string Name => AssemblyName;
        public virtual string AssemblyName => GetType().Assembly.GetName().Name;
        public virtual string Description => AssemblyDescription;
        public virtual string AssemblyDescription => "";
        public virtual string Version => AssemblyVersion;
        public virtual string AssemblyVersion => GetType().Assembly.GetName().Version.ToString();
        public virtual Bitmap Icon => AssemblyIcon;
        public virtual Bitmap AssemblyIcon => null;
        public virtual Guid Id => GetType().GUID;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
        public virtual GH_LibraryLicense License => AssemblyLicense;
        public virtual GH_LibraryLicense AssemblyLicense => GH_LibraryLicense.unset;
        public GH_LoadingMechanism LoadingMechanism { get; internal set; }
        public string Location { get; internal set; }
        public Assembly Assembly { get; internal set; }
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    /// <summary>A registered component type; creates instances on demand.</summary>
    public partial class GH_ObjectProxy : IGH_ObjectProxy
    {
        public GH_ObjectProxy(Type type, Guid libraryGuid)
        {
            Type = type; LibraryGuid = libraryGuid;
            var sample = (IGH_DocumentObject)Activator.CreateInstance(type);
            Name = sample.Name; NickName = sample.NickName; Guid = sample.ComponentGuid;
            Category = sample.Category; SubCategory = sample.SubCategory;
            Exposure = (sample as GH_DocumentObject)?.Exposure ?? GH_Exposure.primary;
        }
        public string Name { get; }
        public string NickName { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public GH_Exposure Exposure { get; }
        public Guid Guid { get; }
        public Guid LibraryGuid { get; }
        public Type Type { get; }
        public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type);
    }

    /// <summary>Loads plug-in assemblies and keeps the components they hold, by name and nickname.</summary>
    public partial class GH_ComponentServer
    {
        readonly List<GH_AssemblyInfo> m_libraries = new List<GH_AssemblyInfo>();
        readonly List<IGH_ObjectProxy> m_proxies = new List<IGH_ObjectProxy>();

        public IEnumerable<GH_AssemblyInfo> Libraries => m_libraries;
        public IEnumerable<IGH_ObjectProxy> ObjectProxies => m_proxies;
        public List<string> LoadingErrors { get; } = new List<string>();

        /// <summary>Every assembly beside the host that refers to Grasshopper is a plug-in.</summary>
        public void LoadExternalAssemblies(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.gha")).OrderBy(f => f))
            {
                AssemblyName name;
                try { name = System.Reflection.AssemblyName.GetAssemblyName(file); } catch (BadImageFormatException) { continue; }
                if (name.Name == typeof(GH_ComponentServer).Assembly.GetName().Name) continue;
                Assembly asm = Assembly.LoadFrom(file);
                if (asm.GetReferencedAssemblies().Any(r => r.Name == typeof(GH_ComponentServer).Assembly.GetName().Name))
                    LoadAssembly(asm, file, GH_LoadingMechanism.DirectLoading);
            }
        }

        /// <summary>
        /// Creates the assembly's GH_AssemblyInfo and runs its GH_AssemblyPriority; unless that aborts,
        /// registers every component type it holds.
        /// </summary>
        public GH_AssemblyInfo LoadAssembly(Assembly asm, string location, GH_LoadingMechanism mechanism)
        {
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var concrete = types.Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            GH_AssemblyInfo info = concrete.Where(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)).Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)).FirstOrDefault();
            if (info != null) { info.Location = location; info.LoadingMechanism = mechanism; info.Assembly = asm; m_libraries.Add(info); }
            foreach (var t in concrete.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
            {
                var priority = (GH_AssemblyPriority)Activator.CreateInstance(t);
                if (priority.PriorityLoad() == GH_LoadingInstruction.Abort) return info;
            }
            Guid lib = info?.Id ?? Guid.Empty;
            foreach (var t in concrete.Where(t => typeof(GH_Component).IsAssignableFrom(t)))
            {
                try { m_proxies.Add(new GH_ObjectProxy(t, lib)); }
                catch (Exception e) { LoadingErrors.Add($"{t.FullName}: {(e.InnerException ?? e).Message}"); }
            }
            return info;
        }

        /// <summary>The component registered under this name or nickname.</summary>
        public IGH_ObjectProxy FindObjectByName(string name, bool ignoreCase, bool fuzzy)
        {
            var cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return m_proxies.FirstOrDefault(p => string.Equals(p.Name, name, cmp)) ?? m_proxies.FirstOrDefault(p => string.Equals(p.NickName, name, cmp))
                ?? (fuzzy ? m_proxies.FirstOrDefault(p => string.Equals(p.Name.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase)) : null);
        }

        public IGH_DocumentObject EmitObject(Guid id) => m_proxies.FirstOrDefault(p => p.Guid == id)?.CreateInstance();
    }
}

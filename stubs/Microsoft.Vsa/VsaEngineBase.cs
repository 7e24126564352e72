// Stand-in for Microsoft.Vsa (which no longer exists): what every engine shares. Compile is the
// engine's own; Run hands each global and event source the host's object from the site.
namespace Microsoft.Vsa
{
    using System;
    using System.Reflection;

    public abstract class VsaEngineBase : IVsaEngine
    {
        /// <summary>
        /// The module the VB engine writes the globals into, under the root namespace.
        /// </summary>
        public const string GlobalsModule = "VsaAppGlobals";
        private readonly VsaItems items = new VsaItems();
        protected Assembly assembly;
        private bool running;

        public string RootMoniker { get; set; }
        public string RootNamespace { get; set; }
        public IVsaSite Site { get; set; }
        public IVsaItems Items { get { return items; } }
        public bool IsCompiled { get { return assembly != null; } }
        public bool IsRunning { get { return running; } }
        public Assembly Assembly { get { return assembly; } }

        /// <summary>
        /// Needs the moniker and the site first.
        /// </summary>
        public void InitNew()
        {
            if (RootMoniker == null || Site == null)
                throw new InvalidOperationException("RootMoniker and Site must be set before InitNew");
        }

        /// <summary>
        /// Builds the assembly from the items, or reports the errors to the site and leaves the
        /// engine uncompiled.
        /// </summary>
        public bool Compile()
        {
            assembly = Build();
            return assembly != null;
        }

        protected abstract Assembly Build();

        public void Run()
        {
            if (!IsCompiled)
                throw new InvalidOperationException("The engine is not compiled");
            foreach (VsaItem item in items)
            {
                if (item.ItemType == VsaItemType.AppGlobal)
                {
                    Type globals = assembly.GetType(Qualify(GlobalsModule), false, true);
                    if (globals != null)
                        globals.GetField(item.Name).SetValue(null, Site.GetGlobalInstance(item.Name));
                }
                foreach (string source in item.EventSources.Keys)
                    SetEventSource(source, Site.GetEventSourceInstance(item.Name, source));
            }
            running = true;
        }

        /// <summary>
        /// Sets the shared WithEvents property of that name, which hooks up its Handles methods.
        /// </summary>
        private void SetEventSource(string name, object instance)
        {
            foreach (Type t in assembly.GetTypes())
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(null, instance);
                    return;
                }
            }
        }

        protected string Qualify(string name)
        {
            return string.IsNullOrEmpty(RootNamespace) ? name : RootNamespace + "." + name;
        }

        public void Close()
        {
            running = false;
            assembly = null;
        }
    }

    /// <summary>
    /// An engine that runs the assembly the site hands over through GetCompiledState.
    /// </summary>
    public class VsaLoader : VsaEngineBase
    {
        protected override Assembly Build()
        {
            byte[] pe, pdb;
            Site.GetCompiledState(out pe, out pdb);
            if (pe == null)
            {
                Site.OnCompilerError(new VsaError(0, 0, "", "No compiled state"));
                return null;
            }
            return Assembly.Load(pe, pdb);
        }
    }
}

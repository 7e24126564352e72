// Stand-in for Microsoft.Vsa (the VSA script engine interfaces, which no longer exist): the
// members ScriptEngine calls.
namespace Microsoft.Vsa
{
    using System.Reflection;

    public enum VsaItemType
    {
        Reference,
        AppGlobal,
        Code
    }

    public enum VsaItemFlag
    {
        None
    }

    public interface IVsaEngine
    {
        string RootMoniker { get; set; }
        string RootNamespace { get; set; }
        IVsaSite Site { get; set; }
        IVsaItems Items { get; }
        bool IsCompiled { get; }
        bool IsRunning { get; }
        Assembly Assembly { get; }
        void InitNew();
        bool Compile();
        void Run();
        void Close();
    }

    /// <summary>
    /// The host side: it gives the engine its objects and hears of compile errors.
    /// </summary>
    public interface IVsaSite
    {
        void GetCompiledState(out byte[] pe, out byte[] debugInfo);
        object GetEventSourceInstance(string itemName, string eventSourceName);
        object GetGlobalInstance(string name);
        void Notify(string notify, object info);
        /// <summary>
        /// Returns whether the engine should go on reporting errors.
        /// </summary>
        bool OnCompilerError(IVsaError error);
    }

    public interface IVsaError
    {
        int Line { get; }
        int StartColumn { get; }
        string LineText { get; }
        string Description { get; }
    }

    public interface IVsaItems
    {
        IVsaItem this[string name] { get; }
        IVsaItem CreateItem(string name, VsaItemType itemType, VsaItemFlag itemFlag);
    }

    public interface IVsaItem
    {
        string Name { get; }
    }

    public interface IVsaCodeItem : IVsaItem
    {
        string SourceText { get; }
        void AppendSourceText(string text);
        void AddEventSource(string eventSourceName, string eventSourceType);
    }

    public interface IVsaReferenceItem : IVsaItem
    {
        string AssemblyName { get; set; }
    }

    public interface IVsaGlobalItem : IVsaItem
    {
        string TypeString { get; set; }
    }
}

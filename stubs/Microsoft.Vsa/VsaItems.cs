// Stand-in for Microsoft.Vsa (which no longer exists): an engine's items and compile errors.
namespace Microsoft.Vsa
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;

    /// <summary>
    /// One item of any kind: code with its event sources, a reference, or a global.
    /// </summary>
    public class VsaItem : IVsaCodeItem, IVsaReferenceItem, IVsaGlobalItem
    {
        private readonly string name;
        public readonly VsaItemType ItemType;
        private string sourceText = "";
        /// <summary>
        /// Event source name to its type name, in the order added.
        /// </summary>
        public readonly OrderedDictionary EventSources = new OrderedDictionary();

        public VsaItem(string name, VsaItemType itemType)
        {
            this.name = name;
            ItemType = itemType;
        }

        public string Name { get { return name; } }
        public string SourceText { get { return sourceText; } }
        public string AssemblyName { get; set; }
        public string TypeString { get; set; }

        public void AppendSourceText(string text)
        {
            sourceText += text;
        }

        public void AddEventSource(string eventSourceName, string eventSourceType)
        {
            EventSources.Add(eventSourceName, eventSourceType);
        }
    }

    public class VsaItems : IVsaItems, IEnumerable
    {
        private readonly OrderedDictionary items = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Throws for a name that has no item.
        /// </summary>
        public IVsaItem this[string name]
        {
            get
            {
                if (!items.Contains(name))
                    throw new ArgumentException("No item named " + name);
                return (IVsaItem)items[name];
            }
        }

        public IVsaItem CreateItem(string name, VsaItemType itemType, VsaItemFlag itemFlag)
        {
            if (items.Contains(name))
                throw new ArgumentException("An item named " + name + " exists");
            VsaItem item = new VsaItem(name, itemType);
            items.Add(name, item);
            return item;
        }

        public IEnumerator GetEnumerator()
        {
            return items.Values.GetEnumerator();
        }
    }

    /// <summary>
    /// Here VsaError is a class that holds one compile error, while in Microsoft.Vsa, VsaError is
    /// the enum of error codes and a compile error is seen only through IVsaError.
    /// </summary>
    public class VsaError : IVsaError
    {
        private readonly int line, startColumn;
        private readonly string lineText, description;

        public VsaError(int line, int startColumn, string lineText, string description)
        {
            this.line = line;
            this.startColumn = startColumn;
            this.lineText = lineText;
            this.description = description;
        }

        public int Line { get { return line; } }
        public int StartColumn { get { return startColumn; } }
        public string LineText { get { return lineText; } }
        public string Description { get { return description; } }
    }
}

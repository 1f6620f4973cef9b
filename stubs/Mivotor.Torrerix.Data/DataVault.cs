// Stand-in for the platform's data vaults: mounted vaults hold folders, sequences (with their
// injections, custom fields, methods, libraries and associated files) and injection queries, all in
// memory and addressed by chrom://host/vault/path URIs. ItemCache resolves those URIs, and
// InjectionQuery evaluates query criteria against the injections of a vault.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.InjectionQuery;
using Mivotor.Torrerix.Data.Configuration;

namespace Mivotor.Torrerix.Common
{
    public enum DataSourceUserLevel { User, Administrator }
}

namespace Mivotor.Torrerix.Data.Definitions
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}

namespace Mivotor.Torrerix.Common.Features.BatchReporting
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}

namespace Mivotor.Torrerix.Data.Configuration
{
    public class DataVaultSettings { }
    public class DataVaultConnectionParameters { }
}

namespace Mivotor.Torrerix.Data.Common
{
    public class DataAdapterException : DataException
    {
        public DataAdapterException(string message) : base(message) { }
    }

    /// <summary>
    /// A report template stored in a vault. (Kept apart from the report definition that the print
    /// engines lay out, which parts see under the same short name.)
    /// </summary>
    public interface IReportDefinition : IDataItem { }

    /// <summary>The comments given to data transactions, in order; the vaults' audit trail.</summary>
    public static class TransactionHelper
    {
        public static List<string> Comments { get; } = new List<string>();

        public static void SetTransactionComment(System.Transactions.Transaction transaction, string comment)
        {
            lock (Comments)
                Comments.Add((transaction == null ? string.Empty : transaction.TransactionInformation.LocalIdentifier + ": ") + comment);
        }
    }
}

namespace Mivotor.Torrerix.Data
{
    public enum InjectionStatus { Waiting = 0, Started = 1, Injected = 2 }

    public class DataException : Exception
    {
        public DataException(string message) : base(message) { }
    }

    public partial interface IDataSource : IParentItem { }

    public partial interface ISequence
    {
        IInjectionList Injections { get; }
        string Instrument { get; set; }
        IAssociatedFileList AssociatedFiles { get; }
        bool DisplayingImportedResults { get; set; }
        bool Imported { get; set; }
        IDictionary<string, IDataItem> ProcessingMethods { get; }
        IDictionary<string, IDataItem> InstrumentMethods { get; }
        IDictionary<string, IDataItem> SpectraLibraries { get; }
    }

    public partial interface IChildCollection
    {
        IEnumerable<ISpectraLibrary> SpectraLibraries { get; }
    }

    public interface IInjectionList : IEnumerable<IInjection>
    {
        int Count { get; }
        ICustomFieldCollection CustomFields { get; }
    }

    public partial interface IProcessingMethod
    {
        SpectraLibraryScreening SpectraLibraryScreening { get; }
    }

    public partial interface IDataPresentationLayout
    {
        XmlDocument XmlData { get; set; }
    }

    public partial interface IAuditTrail
    {
        /// <summary>The instrument that acquired the injection.</summary>
        string Instrument { get; }
    }

    public partial interface ISpectralFieldList
    {
        int Count { get; }
    }

    public interface ICustomFieldValue
    {
        ICustomField CustomField { get; }
        IValue Value { get; }
    }

    public partial interface ICustomFieldValueCollection : IEnumerable<ICustomFieldValue>
    {
        ICustomFieldValue GetByMappingName(string mappingName);
    }

    public interface IAssociatedFileList : IEnumerable<AssociatedFile>
    {
        void Add(AssociatedFile file);
    }

    public partial interface IInjectionQueryDataItem : IDataItem
    {
        string ViewLayout { get; set; }
        string PreferredChannel { get; set; }
        string PreferredDataPresentationLayoutName { get; }
        IDataPresentationLayout PreferredDataPresentationLayout { get; }
        IEnumerable<IDataPresentationLayout> DataPresentationLayouts { get; }
        IEnumerable<Common.IReportDefinition> ReportDefinitions { get; }
        /// <summary>The query criteria: the quick search and the computed criteria.</summary>
        IInjectionQueryDataModel QuickSearch { get; set; }
        IInjectionQueryDataModel ComputedCriteria { get; set; }
    }

    // Types the data source contract only names.
    public class DatabaseSizeInfo { }
    public interface IProcedureList { }
    public interface IDataPresentationLayoutList { }
    public interface IElectronicReportList { }
    public interface IFolderList { }
    public interface IInjectionQueryDataItemList { }
    public interface IAuditTrailList { }
    public interface IInstrumentMethodList { }
    public interface IProcessingMethodList { }
    public interface IReportDefinitionList { }
    public interface ISequenceList { }
    public interface ISpectraLibraryList { }

    public partial class DataItem
    {
        /// <summary>Copies the item (its typed values and the children copyChild accepts) under the parent.</summary>
        private IDataItem CopyItem(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            var copy = (DataItem)Activator.CreateInstance(GetType(), name);
            foreach (var property in GetType().GetProperties())
                if (typeof(IValue).IsAssignableFrom(property.PropertyType) && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    var value = property.GetValue(this) as IValue;
                    property.SetValue(copy, value == null ? null : value.Clone());
                }
            CopyStateTo(copy);
            if ((options & CopyOptions.MarkCopy) != 0)
            {
                copy.Copied = true;
                copy.CopiedId = Id;
            }
            copy.Parent = parent;
            foreach (var child in Children.ToList())
                if (copyChild == null || copyChild(child))
                    child.CopyTo(copy, child.Name, copyChild, options, progressCallback);
            if (progressCallback != null)
                progressCallback(copy);
            return copy;
        }

        /// <summary>Copies what a derived item holds besides its typed values.</summary>
        protected virtual void CopyStateTo(DataItem copy) { }

        private IDataSource FindDataSource()
        {
            IDataItem item = this;
            while (item != null && !(item is IDataSource))
                item = item.Parent;
            return item as IDataSource;
        }

        /// <summary>The parent's children of this item's kind, as a list.</summary>
        private IItemList GetContainingList()
        {
            if (m_Parent == null)
                return null;
            var list = new ItemList();
            list.AddRange(m_Parent.Children.Where(child => child.GetType() == GetType()));
            return list;
        }

        private class ItemList : List<IDataItem>, IItemList { }
    }

    public partial class Sequence
    {
        /// <summary>The injection field that holds the URL an injection was copied from by an injection query.</summary>
        public static readonly string CreatedFromInjQueryResults_CustomFieldMappingName = "CreatedFromInjQueryResults";

        private InjectionList m_Injections;

        public string Instrument { get; set; }
        /// <summary>The channel the sequence's views show first.</summary>
        public string PreferredChannel { get; set; }
        public bool DisplayingImportedResults { get; set; }
        public bool Imported { get; set; }
        public IAssociatedFileList AssociatedFiles { get { return new AssociatedFileList(this); } }
        public IDictionary<string, IDataItem> ProcessingMethods { get { return ChildrenByName<IProcessingMethod>(); } }
        public IDictionary<string, IDataItem> InstrumentMethods { get { return ChildrenByName<IInstrumentMethod>(); } }
        public IDictionary<string, IDataItem> SpectraLibraries { get { return ChildrenByName<ISpectraLibrary>(); } }

        private IDictionary<string, IDataItem> ChildrenByName<T>()
        {
            var items = new Dictionary<string, IDataItem>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var child in Children.OfType<T>().Cast<IDataItem>())
                items[child.Name] = child;
            return items;
        }

        protected override void CopyStateTo(DataItem copy)
        {
            var sequence = (Sequence)copy;
            sequence.Instrument = Instrument;
            sequence.PreferredChannel = PreferredChannel;
            foreach (var field in Injections.CustomFields)
                sequence.Injections.CustomFields.Add(field);
        }

        private class InjectionList : IInjectionList
        {
            private readonly Sequence m_Sequence;
            private readonly CustomFieldCollection m_CustomFields = new CustomFieldCollection();
            public InjectionList(Sequence sequence) { m_Sequence = sequence; }
            public int Count { get { return this.Count(); } }
            public ICustomFieldCollection CustomFields { get { return m_CustomFields; } }
            public IEnumerator<IInjection> GetEnumerator() { return m_Sequence.Children.OfType<IInjection>().GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        private class AssociatedFileList : IAssociatedFileList
        {
            private readonly Sequence m_Sequence;
            public AssociatedFileList(Sequence sequence) { m_Sequence = sequence; }
            public void Add(AssociatedFile file) { file.Parent = m_Sequence; }
            public IEnumerator<AssociatedFile> GetEnumerator() { return m_Sequence.Children.OfType<AssociatedFile>().GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }

    public partial class Injection
    {
        private CustomFieldValueCollection m_CustomFieldValues;

        private CustomFieldValueCollection CustomFieldValueStore
        {
            get { return m_CustomFieldValues ?? (m_CustomFieldValues = new CustomFieldValueCollection(this)); }
        }
        private readonly AuditTrailInfo m_AuditTrail = new AuditTrailInfo();
        private IProcessingMethod m_AssignedProcessingMethod;
        private IInstrumentMethod m_AssignedInstrumentMethod;
        private readonly SpectralFieldList m_SpectralFields = new SpectralFieldList();

        /// <summary>Adds a 3D (spectral) field to the injection's raw data.</summary>
        public void AddSpectralField() { m_SpectralFields.Count++; }

        private T FindMethod<T>(StringValue name) where T : class, IDataItem
        {
            string methodName = name;
            if (string.IsNullOrEmpty(methodName) || Parent == null)
                return null;
            return Parent.Children.OfType<T>().FirstOrDefault(method => string.Equals(method.Name, methodName, StringComparison.CurrentCultureIgnoreCase));
        }

        protected override void CopyStateTo(DataItem copy)
        {
            var injection = (Injection)copy;
            injection.m_AuditTrail.Instrument = m_AuditTrail.Instrument;
            injection.Signals = Signals;
            injection.m_SpectralFields.Count = m_SpectralFields.Count;
            injection.SingleInjectionLocked = SingleInjectionLocked;
        }

        private class AuditTrailInfo : IAuditTrail { public string Instrument { get; set; } }

        private class SpectralFieldList : ISpectralFieldList { public int Count { get; set; } }

        /// <summary>The values of the sequence's injection custom fields for this injection.</summary>
        private class CustomFieldValueCollection : ICustomFieldValueCollection
        {
            private readonly Injection m_Injection;
            private readonly Dictionary<string, IValue> m_Values = new Dictionary<string, IValue>(StringComparer.Ordinal);

            public CustomFieldValueCollection(Injection injection) { m_Injection = injection; }

            private IEnumerable<ICustomField> Fields
            {
                get
                {
                    var sequence = m_Injection.Parent as ISequence;
                    return sequence == null ? Enumerable.Empty<ICustomField>() : sequence.Injections.CustomFields.OfType<ICustomField>();
                }
            }

            public ICustomFieldValue GetByMappingName(string mappingName)
            {
                var field = Fields.FirstOrDefault(item => item.MappingName == mappingName);
                return field == null ? null : ValueOf(field);
            }

            private ICustomFieldValue ValueOf(ICustomField field)
            {
                IValue value;
                if (!m_Values.TryGetValue(field.MappingName, out value))
                {
                    value = field.TypeDefinition is ITypeNumeric ? new NumericValue(null, (ITypeNumeric)field.TypeDefinition) : new StringValue();
                    m_Values[field.MappingName] = value;
                }
                return new CustomFieldValue(field, value);
            }

            public IEnumerator<ICustomFieldValue> GetEnumerator() { return Fields.Select(ValueOf).ToList().GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        private class CustomFieldValue : ICustomFieldValue
        {
            public CustomFieldValue(ICustomField field, IValue value) { CustomField = field; Value = value; }
            public ICustomField CustomField { get; private set; }
            public IValue Value { get; private set; }
        }
    }

    /// <summary>An injection property as the sample table shows it.</summary>
    public class SampleProperty
    {
        public SampleProperty(string name) { Name = name; }
        /// <summary>The property's name on an injection.</summary>
        public string Name { get; private set; }
    }

    /// <summary>The injection properties of the sample table and their fields (short and long names).</summary>
    public static class SampleDefaults
    {
        public static readonly SampleProperty Type = new SampleProperty("Type");
        public static readonly SampleProperty Position = new SampleProperty("Position");
        public static readonly SampleProperty InjectVolume = new SampleProperty("InjectVolume");
        public static readonly SampleProperty InstrumentMethodName = new SampleProperty("InstrumentMethodName");
        public static readonly SampleProperty ProcessingMethodName = new SampleProperty("ProcessingMethodName");
        public static readonly SampleProperty Status = new SampleProperty("Status");
        public static readonly SampleProperty InjectTime = new SampleProperty("InjectTime");
        public static readonly SampleProperty Weight = new SampleProperty("Weight");
        public static readonly SampleProperty DilutionFactor = new SampleProperty("DilutionFactor");
        public static readonly SampleProperty IstdAmount = new SampleProperty("IstdAmount");
        public static readonly SampleProperty Identification = new SampleProperty("Identification");
        public static readonly SampleProperty ReplicateId = new SampleProperty("ReplicateId");
        public static readonly SampleProperty Comment = new SampleProperty("Comment");
        public static readonly SampleProperty ConcentrationLevel = new SampleProperty("ConcentrationLevel");
        public static readonly SampleProperty SpikeGroup = new SampleProperty("SpikeGroup");
        public static readonly SampleProperty Guid = new SampleProperty("Guid");
        public static readonly SampleProperty NumberOfReinjections = new SampleProperty("NumberOfReinjections");

        public static readonly IDictionary<string, IField> PropertyFields = new Dictionary<string, IField>
        {
            { "Type", new Field("Type", "Type", "Injection type") },
            { "Position", new Field("Position", "Position", "Sampler position") },
            { "InjectVolume", new Field("InjectVolume", "Inj. Vol.", "Injection volume") },
            { "InstrumentMethodName", new Field("InstrumentMethodName", "Instrument Method", "Instrument method") },
            { "ProcessingMethodName", new Field("ProcessingMethodName", "Processing Method", "Processing method") },
            { "Status", new Field("Status", "Status", "Injection status") },
            { "InjectTime", new Field("InjectTime", "Inject Time", "Injection time") },
            { "Weight", new Field("Weight", "Weight", "Sample weight") },
            { "DilutionFactor", new Field("DilutionFactor", "Dil. Factor", "Dilution factor") },
            { "IstdAmount", new Field("IstdAmount", "ISTD Amount", "Internal standard amount") },
            { "Identification", new Field("Identification", "Identification", "Identification") },
            { "ReplicateId", new Field("ReplicateId", "Replicate ID", "Replicate ID") },
            { "Comment", new Field("Comment", "Comment", "Comment") },
            { "ConcentrationLevel", new Field("ConcentrationLevel", "Level", "Concentration level") },
            { "SpikeGroup", new Field("SpikeGroup", "Spike Group", "Spike group") },
            { "Guid", new Field("Guid", "Guid", "Injection GUID") },
            { "NumberOfReinjections", new Field("NumberOfReinjections", "Reinjections", "Number of reinjections") },
        };
    }

    public class Folder : DataItem
    {
        public Folder(string name) : base(name) { }
    }

    /// <summary>A mounted data vault: the root of its folders and sequences.</summary>
    public class DataVault : DataItem, IDataSource
    {
        private static readonly List<DataVault> s_Mounted = new List<DataVault>();

        public DataVault(string name, Uri url, DataSourceType type) : base(name)
        {
            Url = url;
            Type = type;
            Online = true;
        }

        public DataSourceType Type { get; private set; }

        /// <summary>False while the vault's database cannot be reached.</summary>
        public bool Online { get; set; }

        public static IEnumerable<DataVault> Mounted { get { lock (s_Mounted) return s_Mounted.ToList(); } }

        public static void Mount(DataVault vault) { lock (s_Mounted) { s_Mounted.RemoveAll(item => Matches(item.Url, vault.Url)); s_Mounted.Add(vault); } }
        public static void Unmount(DataVault vault) { lock (s_Mounted) s_Mounted.Remove(vault); }

        internal static bool Matches(Uri first, Uri second)
        {
            return string.Equals(first.ToString().TrimEnd('/'), second.ToString().TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class SpectraLibraryScreening
    {
        public List<LibraryReference> LibraryReferences { get; } = new List<LibraryReference>();
    }

    /// <summary>A processing method's reference to a spectral library; relative references name a library beside the method.</summary>
    public class LibraryReference
    {
        public Uri Url { get; set; }
    }

    public class InstrumentMethod : DataItem, IInstrumentMethod
    {
        public InstrumentMethod(string name) : base(name) { }
    }

    /// <summary>A file kept with a sequence; SetData reads its content.</summary>
    public class AssociatedFile : DataItem
    {
        public AssociatedFile(string name, bool isLink, string description) : base(name)
        {
            IsLink = isLink;
            Description = description;
        }

        public bool IsLink { get; private set; }
        public string Description { get; private set; }
        public byte[] Data { get; private set; }

        public void SetData(string path) { Data = File.ReadAllBytes(path); }

        protected override void CopyStateTo(DataItem copy)
        {
            ((AssociatedFile)copy).IsLink = IsLink;
            ((AssociatedFile)copy).Description = Description;
            ((AssociatedFile)copy).Data = Data;
        }
    }

    /// <summary>A stored injection query: its criteria, the preferred channel and the results' view layout.</summary>
    public class InjectionQueryDataItem : DataItem, IInjectionQueryDataItem
    {
        public InjectionQueryDataItem(string name) : base(name) { }

        public string ViewLayout { get; set; }
        public string PreferredChannel { get; set; }
        public string PreferredDataPresentationLayoutName { get; set; }
        public IInjectionQueryDataModel QuickSearch { get; set; }
        public IInjectionQueryDataModel ComputedCriteria { get; set; }

        public IDataPresentationLayout PreferredDataPresentationLayout
        {
            get { return DataPresentationLayouts.FirstOrDefault(layout => layout.Name == PreferredDataPresentationLayoutName); }
        }

        public IEnumerable<IDataPresentationLayout> DataPresentationLayouts { get { return Children.OfType<IDataPresentationLayout>(); } }
        public IEnumerable<Common.IReportDefinition> ReportDefinitions { get { return Children.OfType<Common.IReportDefinition>(); } }
    }

    /// <summary>Items moved to a vault's recycle bin live in its top folder of that name.</summary>
    public static class RecycleBin
    {
        public const string FolderName = "Recycle Bin";

        public static bool IsInRecycleBin(Uri itemUri)
        {
            if (itemUri == null)
                return false;
            var vault = DataVault.Mounted.FirstOrDefault(item => itemUri.ToString().StartsWith(item.Url.ToString().TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase));
            if (vault == null)
                return false;
            string rest = itemUri.ToString().Substring(vault.Url.ToString().TrimEnd('/').Length + 1);
            return string.Equals(Uri.UnescapeDataString(rest.Split('/')[0]), FolderName, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static partial class AccessCheck
    {
        /// <summary>The stand-in's user may read every vault that is mounted.</summary>
        public static bool HasAccess(IDataItem item)
        {
            return item != null && item.DataSource != null;
        }
    }

    /// <summary>
    /// Resolves chrom:// URIs to the items of the mounted vaults. A worker thread installs its own
    /// cache as Current; the static look-ups go through the mounted vaults either way.
    /// </summary>
    public class ItemCache : IDisposable
    {
        [ThreadStatic]
        private static ItemCache s_Current;
        private readonly Dictionary<string, IDataItem> m_Resolved = new Dictionary<string, IDataItem>(StringComparer.OrdinalIgnoreCase);

        public static ItemCache Current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        public static bool TryExists(Uri uri) { return Find(uri) != null; }

        public static IDataItem GetItem(Uri uri)
        {
            var item = Find(uri);
            if (item == null)
                throw new DataException(string.Format(CultureInfo.CurrentCulture, "The item {0} does not exist.", uri));
            return item;
        }

        public static bool TryGetItem(Uri uri, out IDataItem item)
        {
            item = Find(uri);
            return item != null;
        }

        public static bool TryGetItem<T>(Uri uri, out T item) where T : class, IDataItem
        {
            item = Find(uri) as T;
            return item != null;
        }

        /// <summary>The folder at the URI, creating the missing folders on the way.</summary>
        public static IDataItem GetOrCreateItem(Uri uri)
        {
            var item = Find(uri);
            if (item != null)
                return item;
            var parent = GetOrCreateItem(new Uri(uri.GetLeftPart(UriPartial.Path).TrimEnd('/').Substring(0, uri.GetLeftPart(UriPartial.Path).TrimEnd('/').LastIndexOf('/'))));
            var folder = new Folder(Uri.UnescapeDataString(uri.Segments.Last().TrimEnd('/')));
            folder.Parent = parent as IParentItem;
            return folder;
        }

        /// <summary>Drops the items this thread's cache has resolved.</summary>
        public static void Flush()
        {
            var current = Current;
            if (current != null)
                lock (current.m_Resolved)
                    current.m_Resolved.Clear();
        }

        private static IDataItem Find(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri)
                return null;
            var current = Current;
            IDataItem item;
            if (current != null)
                lock (current.m_Resolved)
                    if (current.m_Resolved.TryGetValue(uri.ToString(), out item) && !item.Deleted && Matches(item.Url, uri))
                        return item;
            item = Resolve(uri);
            if (item != null && current != null)
                lock (current.m_Resolved)
                    current.m_Resolved[uri.ToString()] = item;
            return item;
        }

        private static bool Matches(Uri itemUrl, Uri uri) { return itemUrl != null && DataVault.Matches(itemUrl, uri); }

        private static IDataItem Resolve(Uri uri)
        {
            string text = uri.GetLeftPart(UriPartial.Path).TrimEnd('/');
            foreach (var vault in DataVault.Mounted)
            {
                string root = vault.Url.ToString().TrimEnd('/');
                if (string.Equals(text, root, StringComparison.OrdinalIgnoreCase))
                    return vault;
                if (!text.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase))
                    continue;
                IDataItem item = vault;
                foreach (var segment in text.Substring(root.Length + 1).Split('/'))
                {
                    string name = Uri.UnescapeDataString(segment);
                    var parent = item as IParentItem;
                    item = parent == null ? null : parent.Children.FirstOrDefault(child => !child.Deleted && string.Equals(child.Name, name, StringComparison.CurrentCultureIgnoreCase));
                    if (item == null)
                        return null;
                }
                return item;
            }
            return null;
        }

        public void Dispose()
        {
            if (ReferenceEquals(s_Current, this))
                s_Current = null;
        }
    }

    /// <summary>Runs query criteria against the injections of a data vault, sequence by sequence.</summary>
    public class InjectionQuery
    {
        public IEnumerable<IInjection> Execute(IInjectionQueryDataModel quickSearch, IInjectionQueryDataModel computed, IDataSource dataVault, Func<bool> isCancelled)
        {
            var pending = new Stack<IDataItem>();
            pending.Push(dataVault);
            while (pending.Count > 0)
            {
                if (isCancelled != null && isCancelled())
                    yield break;
                var item = pending.Pop();
                var injection = item as IInjection;
                if (injection != null)
                {
                    if ((quickSearch == null || quickSearch.Matches(injection)) && (computed == null || computed.Matches(injection)))
                        yield return injection;
                    continue;
                }
                var parent = item as IParentItem;
                if (parent != null)
                    foreach (var child in parent.Children.Reverse())
                        if (!child.Deleted)
                            pending.Push(child);
            }
        }
    }
}

namespace Mivotor.Torrerix.Common.InjectionQuery
{
    using Mivotor.Torrerix.Data;

    public interface IInjectionQueryDataModel
    {
        bool Matches(IInjection injection);
    }

    /// <summary>
    /// Query criteria: conditions "field operator value" joined by "and"; the operators are
    /// = != &lt; &lt;= &gt; &gt;= and contains. A field is an injection property (Name, Type, Status,
    /// Position, InjectVolume, Comment ...), Sequence, Instrument, or an injection custom field's
    /// name. Numbers compare as numbers, anything else as text ignoring case. No conditions match
    /// every injection.
    /// </summary>
    public class InjectionQueryDataModel : IInjectionQueryDataModel
    {
        private static readonly string[] s_Operators = { "!=", "<=", ">=", "=", "<", ">", " contains " };
        private readonly List<Tuple<string, string, string>> m_Conditions = new List<Tuple<string, string, string>>();

        public static InjectionQueryDataModel Parse(string criteria)
        {
            var model = new InjectionQueryDataModel();
            if (string.IsNullOrWhiteSpace(criteria))
                return model;
            foreach (var condition in System.Text.RegularExpressions.Regex.Split(criteria, @"\s+and\s+", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                string found = null;
                int index = -1;
                foreach (var op in s_Operators)
                {
                    int at = condition.IndexOf(op, StringComparison.OrdinalIgnoreCase);
                    if (at > 0 && (index < 0 || at < index))
                    {
                        index = at;
                        found = op;
                    }
                }
                if (found == null)
                    throw new FormatException(string.Format(CultureInfo.CurrentCulture, "The condition '{0}' has no operator (= != < <= > >= contains).", condition));
                model.m_Conditions.Add(Tuple.Create(condition.Substring(0, index).Trim(), found.Trim().ToLowerInvariant(),
                    condition.Substring(index + found.Length).Trim().Trim('"', '\'')));
            }
            return model;
        }

        public bool Matches(IInjection injection)
        {
            return m_Conditions.All(condition => Compare(ValueOf(injection, condition.Item1), condition.Item2, condition.Item3));
        }

        private static string ValueOf(IInjection injection, string field)
        {
            if (string.Equals(field, "Sequence", StringComparison.OrdinalIgnoreCase))
                return injection.Sequence == null ? null : injection.Sequence.Name;
            if (string.Equals(field, "Instrument", StringComparison.OrdinalIgnoreCase))
                return injection.AuditTrail != null && !string.IsNullOrEmpty(injection.AuditTrail.Instrument) ? injection.AuditTrail.Instrument
                    : injection.Sequence == null ? null : injection.Sequence.Instrument;
            var property = typeof(IInjection).GetProperty(field, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                ?? typeof(IDataItem).GetProperty(field, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (property != null)
            {
                var value = property.GetValue(injection);
                var typed = value as IValue;
                if (typed is NumericValue)
                    return ((NumericValue)typed).Value.HasValue ? ((NumericValue)typed).Value.Value.ToString(CultureInfo.InvariantCulture) : null;
                return typed != null ? typed.BindingValue : value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (injection.CustomFieldValues != null)
                foreach (var customValue in injection.CustomFieldValues)
                    if (string.Equals(customValue.CustomField.ShortName, field, StringComparison.OrdinalIgnoreCase))
                        return customValue.Value.BindingValue;
            throw new FormatException(string.Format(CultureInfo.CurrentCulture, "The injection has no field '{0}'.", field));
        }

        private static bool Compare(string actual, string op, string expected)
        {
            if (op == "contains")
                return actual != null && actual.IndexOf(expected, StringComparison.CurrentCultureIgnoreCase) >= 0;
            double left, right;
            int order = actual != null && double.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out left) &&
                        double.TryParse(expected, NumberStyles.Float, CultureInfo.InvariantCulture, out right)
                ? left.CompareTo(right)
                : string.Compare(actual ?? string.Empty, expected, StringComparison.CurrentCultureIgnoreCase);
            switch (op)
            {
                case "=": return order == 0;
                case "!=": return order != 0;
                case "<": return order < 0;
                case "<=": return order <= 0;
                case ">": return order > 0;
                default: return order >= 0;
            }
        }

        public override string ToString()
        {
            return string.Join(" and ", m_Conditions.Select(condition => condition.Item1 + " " + condition.Item2 + " " + condition.Item3));
        }
    }
}

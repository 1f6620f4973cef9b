// Stand-in for the platform's data layer: in-memory data items (an injection, a sequence) that keep
// the values set on them. Versioning, locking, copying and storage are not stood in for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using Mivotor.Torrerix.Common.DataTypes;

namespace Mivotor.Torrerix.Data
{
    public abstract partial class DataItem : IParentItem
    {
        private readonly ChildCollection m_Children = new ChildCollection();
        private IParentItem m_Parent;
        private Uri m_Url;

        protected DataItem(string name)
        {
            Name = name;
            Id = System.Guid.NewGuid();
        }

        public string Name { get; set; }
        public Guid Id { get; }

        /// <summary>Setting the parent adds the item to the parent's children (when it is a DataItem).</summary>
        public IParentItem Parent
        {
            get { return m_Parent; }
            set
            {
                (m_Parent as DataItem)?.m_Children.Remove(this);
                m_Parent = value;
                (m_Parent as DataItem)?.m_Children.Add(this);
            }
        }

        /// <summary>
        /// The item's own URL when set, else the parent's URL with the name appended; an item in no
        /// vault yet (just created) has a transient URL in the host's unsaved space.
        /// </summary>
        public Uri Url
        {
            get
            {
                if (m_Url == null && m_Parent == null)
                    return new Uri("chrom://localhost/~unsaved/" + Id.ToString("N") + "/" + Uri.EscapeDataString(Name ?? string.Empty));
                if (m_Url != null || m_Parent.Url == null)
                    return m_Url;
                string parentUrl = m_Parent.Url.ToString().TrimEnd('/') + "/";
                return new Uri(new Uri(parentUrl), Uri.EscapeDataString(Name ?? string.Empty));
            }
            set { m_Url = value; }
        }

        /// <summary>An open transaction marks the item as holding unsaved changes.</summary>
        public Transaction Transaction { get; set; }
        public bool ChangedExternally { get; set; }
        public bool HasChangedExternally() { return ChangedExternally; }

        public IChildCollection Children { get { return m_Children; } }
        public bool ChildrenLoaded { get { return true; } }
        public IEnumerable<Type> ChildTypes { get { return new Type[0]; } }
        public IEnumerable<Type> ParentTypes { get { return new Type[0]; } }
        public void LoadData(bool bulkLoad) { }
        public bool Deleted { get; private set; }
        public void Delete() { Deleted = true; Parent = null; }

        public IEnumerable<ICm6HistoryEntry> Cm6History { get { return new ICm6HistoryEntry[0]; } }
        public IItemList ContainingList { get { return GetContainingList(); } }
        public bool Copied { get; private set; }
        public Guid CopiedId { get; private set; }
        public ITransactionLogEntry CreationLogEntry { get { return null; } }
        public Version CurrentTypeVersion { get { return new Version(1, 0); } }
        public Version MinimumTypeVersion { get { return new Version(1, 0); } }
        public IDataSource DataSource { get { return FindDataSource(); } }
        public string Extension { get { return string.Empty; } }
        public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType) { return new ParentChildRelationType[0]; }
        public IDataItem GetCurrentVersion() { return this; }
        public IRawDataStatistic GetRawDataStatistic() { return null; }
        public IDataItem GetVersion(int versionNumber) { return versionNumber == VersionNumber ? this : null; }
        public bool HasVersioningAncestor { get { return false; } }
        public IDataSourceHost Host { get { return null; } }
        public bool Inserted { get { return false; } }
        public bool IsCurrentVersion { get { return true; } }
        public bool IsTypeVersioned { get { return false; } }
        public System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail { get { return new List<IItemAuditTrailEntry>().AsReadOnly(); } }
        public ITransactionLogEntry LastUpdateLogEntry { get { return null; } }
        public ILockStatus LockStatus { get { return null; } }
        public bool Locked { get { return false; } }
        public ParentChildRelationType ParentRelation { get { return m_Parent == null ? ParentChildRelationType.None : ParentChildRelationType.Child; } }
        public IRedirectInfo RedirectInfo { get { return null; } }
        public ILockableItem TopLockingItem { get { return null; } }
        public ITransactionLockStatus TransactionLockStatus { get { return null; } }
        public ITransactionLogEntry VersionCreationLogEntry { get { return null; } }
        public System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList { get { return new List<IDataItemVersionInfo>().AsReadOnly(); } }
        public ITransactionLogEntry VersionInvalidationLogEntry { get { return null; } }
        public int VersionNumber { get { return 1; } }
        public long VersionTransactionNumber { get { return 0; } }

        public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback) { return CopyItem(parent, name, copyChild, options, progressCallback); }
        public IDataItem CopyTo(IParentItem parent, string name) { return CopyTo(parent, name, null, CopyOptions.None, null); }
        public IDataItem CopyTo(IParentItem parent, CopyOptions options) { return CopyTo(parent, Name, null, options, null); }
        public IDataItem CopyTo(IParentItem parent) { return CopyTo(parent, Name, null, CopyOptions.None, null); }

        public event EventHandler<DataItemCommittedEventArgs> Committed;
        public event EventHandler<DataItemCommittingEventArgs> Committing;
        public event EventHandler<DisposeEventArgs> DataDisposed;
        public event EventHandler<DisposeEventArgs> DataDisposing;
        public event EventHandler<DataItemRolledBackEventArgs> RolledBack;
        public event EventHandler<DisposeEventArgs> ChildrenDisposed;
        public event EventHandler<DisposeEventArgs> ChildrenDisposing;
        public event PropertyChangedEventHandler PropertyChanged;

        private class ChildCollection : IChildCollection
        {
            private readonly List<IDataItem> m_Items = new List<IDataItem>();
            public int Count { get { return m_Items.Count; } }
            public IEnumerable<ISpectraLibrary> SpectraLibraries { get { return System.Linq.Enumerable.OfType<ISpectraLibrary>(m_Items); } }
            public void Add(IDataItem item) { m_Items.Add(item); }
            public void Remove(IDataItem item) { m_Items.Remove(item); }
            public IEnumerator<IDataItem> GetEnumerator() { return m_Items.GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }

    /// <summary>An injection held in memory; its fields keep what is set on them.</summary>
    public partial class Injection : DataItem, IInjection
    {
        public Injection() : this(string.Empty) { }
        public Injection(string name) : base(name) { }

        public IAuditTrail AuditTrail { get { return m_AuditTrail; } }
        public NumericValue AutoDilutionRatio { get; set; } = new NumericValue();
        public StringValue Category { get; set; } = new StringValue();
        public StringValue Comment { get; set; } = new StringValue();
        public StringValue ConcentrationLevel { get; set; } = new StringValue();
        public ICustomFieldValueCollection CustomFieldValues { get { return CustomFieldValueStore; } }
        public NumericValue DilutionFactor { get; set; } = new NumericValue();
        public StringValue Guid { get; set; } = new StringValue();
        public bool HasRawData() { return false; }
        public StringValue Identification { get; set; } = new StringValue();
        public DateTimeOffsetValue InjectTime { get; set; } = new DateTimeOffsetValue();
        public NumericValue InjectVolume { get; set; } = new NumericValue();
        public IInstrumentMethod InstrumentMethod { get { return FindMethod<IInstrumentMethod>(InstrumentMethodName) ?? m_AssignedInstrumentMethod; } set { m_AssignedInstrumentMethod = value; InstrumentMethodName = new StringValue(value == null ? string.Empty : value.Name); } }
        public StringValue InstrumentMethodName { get; set; } = new StringValue();
        public bool IsRetentionTimeStandard { get; set; }
        public NumericValue IstdAmount { get; set; } = new NumericValue();
        public IMSRawItemList MSRawItems { get { return null; } }
        public NumericValue NumberOfReinjections { get; set; } = new NumericValue();
        public StringValue Position { get; set; } = new StringValue();
        public IProcessingMethod ProcessingMethod { get { return FindMethod<IProcessingMethod>(ProcessingMethodName) ?? m_AssignedProcessingMethod; } set { m_AssignedProcessingMethod = value; ProcessingMethodName = new StringValue(value == null ? string.Empty : value.Name); } }
        public StringValue ProcessingMethodName { get; set; } = new StringValue();
        public StringValue ReplicateId { get; set; } = new StringValue();
        public ISignalList Signals { get; set; }
        public ITransactionLogEntry SingleInjectionLockLogEntry { get { return null; } }
        public bool SingleInjectionLocked { get; set; }
        public ISpectralFieldList SpectralFields { get { return m_SpectralFields; } }
        public StringValue SpikeGroup { get; set; } = new StringValue();
        public NumericValue Status { get; set; } = new NumericValue();
        public NumericValue Type { get; set; } = new NumericValue();
        public NumericValue Weight { get; set; } = new NumericValue();
        public ISequence Sequence { get { return Parent as ISequence; } }

        public int RelativeId
        {
            get
            {
                int index = 0;
                if (Parent != null)
                    foreach (IDataItem child in Parent.Children)
                    {
                        if (child == this) return index;
                        index++;
                    }
                return -1;
            }
        }

    }

    /// <summary>A sequence held in memory; its injections are the injection children.</summary>
    public partial class Sequence : DataItem, ISequence
    {
        public Sequence(string name) : base(name) { }

        public IInjectionList Injections { get { return m_Injections ?? (m_Injections = new InjectionList(this)); } }
    }
}

// Stand-in for the platform's data layer: the data item, parent item and injection contracts, as
// the parts call and implement them (009's DummyInjection implements IInjection in full).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;
using Mivotor.Torrerix.Common.DataTypes;

namespace Mivotor.Torrerix.Data
{
    public interface IDataItem : INotifyPropertyChanged
    {
        IEnumerable<ICm6HistoryEntry> Cm6History { get; }
        event EventHandler<DataItemCommittedEventArgs> Committed;
        event EventHandler<DataItemCommittingEventArgs> Committing;
        IItemList ContainingList { get; }
        bool Copied { get; }
        Guid CopiedId { get; }
        IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback);
        IDataItem CopyTo(IParentItem parent, string name);
        IDataItem CopyTo(IParentItem parent, CopyOptions options);
        IDataItem CopyTo(IParentItem parent);
        ITransactionLogEntry CreationLogEntry { get; }
        Version CurrentTypeVersion { get; }
        event EventHandler<DisposeEventArgs> DataDisposed;
        event EventHandler<DisposeEventArgs> DataDisposing;
        IDataSource DataSource { get; }
        void Delete();
        bool Deleted { get; }
        string Extension { get; }
        IEnumerable<ParentChildRelationType> GetChildRelations(Type childType);
        IDataItem GetCurrentVersion();
        IRawDataStatistic GetRawDataStatistic();
        IDataItem GetVersion(int versionNumber);
        bool HasChangedExternally();
        bool HasVersioningAncestor { get; }
        IDataSourceHost Host { get; }
        Guid Id { get; }
        bool Inserted { get; }
        bool IsCurrentVersion { get; }
        bool IsTypeVersioned { get; }
        System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail { get; }
        ITransactionLogEntry LastUpdateLogEntry { get; }
        ILockStatus LockStatus { get; }
        bool Locked { get; }
        Version MinimumTypeVersion { get; }
        string Name { get; set; }
        IParentItem Parent { get; set; }
        ParentChildRelationType ParentRelation { get; }
        IEnumerable<Type> ParentTypes { get; }
        IRedirectInfo RedirectInfo { get; }
        event EventHandler<DataItemRolledBackEventArgs> RolledBack;
        ILockableItem TopLockingItem { get; }
        Transaction Transaction { get; }
        ITransactionLockStatus TransactionLockStatus { get; }
        Uri Url { get; }
        ITransactionLogEntry VersionCreationLogEntry { get; }
        System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList { get; }
        ITransactionLogEntry VersionInvalidationLogEntry { get; }
        int VersionNumber { get; }
        long VersionTransactionNumber { get; }
    }

    public interface IParentItem : IDataItem
    {
        bool ChildrenLoaded { get; }
        IEnumerable<Type> ChildTypes { get; }
        IChildCollection Children { get; }
        event EventHandler<DisposeEventArgs> ChildrenDisposed;
        event EventHandler<DisposeEventArgs> ChildrenDisposing;
    }

    public interface IOrderedItem : IDataItem
    {
        int RelativeId { get; }
    }

    public interface IInjection : IParentItem, IOrderedItem
    {
        IAuditTrail AuditTrail { get; }
        NumericValue AutoDilutionRatio { get; set; }
        StringValue Category { get; set; }
        StringValue Comment { get; set; }
        StringValue ConcentrationLevel { get; set; }
        ICustomFieldValueCollection CustomFieldValues { get; }
        NumericValue DilutionFactor { get; set; }
        StringValue Guid { get; set; }
        bool HasRawData();
        StringValue Identification { get; set; }
        DateTimeOffsetValue InjectTime { get; set; }
        NumericValue InjectVolume { get; set; }
        IInstrumentMethod InstrumentMethod { get; set; }
        StringValue InstrumentMethodName { get; set; }
        bool IsRetentionTimeStandard { get; set; }
        NumericValue IstdAmount { get; set; }
        IMSRawItemList MSRawItems { get; }
        NumericValue NumberOfReinjections { get; set; }
        StringValue Position { get; set; }
        IProcessingMethod ProcessingMethod { get; set; }
        StringValue ProcessingMethodName { get; set; }
        StringValue ReplicateId { get; set; }
        ISignalList Signals { get; }
        ITransactionLogEntry SingleInjectionLockLogEntry { get; }
        bool SingleInjectionLocked { get; set; }
        ISpectralFieldList SpectralFields { get; }
        StringValue SpikeGroup { get; set; }
        NumericValue Status { get; set; }
        NumericValue Type { get; set; }
        NumericValue Weight { get; set; }
        ISequence Sequence { get; }
        /// <summary>Reads the injection's data; bulkLoad reads its sequence's other injections with it.</summary>
        void LoadData(bool bulkLoad);
    }

    public partial interface ISequence : IParentItem { }
    public interface IPeak : IDataItem
    {
        IComponent AssignedComponent { get; }
        IChromatogram Chromatogram { get; }
    }
    public partial interface IInstrumentMethod : IDataItem { }
    public partial interface IProcessingMethod : IDataItem
    {
        IComponentList Components { get; }
    }
    public partial interface ISpectraLibrary : IDataItem { }
    public partial interface IDataPresentationLayout : IDataItem { }

    /// <summary>The children of a parent item.</summary>
    public partial interface IChildCollection : IEnumerable<IDataItem>
    {
        int Count { get; }
    }

    // Types the contracts above only name; the parts pass them through without reading them.
    public partial interface IAuditTrail { }
    public partial interface ICustomFieldValueCollection { }
    public interface IMSRawItemList { }
    public partial interface ISignalList : IEnumerable<ISignal>
    {
        bool TryGetValue(string name, out ISignal signal);
        int Count { get; }
    }
    public partial interface ISpectralFieldList { }
    public interface ITransactionLogEntry { }
    public interface ICm6HistoryEntry { }
    public interface IItemList { }
    public partial interface IDataSource
    {
        Configuration.DataSourceType Type { get; }
    }
    public interface IRawDataStatistic { }
    public interface IDataSourceHost { }
    public interface IItemAuditTrailEntry { }
    public interface ILockStatus { }
    public interface IRedirectInfo { }
    public partial interface ILockableItem { }
    public interface ITransactionLockStatus { }
    public interface IDataItemVersionInfo { }
    public enum ItemOperation { Create, Modify, Delete }
    public enum ParentChildRelationType { None, Child }
    public enum ItemReloadOptions { None }
    [Flags] public enum CopyOptions { None = 0, MarkCopy = 1 }
    public delegate bool CopyProgressCallback(IDataItem item);
    public delegate bool PairPredicate<T>(T first, T second);
    public class DataItemCommittedEventArgs : EventArgs { }
    public class DataItemCommittingEventArgs : EventArgs { }
    public class DataItemRolledBackEventArgs : EventArgs { }
    public class DisposeEventArgs : EventArgs { }
}

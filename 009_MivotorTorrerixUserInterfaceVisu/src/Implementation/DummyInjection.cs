/*
 * Presents an IInjection built from a processing method, an instrument method and a spectra
 * library, without being stored anywhere itself. The constructor creates a fresh Injection, and
 * most queries are forwarded to it. The method references, their names, Parent and Url come from
 * the constructor arguments instead. Most setters accept and discard their value, the
 * processing-method pair throws, and events ignore subscriptions. Copying, deleting, reloading,
 * reverting and resurrecting all throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Transactions;

using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation
{
  class DummyInjection : IInjection
  {
    /// <summary>
    /// Kept exactly as passed to the constructor and returned unchanged by the matching getters;
    /// any of the three may be null.
    /// </summary>
    private IProcessingMethod m_ProcessingMethod;
    private IInstrumentMethod m_InstrumentMethod;
    private ISpectraLibrary m_SpectraLibrary;

    /// <summary>
    /// Each name holder is always a non-null StringValue; its Value is only set when the matching
    /// source was passed in.
    /// </summary>
    private StringValue m_ProcessingMethodName;
    private StringValue m_InstrumentMethodName;
    private StringValue m_SpectraLibraryName;

    /// <summary>
    /// Taken from the last non-null source in the order processing method, instrument method,
    /// spectra library; null when all three are null.
    /// </summary>
    private IParentItem m_Parent;
    /// <summary>
    /// Stays null when no parent was found, so Url then returns null.
    /// </summary>
    private Uri m_Uri;

    /// <summary>
    /// Fresh Injection created by this object; it backs every member that is not served by the
    /// fields above.
    /// </summary>
    private IInjection m_Injection;

    /// <summary>
    /// Each source is checked for null in turn before its Name and Parent are read, so any
    /// combination of null arguments is accepted.
    /// </summary>
    public DummyInjection(IProcessingMethod processingMethod, IInstrumentMethod instrumentMethod, ISpectraLibrary spectraLibrary)
    {
      m_Injection = new Injection();
      m_ProcessingMethod = processingMethod;
      m_InstrumentMethod = instrumentMethod;
      m_SpectraLibrary = spectraLibrary;
      m_ProcessingMethodName = new StringValue();

      if (m_ProcessingMethod != null)
      {
        m_ProcessingMethodName.Value = m_ProcessingMethod.Name;
        // Overwritten by the instrument method or spectra library below if they are given, so the
        // processing method's parent only survives when it is the only source. For example, with a
        // processing method and a spectra library, Parent becomes the spectra library's parent.
        m_Parent = m_ProcessingMethod.Parent;
      }

      m_InstrumentMethodName = new StringValue();

      if (m_InstrumentMethod != null)
      {
        m_InstrumentMethodName.Value = m_InstrumentMethod.Name;
        m_Parent = m_InstrumentMethod.Parent;
      }

      m_SpectraLibraryName = new StringValue();

      if (m_SpectraLibrary != null)
      {
        m_SpectraLibraryName.Value = m_SpectraLibrary.Name;
        m_Parent = m_SpectraLibrary.Parent;
      }

      // Resolves the wrapped injection's Name against the parent's Url with the standard Uri(Uri,
      // string) constructor, so this Url is fixed at construction.
      if (m_Parent != null)
        m_Uri = new Uri(m_Parent.Url, m_Injection.Name);
    }

    #region IInjection Members

    public IAuditTrail AuditTrail
    {
      get { return m_Injection.AuditTrail; }
    }

    public NumericValue AutoDilutionRatio
    {
      get { return m_Injection.AutoDilutionRatio; }
      // The setter discards the value, so reading the property afterwards still returns the
      // wrapped injection's value.
      set { }
    }

    public StringValue Category
    {
      get { return m_Injection.Category; }
      set { }
    }

    public StringValue Comment
    {
      get { return m_Injection.Comment; }
      set { }
    }

    public StringValue ConcentrationLevel
    {
      get { return m_Injection.ConcentrationLevel; }
      set { }
    }

    public ICustomFieldValueCollection CustomFieldValues
    {
      get { return m_Injection.CustomFieldValues; }
    }

    public bool ChildrenLoaded
    {
      get { return m_Injection.ChildrenLoaded; }
    }

    public NumericValue DilutionFactor
    {
      get { return m_Injection.DilutionFactor; }
      set { }
    }

    public StringValue Guid
    {
      get { return m_Injection.Guid; }
      set { }
    }

    public bool HasRawData()
    {
      return m_Injection.HasRawData();
    }

    public StringValue Identification
    {
      get { return m_Injection.Identification; }
      set { }
    }

    public DateTimeOffsetValue InjectTime
    {
      get { return m_Injection.InjectTime; }
      set { }
    }

    public NumericValue InjectVolume
    {
      get { return m_Injection.InjectVolume; }
      set { }
    }

    public IInstrumentMethod InstrumentMethod
    {
      get
      {
        // Returns the constructor argument, not anything from the wrapped injection; the setter
        // below discards its value.
        return m_InstrumentMethod;
      }
      set
      {
      }
    }

    public StringValue InstrumentMethodName
    {
      get
      {
        // Filled once in the constructor from the instrument method's Name.
        return m_InstrumentMethodName;
      }
      set
      {
      }
    }

    public bool IsRetentionTimeStandard
    {
      get { return m_Injection.IsRetentionTimeStandard; }
      set { }
    }

    public NumericValue IstdAmount
    {
      get { return m_Injection.IstdAmount; }
      set { }
    }

    public IMSRawItemList MSRawItems
    {
      get { return m_Injection.MSRawItems; }
    }

    public NumericValue NumberOfReinjections
    {
      get { return m_Injection.NumberOfReinjections; }
      set { }
    }

    public StringValue Position
    {
      get { return m_Injection.Position; }
      set { }
    }

    public IProcessingMethod ProcessingMethod
    {
      get
      {
        // Unlike InstrumentMethod, assigning this property throws instead of being ignored.
        return m_ProcessingMethod;
      }
      set
      {
        throw new NotImplementedException();
      }
    }

    public StringValue ProcessingMethodName
    {
      get
      {
        // Assigning this property also throws, while reading returns the name captured in the
        // constructor.
        return m_ProcessingMethodName;
      }
      set
      {
        throw new NotImplementedException();
      }
    }

    public StringValue ReplicateId
    {
      get { return m_Injection.ReplicateId; }
      set { }
    }

    /// <summary>
    /// Does nothing, so the wrapped injection's acquisition state is left unchanged.
    /// </summary>
    public void ResetAcquisitionState(bool implicitUpdate = false)
    {

    }

    public ISignalList Signals
    {
      get { return m_Injection.Signals; }
    }

    public ITransactionLogEntry SingleInjectionLockLogEntry
    {
      get { return m_Injection.SingleInjectionLockLogEntry; }
    }

    public bool SingleInjectionLocked
    {
      get { return m_Injection.SingleInjectionLocked; }
      set { }
    }

    public ISpectralFieldList SpectralFields
    {
      get { return m_Injection.SpectralFields; }
    }

    public StringValue SpikeGroup
    {
      get { return m_Injection.SpikeGroup; }
      set { }
    }

    public NumericValue Status
    {
      get { return m_Injection.Status; }
      set { }
    }

    public NumericValue Type
    {
      get { return m_Injection.Type; }
      set { }
    }

    public NumericValue Weight
    {
      get { return m_Injection.Weight; }
      set { }
    }

    /// <summary>
    /// Does nothing; Parent keeps the value chosen in the constructor.
    /// </summary>
    public void MoveTo(int index, IParentItem parent, bool skipTypeChecks = false)
    {

    }

    #endregion

    #region IOrderedItem Members

    public int RelativeId
    {
      get { return m_Injection.RelativeId; }
    }

    #endregion

    /// <summary>
    /// Does nothing; AuditTrail and ItemAuditTrail keep reporting the wrapped injection's entries.
    /// </summary>
    public void AddAuditTrailEntry(ItemOperation operation, string description)
    {

    }

    #region IDataItem Members

    public IEnumerable<ICm6HistoryEntry> Cm6History
    {
      get { return m_Injection.Cm6History; }
    }

    /// <summary>
    /// Subscriptions are discarded, so handlers attached here are never called.
    /// </summary>
    event EventHandler<DataItemCommittedEventArgs> IDataItem.Committed
    {
      add { }
      remove { }
    }

    event EventHandler<DataItemCommittingEventArgs> IDataItem.Committing
    {
      add { }
      remove { }
    }

    public IItemList ContainingList
    {
      get { return m_Injection.ContainingList; }
    }

    public bool Copied
    {
      get { return m_Injection.Copied; }
    }

    public Guid CopiedId
    {
      get { return m_Injection.CopiedId; }
    }

    /// <summary>
    /// Every CopyTo overload throws NotImplementedException whatever the arguments.
    /// </summary>
    public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, string name)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent, CopyOptions options)
    {
      throw new NotImplementedException();
    }

    public IDataItem CopyTo(IParentItem parent)
    {
      throw new NotImplementedException();
    }

    public ITransactionLogEntry CreationLogEntry
    {
      get { return m_Injection.CreationLogEntry; }
    }

    public Version CurrentTypeVersion
    {
      get { return m_Injection.CurrentTypeVersion; }
    }

    event EventHandler<DisposeEventArgs> IDataItem.DataDisposed
    {
      add { }
      remove { }
    }

    event EventHandler<DisposeEventArgs> IDataItem.DataDisposing
    {
      add { }
      remove { }
    }

    public IDataSource DataSource
    {
      get { return m_Injection.DataSource; }
    }

    /// <summary>
    /// Throws, so Deleted keeps reporting the wrapped injection's state.
    /// </summary>
    public void Delete()
    {
      throw new NotImplementedException();
    }

    public bool Deleted
    {
      get { return m_Injection.Deleted; }
    }

    public string Extension
    {
      get { return m_Injection.Extension; }
    }

    public void ForceChanged()
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Queries such as child relations, versions and raw-data statistics pass straight through to
    /// the wrapped injection.
    /// </summary>
    public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
    {
      return m_Injection.GetChildRelations(childType);
    }

    public IDataItem GetCurrentVersion()
    {
      return m_Injection.GetCurrentVersion();
    }

    public IRawDataStatistic GetRawDataStatistic()
    {
      return m_Injection.GetRawDataStatistic();
    }

    public IDataItem GetVersion(int versionNumber)
    {
      return m_Injection.GetVersion(versionNumber);
    }

    public bool HasChangedExternally()
    {
      return m_Injection.HasChangedExternally();
    }

    public bool HasVersioningAncestor
    {
      get { return m_Injection.HasVersioningAncestor; }
    }

    public IDataSourceHost Host
    {
      get { return m_Injection.Host; }
    }

    public Guid Id
    {
      get { return m_Injection.Id; }
    }

    public bool Inserted
    {
      get { return m_Injection.Inserted; }
    }

    public bool IsCurrentVersion
    {
      get { return m_Injection.IsCurrentVersion; }
    }

    public bool IsTypeVersioned
    {
      get { return m_Injection.IsTypeVersioned; }
    }

    public System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
    {
      get { return m_Injection.ItemAuditTrail; }
    }

    public ITransactionLogEntry LastUpdateLogEntry
    {
      get { return m_Injection.LastUpdateLogEntry; }
    }

    /// <summary>
    /// Forwards to the wrapped injection.
    /// </summary>
    public void LoadData(bool bulkLoad)
    {
      m_Injection.LoadData(bulkLoad);
    }

    public ILockStatus LockStatus
    {
      get { return m_Injection.LockStatus; }
    }

    public bool Locked
    {
      get { return m_Injection.Locked; }
    }

    public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
    {
      throw new NotImplementedException();
    }

    public IDataItem MakeCurrentVersion()
    {
      throw new NotImplementedException();
    }

    public Version MinimumTypeVersion
    {
      get { return m_Injection.MinimumTypeVersion; }
    }

    public string Name
    {
      get
      {
        // The same Name is used in the constructor to build Url; the setter discards assignments.
        return m_Injection.Name;
      }
      set
      {
      }
    }

    public IParentItem Parent
    {
      get
      {
        // Returns the parent chosen in the constructor, not the wrapped injection's Parent.
        return m_Parent;
      }
      set
      {
      }
    }

    public ParentChildRelationType ParentRelation
    {
      get { return m_Injection.ParentRelation; }
    }

    public IEnumerable<Type> ParentTypes
    {
      get { return m_Injection.ParentTypes; }
    }

    public IRedirectInfo RedirectInfo
    {
      get { return m_Injection.RedirectInfo; }
    }

    public bool Reload(ItemReloadOptions options)
    {
      throw new NotImplementedException();
    }

    public bool Reload()
    {
      throw new NotImplementedException();
    }

    public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
    {
      throw new NotImplementedException();
    }

    public void Revert(int versionNumber)
    {
      throw new NotImplementedException();
    }

    event EventHandler<DataItemRolledBackEventArgs> IDataItem.RolledBack
    {
      add { }
      remove { }
    }

    public ISequence Sequence
    {
      // Always null here; it does not ask the wrapped injection.
      get { return null; }
    }

    public ILockableItem TopLockingItem
    {
      get { return m_Injection.TopLockingItem; }
    }

    public Transaction Transaction
    {
      get { return m_Injection.Transaction; }
    }

    public ITransactionLockStatus TransactionLockStatus
    {
      get { return m_Injection.TransactionLockStatus; }
    }

    public bool TypeHasUrlLimit
    {
      // Always true, independent of the wrapped injection.
      get { return true; }
    }

    public void UpdateFrom(IDataItem item)
    {
      throw new NotImplementedException();
    }

    public Uri Url
    {
      // Null when all three constructor sources were null.
      get { return m_Uri; }
    }

    public ITransactionLogEntry VersionCreationLogEntry
    {
      get { return m_Injection.VersionCreationLogEntry; }
    }

    public System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
    {
      get { return m_Injection.VersionInfoList; }
    }

    public ITransactionLogEntry VersionInvalidationLogEntry
    {
      get { return m_Injection.VersionInvalidationLogEntry; }
    }

    public int VersionNumber
    {
      get { return m_Injection.VersionNumber; }
    }

    public long VersionTransactionNumber
    {
      get { return m_Injection.VersionTransactionNumber; }
    }

    #endregion

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Subscriptions are discarded, so property-change notifications never reach handlers.
    /// </summary>
    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
      add { }
      remove { }
    }

    #endregion

    #region IParentItem Members

    public IEnumerable<Type> ChildTypes
    {
      get { return m_Injection.ChildTypes; }
    }

    /// <summary>
    /// Children and ChildTypes come from the wrapped injection, not from the sources passed to the
    /// constructor.
    /// </summary>
    public IChildCollection Children
    {
      get { return m_Injection.Children; }
    }

    event EventHandler<DisposeEventArgs> IParentItem.ChildrenDisposed
    {
      add { }
      remove { }
    }

    event EventHandler<DisposeEventArgs> IParentItem.ChildrenDisposing
    {
      add { }
      remove { }
    }

    /// <summary>
    /// Both ResurrectChildItem overloads throw NotImplementedException.
    /// </summary>
    public IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
    {
      throw new NotImplementedException();
    }

    public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
    {
      throw new NotImplementedException();
    }

    #endregion
  }
}

/*
 * Builds a serializable snapshot of an injection for the injection query view, copying its values
 * into plain properties so the view can show, sort and cache rows without holding the live item.
 * TryCreateFromInjection is the only member that constructs one. It fills every snapshot property,
 * then attaches a private InjectionProxy that implements IInjection by reading a few values back
 * from the snapshot, and it reports any failure by returning false instead of throwing.
 * GetRealInjection goes the other way, looking the live injection up in ItemCache by the
 * snapshot's Url. Equals and GetHashCode are also keyed on Url, so two snapshots of the same
 * injection count as one in dictionaries and sets.
 */
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Functionality.DataItemUtilities;
using Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	/// <summary>
	/// In the debugger a snapshot shows as its Position, a dash and its Name. For example, Position
	/// "RA1" and Name "Blank" display as "RA1 - Blank".
	/// </summary>
	[DebuggerDisplay("{Position} - {Name}")]
	[Serializable]
	public class InjectionQueryResultItem
	{
		#region Nested class:
		/// <summary>
		/// Lightweight IInjection handed out through InjectionItem, so code that expects an
		/// injection can be given a query row. Id, Name, Status, Type and Url are read from the
		/// owning snapshot each time they are asked for. DataSource is a DataSourceProxy built once
		/// in the constructor, and TypeHasUrlLimit is the constant true. The proxy keeps no
		/// reference to the injection it was built from, only the data source type copied into its
		/// DataSourceProxy.
		/// </summary>
		private class InjectionProxy : IInjection
		{
			/// <summary>
			/// The injection must be non-null, because its DataSource is read at once. When that
			/// DataSource is null, no proxy is made and this object's DataSource stays null, so
			/// callers must check for null before reading DataSource.Type.
			/// </summary>
			public InjectionProxy(IInjection injection,
				InjectionQueryResultItem resultItem)
			{
				if (injection.DataSource != null)
				{
					// Only the data source's Type is carried over, which is enough for code that
					// asks proxy.DataSource.Type without needing a connection to the real source.
					DataSource = new DataSourceProxy(injection.DataSource);
				}

				ResultItem = resultItem;
			}

			/// <summary>
			/// Back-reference to the snapshot that owns this proxy. The getters below read it on
			/// every call, so they reflect the snapshot's current values rather than values frozen
			/// when the proxy was built.
			/// </summary>
			private InjectionQueryResultItem ResultItem { get; set; }

			#region Copied from Injection class.
			public IAuditTrail AuditTrail
			{
				get { throw new NotImplementedException(); }
			}

			public NumericValue AutoDilutionRatio
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue Category
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue Comment
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue ConcentrationLevel
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public ICustomFieldValueCollection CustomFieldValues
			{
				get { throw new NotImplementedException(); }
			}

			public NumericValue DilutionFactor
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue Guid
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public bool HasRawData()
			{
				throw new NotImplementedException();
			}

			public StringValue Identification
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public DateTimeOffsetValue InjectTime
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public NumericValue InjectVolume
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public IInstrumentMethod InstrumentMethod
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue InstrumentMethodName
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public bool IsRetentionTimeStandard
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public NumericValue IstdAmount
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public IMSRawItemList MSRawItems
			{
				get { throw new NotImplementedException(); }
			}

			public NumericValue NumberOfReinjections
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue Position
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public IProcessingMethod ProcessingMethod
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue ProcessingMethodName
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public StringValue ReplicateId
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public void ResetAcquisitionState(bool implicitUpdate = false)
			{
				throw new NotImplementedException();
			}

			public ISignalList Signals
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLogEntry SingleInjectionLockLogEntry
			{
				get { throw new NotImplementedException(); }
			}

			public bool SingleInjectionLocked
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public ISpectralFieldList SpectralFields
			{
				get { throw new NotImplementedException(); }
			}

			public StringValue SpikeGroup
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public NumericValue Status
			{
				get
				{
					// Returns the snapshot's Status, which TryCreateFromInjection stored as the
					// result of Clone on the injection's value, not the injection's own object.
					return ResultItem.Status;
				}
				set { throw new NotImplementedException(); }
			}

			public NumericValue Type
			{
				get
				{
					// Same pattern as Status. The cloned Type from the snapshot is returned as is.
					return ResultItem.Type;
				}
				set { throw new NotImplementedException(); }
			}

			public NumericValue Weight
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public void LoadData(bool bulkLoad)
			{
				throw new NotImplementedException();
			}

			public void MoveTo(int index, IParentItem parent, bool skipTypeChecks = false)
			{
				throw new NotImplementedException();
			}

			public int RelativeId
			{
				get { throw new NotImplementedException(); }
			}
			#endregion

			#region Copied from IDataItem
			public void AddAuditTrailEntry(ItemOperation operation, string description)
			{
				throw new NotImplementedException();
			}

			public IEnumerable<ICm6HistoryEntry> Cm6History
			{
				get { throw new NotImplementedException(); }
			}

			public event EventHandler<DataItemCommittedEventArgs> Committed;
			public event EventHandler<DataItemCommittingEventArgs> Committing;

			public IItemList ContainingList
			{
				get { throw new NotImplementedException(); }
			}

			public bool Copied
			{
				get { throw new NotImplementedException(); }
			}

			public Guid CopiedId
			{
				get { throw new NotImplementedException(); }
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				Predicate<IDataItem> copyChild, CopyOptions options,
				CopyProgressCallback progressCallback)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				Predicate<IDataItem> copyChild, CopyOptions options)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				Predicate<IDataItem> copyChild)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent,
				Predicate<IDataItem> copyChild, CopyOptions options,
				CopyProgressCallback progressCallback)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent,
				Predicate<IDataItem> copyChild, CopyOptions options)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent,
				Predicate<IDataItem> copyChild)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				CopyOptions options, CopyProgressCallback progressCallback)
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

			public IDataItem CopyTo(IParentItem parent, CopyOptions options,
				CopyProgressCallback progressCallback)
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
				get { throw new NotImplementedException(); }
			}

			public Version CurrentTypeVersion
			{
				get { throw new NotImplementedException(); }
			}

			public event EventHandler<DisposeEventArgs> DataDisposed;
			public event EventHandler<DisposeEventArgs> DataDisposing;

			/// <summary>
			/// Assigned only in the constructor, via the private setter. It holds either a
			/// DataSourceProxy or null, depending on whether the wrapped injection had a data
			/// source.
			/// </summary>
			public IDataSource DataSource { get; private set; }

			public void Delete()
			{
				throw new NotImplementedException();
			}

			public bool Deleted
			{
				get { throw new NotImplementedException(); }
			}

			public string Extension
			{
				get { throw new NotImplementedException(); }
			}

			public void ForceChanged()
			{
				throw new NotImplementedException();
			}

			public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
			{
				throw new NotImplementedException();
			}

			public IDataItem GetCurrentVersion()
			{
				throw new NotImplementedException();
			}

			public IRawDataStatistic GetRawDataStatistic()
			{
				throw new NotImplementedException();
			}

			public IDataItem GetVersion(int versionNumber)
			{
				throw new NotImplementedException();
			}

			public bool HasChangedExternally()
			{
				throw new NotImplementedException();
			}

			public bool HasVersioningAncestor
			{
				get { throw new NotImplementedException(); }
			}

			public IDataSourceHost Host
			{
				get { throw new NotImplementedException(); }
			}

			public Guid Id
			{
				// The same Guid as the snapshot's Id, which TryCreateFromInjection copied from
				// injection.Id.
				get { return ResultItem.Id; }
			}

			public bool Inserted
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsCurrentVersion
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsTypeVersioned
			{
				get { throw new NotImplementedException(); }
			}

			public System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLogEntry LastUpdateLogEntry
			{
				get { throw new NotImplementedException(); }
			}

			public ILockStatus LockStatus
			{
				get { throw new NotImplementedException(); }
			}

			public bool Locked
			{
				get { throw new NotImplementedException(); }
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
				get { throw new NotImplementedException(); }
			}

			public string Name
			{
				get
				{
					// Reads the snapshot's Name, so the proxy and the debugger display of the
					// snapshot agree.
					return ResultItem.Name;
				}
				set { throw new NotImplementedException(); }
			}

			public IParentItem Parent
			{
				get { throw new NotImplementedException(); }
				set { throw new NotImplementedException(); }
			}

			public ParentChildRelationType ParentRelation
			{
				get { throw new NotImplementedException(); }
			}

			public IEnumerable<Type> ParentTypes
			{
				get { throw new NotImplementedException(); }
			}

			public IRedirectInfo RedirectInfo
			{
				get { throw new NotImplementedException(); }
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

			public event EventHandler<DataItemRolledBackEventArgs> RolledBack;

			public ISequence Sequence
			{
				get { throw new NotImplementedException(); }
			}

			public ILockableItem TopLockingItem
			{
				get { throw new NotImplementedException(); }
			}

			public System.Transactions.Transaction Transaction
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLockStatus TransactionLockStatus
			{
				get { throw new NotImplementedException(); }
			}

			public bool TypeHasUrlLimit
			{
				// Fixed answer. It does not depend on the snapshot or on the injection the proxy
				// was built from.
				get { return true; }
			}

			public void UpdateFrom(IDataItem item)
			{
				throw new NotImplementedException();
			}

			public Uri Url
			{
				get
				{
					// The snapshot's Url. This is also the key used by Equals, GetHashCode and
					// GetRealInjection, so a proxy and its snapshot point to the same cached item.
					return ResultItem.Url;
				}
			}

			public ITransactionLogEntry VersionCreationLogEntry
			{
				get { throw new NotImplementedException(); }
			}

			public System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLogEntry VersionInvalidationLogEntry
			{
				get { throw new NotImplementedException(); }
			}

			public int VersionNumber
			{
				get { throw new NotImplementedException(); }
			}

			public long VersionTransactionNumber
			{
				get { throw new NotImplementedException(); }
			}

			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
			#endregion

			#region Copied from IParentItem

			public IEnumerable<Type> ChildTypes
			{
				get { throw new NotImplementedException(); }
			}

			public IChildCollection Children
			{
				get { throw new NotImplementedException(); }
			}

			public bool ChildrenLoaded
			{
				get { throw new NotImplementedException(); }
			}

			public event EventHandler<DisposeEventArgs> ChildrenDisposed;
			public event EventHandler<DisposeEventArgs> ChildrenDisposing;

			public IDataItem ResurrectChildItem(IDataItem oldChildVersion,
				PairPredicate<IDataItem> revertChild)
			{
				throw new NotImplementedException();
			}

			public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
			{
				throw new NotImplementedException();
			}
			#endregion
		}

		private class DataSourceProxy : IDataSource
		{
			/// <summary>
			/// dataSource must be non-null because its Type is read at once. InjectionProxy only
			/// calls this after checking that the injection's DataSource is not null.
			/// </summary>
			public DataSourceProxy(IDataSource dataSource)
			{
				Type = dataSource.Type;
			}

			#region Copied from IDataSource
			public bool CanUpdateSchema()
			{
				// Constant false, whatever source the proxy was copied from.
				return false;
			}

			public Mivotor.Torrerix.Data.Configuration.DataVaultSettings ConfiguredSettings
			{
				get { throw new NotImplementedException(); }
			}

			public bool Connected
			{
				get { throw new NotImplementedException(); }
			}

			public Mivotor.Torrerix.Data.Configuration.DataVaultConnectionParameters ConnectionParameters
			{
				get { throw new NotImplementedException(); }
			}

			public string DatabaseProductName
			{
				get { throw new NotImplementedException(); }
			}

			public string DatabaseProductVersion
			{
				get { throw new NotImplementedException(); }
			}

			public Mivotor.Torrerix.Data.Configuration.DataVaultSettings EffectiveSettings
			{
				get { throw new NotImplementedException(); }
			}

			public long GetAvailableRawFileDriveSpace()
			{
				throw new NotImplementedException();
			}

			public Mivotor.Torrerix.Data.Configuration.DataVaultConnectionParameters GetConnectionParameters(bool skipDiscovery = false)
			{
				throw new NotImplementedException();
			}

			public DatabaseSizeInfo GetDatabaseSizeInfo()
			{
				throw new NotImplementedException();
			}

			public bool GetOnlineStatus()
			{
				throw new NotImplementedException();
			}

			public string GetRawServerFolderPath()
			{
				throw new NotImplementedException();
			}

			public Mivotor.Torrerix.Common.DataVaultUnavailability.UnavailabilitySchedule GetUnavailability()
			{
				throw new NotImplementedException();
			}

			public ICustomFieldCollection GlobalCustomFields
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsControllerVault
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsMultiUserVault
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsLoadBalanced
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsRemoteAccess
			{
				get { throw new NotImplementedException(); }
			}

			public bool ItemAuditTrailEnabled
			{
				get { throw new NotImplementedException(); }
			}

			public string OrgUnit
			{
				get { throw new NotImplementedException(); }
			}

			public Version PresentSchemaVersion
			{
				get { throw new NotImplementedException(); }
			}

			public IProcedureList Procedures
			{
				get { throw new NotImplementedException(); }
			}

			public Version RecentSchemaVersion
			{
				get { throw new NotImplementedException(); }
			}

			public void ReserveMSFilePath(out string fileId, out string absolutePath)
			{
				throw new NotImplementedException();
			}

			public void SetConnectionParameters(Mivotor.Torrerix.Data.Configuration.DataVaultConnectionParameters connectionParameters)
			{
				throw new NotImplementedException();
			}

			public void SetUnavailability(Mivotor.Torrerix.Common.DataVaultUnavailability.UnavailabilitySchedule unavailability)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Set once by the constructor through the private setter, so it keeps the type the
			/// source had when the snapshot was made.
			/// </summary>
			public Mivotor.Torrerix.Data.Configuration.DataSourceType Type
			{
				get; private set;
			}

			public void Unmount(bool keepMountInfo = false)
			{
				throw new NotImplementedException();
			}

			public void UpdateSchema(string adminConnectionString)
			{
				throw new NotImplementedException();
			}

			public Mivotor.Torrerix.Common.DataSourceUserLevel UserLevel
			{
				get { throw new NotImplementedException(); }
			}

			public bool VersioningEnabled
			{
				get { throw new NotImplementedException(); }
			}
			#endregion

			#region Copied from IFolder
			public IAssociatedFileList AssociatedFiles
			{
				get { throw new NotImplementedException(); }
			}

			public IDataPresentationLayoutList DataPresentationLayouts
			{
				get { throw new NotImplementedException(); }
			}

			public IElectronicReportList ElectronicReports
			{
				get { throw new NotImplementedException(); }
			}

			public IFolderList Folders
			{
				get { throw new NotImplementedException(); }
			}

			public IInjectionQueryDataItemList InjectionQueryDataItems
			{
				get { throw new NotImplementedException(); }
			}

			public IAuditTrailList InstrumentAuditTrails
			{
				get { throw new NotImplementedException(); }
			}

			public IInstrumentMethodList InstrumentMethods
			{
				get { throw new NotImplementedException(); }
			}

			public IProcessingMethodList ProcessingMethods
			{
				get { throw new NotImplementedException(); }
			}

			public IReportDefinitionList ReportDefinitions
			{
				get { throw new NotImplementedException(); }
			}

			public ISequenceList Sequences
			{
				get { throw new NotImplementedException(); }
			}

			public ISpectraLibraryList SpectraLibraries
			{
				get { throw new NotImplementedException(); }
			}
			#endregion

			#region Copied from ILockableItem
			public bool Locked
			{
				get
				{
					throw new NotImplementedException();
				}
				set
				{
					throw new NotImplementedException();
				}
			}

			public bool SelfLocked
			{
				get { throw new NotImplementedException(); }
			}
			#endregion

			#region Copied from IParentItem

			public IEnumerable<Type> ChildTypes
			{
				get { throw new NotImplementedException(); }
			}

			public IChildCollection Children
			{
				get { throw new NotImplementedException(); }
			}

			public bool ChildrenLoaded
			{
				get { throw new NotImplementedException(); }
			}

			public event EventHandler<DisposeEventArgs> ChildrenDisposed;
			public event EventHandler<DisposeEventArgs> ChildrenDisposing;

			public IDataItem ResurrectChildItem(IDataItem oldChildVersion,
				PairPredicate<IDataItem> revertChild)
			{
				throw new NotImplementedException();
			}

			public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
			{
				throw new NotImplementedException();
			}
			#endregion

			#region Copied from IDataItem
			public void AddAuditTrailEntry(ItemOperation operation, string description)
			{
				throw new NotImplementedException();
			}

			public IEnumerable<ICm6HistoryEntry> Cm6History
			{
				get { throw new NotImplementedException(); }
			}

			public event EventHandler<DataItemCommittedEventArgs> Committed;
			public event EventHandler<DataItemCommittingEventArgs> Committing;

			public IItemList ContainingList
			{
				get { throw new NotImplementedException(); }
			}

			public bool Copied
			{
				get { throw new NotImplementedException(); }
			}

			public Guid CopiedId
			{
				get { throw new NotImplementedException(); }
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				Predicate<IDataItem> copyChild, CopyOptions options,
				CopyProgressCallback progressCallback)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				Predicate<IDataItem> copyChild, CopyOptions options)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				Predicate<IDataItem> copyChild)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent,
				Predicate<IDataItem> copyChild, CopyOptions options,
				CopyProgressCallback progressCallback)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent,
				Predicate<IDataItem> copyChild, CopyOptions options)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent,
				Predicate<IDataItem> copyChild)
			{
				throw new NotImplementedException();
			}

			public IDataItem CopyTo(IParentItem parent, string name,
				CopyOptions options, CopyProgressCallback progressCallback)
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

			public IDataItem CopyTo(IParentItem parent, CopyOptions options,
				CopyProgressCallback progressCallback)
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
				get { throw new NotImplementedException(); }
			}

			public Version CurrentTypeVersion
			{
				get { throw new NotImplementedException(); }
			}

			public event EventHandler<DisposeEventArgs> DataDisposed;
			public event EventHandler<DisposeEventArgs> DataDisposing;

			public IDataSource DataSource
			{
				get { throw new NotImplementedException(); }
			}

			public void Delete()
			{
				throw new NotImplementedException();
			}

			public bool Deleted
			{
				get { throw new NotImplementedException(); }
			}

			public string Extension
			{
				get { throw new NotImplementedException(); }
			}

			public void ForceChanged()
			{
				throw new NotImplementedException();
			}

			public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
			{
				throw new NotImplementedException();
			}

			public IDataItem GetCurrentVersion()
			{
				throw new NotImplementedException();
			}

			public IRawDataStatistic GetRawDataStatistic()
			{
				throw new NotImplementedException();
			}

			public IDataItem GetVersion(int versionNumber)
			{
				throw new NotImplementedException();
			}

			public bool HasChangedExternally()
			{
				throw new NotImplementedException();
			}

			public bool HasVersioningAncestor
			{
				get { throw new NotImplementedException(); }
			}

			public IDataSourceHost Host
			{
				get { throw new NotImplementedException(); }
			}

			public Guid Id
			{
				get { throw new NotImplementedException(); }
			}

			public bool Inserted
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsCurrentVersion
			{
				get { throw new NotImplementedException(); }
			}

			public bool IsTypeVersioned
			{
				get { throw new NotImplementedException(); }
			}

			public System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLogEntry LastUpdateLogEntry
			{
				get { throw new NotImplementedException(); }
			}

			public ILockStatus LockStatus
			{
				get { throw new NotImplementedException(); }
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
				get { throw new NotImplementedException(); }
			}

			public string Name
			{
				get
				{
					throw new NotImplementedException();
				}
				set
				{
					throw new NotImplementedException();
				}
			}

			public IParentItem Parent
			{
				get
				{
					throw new NotImplementedException();
				}
				set
				{
					throw new NotImplementedException();
				}
			}

			public ParentChildRelationType ParentRelation
			{
				get { throw new NotImplementedException(); }
			}

			public IEnumerable<Type> ParentTypes
			{
				get { throw new NotImplementedException(); }
			}

			public IRedirectInfo RedirectInfo
			{
				get { throw new NotImplementedException(); }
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

			public event EventHandler<DataItemRolledBackEventArgs> RolledBack;

			public ISequence Sequence
			{
				get { throw new NotImplementedException(); }
			}

			public ILockableItem TopLockingItem
			{
				get { throw new NotImplementedException(); }
			}

			public System.Transactions.Transaction Transaction
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLockStatus TransactionLockStatus
			{
				get { throw new NotImplementedException(); }
			}

			public bool TypeHasUrlLimit
			{
				// Constant true, matching InjectionProxy.TypeHasUrlLimit.
				get { return true; }
			}

			public void UpdateFrom(IDataItem item)
			{
				throw new NotImplementedException();
			}

			public Uri Url
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLogEntry VersionCreationLogEntry
			{
				get { throw new NotImplementedException(); }
			}

			public System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
			{
				get { throw new NotImplementedException(); }
			}

			public ITransactionLogEntry VersionInvalidationLogEntry
			{
				get { throw new NotImplementedException(); }
			}

			public int VersionNumber
			{
				get { throw new NotImplementedException(); }
			}

			public long VersionTransactionNumber
			{
				get { throw new NotImplementedException(); }
			}

			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
			#endregion

			#region Copied from ISecurableItem

			public System.Collections.Generic.IList<Mivotor.Torrerix.Common.UserManagement.AccessControl.IAccessControlEntry> AccessControlList
			{
				get { throw new NotImplementedException(); }
			}
			#endregion
		}
		#endregion
		#region Implementing properties:
		/// <summary>
		/// The properties in this region mirror injection fields. Their private setters mean only
		/// TryCreateFromInjection assigns them, so a snapshot does not change after creation.
		/// Numeric fields are stored as double? converted from the injection's NumericValue fields.
		/// </summary>
		public string Category { get; private set; }
		public string Comment { get; private set; }
		public string ConcentrationLevel { get; private set; }
		/// <summary>
		/// Keyed by each custom field's ShortName. Each value is a clone when the injection's value
		/// implements ICloneable and clones to an IValue; otherwise the value is null.
		/// </summary>
		public Dictionary<string, IValue> CustomFieldValues { get; private set; }
		public double? DilutionFactor { get; private set; }
		public string Guid { get; private set; }
		/// <summary>
		/// Copied from injection.Id. InjectionProxy.Id reads it back, so proxy and snapshot report
		/// the same Guid.
		/// </summary>
		public Guid Id { get; private set; }
		public string Identification { get; private set; }
		public DateTimeOffset? InjectTime { get; private set; }
		public double? InjectVolume { get; private set; }
		public string InstrumentMethodName { get; private set; }
		public double? IstdAmount { get; private set; }
		/// <summary>
		/// Copied from injection.Locked when the snapshot is made. It is not refreshed if the live
		/// item is locked or unlocked later.
		/// </summary>
		public bool Locked { get; private set; }
		public string Name { get; private set; }
		public int NumberOfReinjections { get; private set; }
		public string Position { get; private set; }
		public string ProcessingMethodName { get; private set; }
		public string ReplicateId { get; private set; }
		public bool SingleInjectionLocked { get; private set; }
		public string SpikeGroup { get; private set; }
		/// <summary>
		/// Status and Type keep the NumericValue type, not a plain number, so InjectionProxy can
		/// return them directly from its IInjection properties of the same type.
		/// </summary>
		public NumericValue Status { get; private set; }
		public NumericValue Type { get; private set; }
		public Uri Url { get; private set; }
		public double? Weight { get; private set; }
        #endregion

        /// <summary>
        /// The parent item's Name, or an empty string when the injection has no parent.
        /// </summary>
        public string Sequence { get; private set; }
		/// <summary>
		/// Folder path of the injection's sequence, relative to the data source and unescaped, or
		/// "/" when the injection has no grandparent.
		/// </summary>
		public string Path { get; private set; }
		/// <summary>
		/// One-based position of the injection in its containing list, or 0 when there is no
		/// containing list.
		/// </summary>
		public int InjectionNumber { get; private set; }

		/// <summary>
		/// Has a public setter, unlike the snapshot fields above. TryCreateFromInjection leaves it
		/// null for injections that are started or injected, and sets it to the sequence's
		/// instrument or an empty string otherwise.
		/// </summary>
		public string Instrument { get; set; }

		/// <summary>
		/// TryCreateFromInjection always sets this to true. Code outside this file can change it
		/// through the public setter.
		/// </summary>
		public bool HasRawData { get; set; }

		public bool Has3DFieldsOnly { get; set; }

		/// <summary>
		/// These lists have internal setters, and TryCreateFromInjection does not assign them. They
		/// stay null until code in the same assembly fills them.
		/// </summary>
		public IList<string> EvaluatedChannelNames { get; internal set; }
		public IList<string> NotEvaluatedChannelNames { get; internal set; }
		/// <summary>
		/// Filled from injection.GetResolvedPreferredChannel() when the snapshot is made.
		/// </summary>
		public string PreferredChannel { get; private set; }
		public bool Deleted { get; private set; }
		/// <summary>
		/// Icon index for the row, taken from ContainedObjectType.GetNormalImageIndex for the
		/// injection at creation time.
		/// </summary>
		public int ImageIndex { get; private set; }
		/// <summary>
		/// Holds the InjectionProxy built over this snapshot, not the live injection. Use
		/// GetRealInjection to reach the live item.
		/// </summary>
		public IInjection InjectionItem { get; private set; }

		/// <summary>
		/// Private, so a snapshot can only come from TryCreateFromInjection, which fills all its
		/// fields.
		/// </summary>
		private InjectionQueryResultItem()
		{
		}

		/// <summary>
		/// Copies the injection into a new snapshot. It returns true with resultItem set, or false
		/// with resultItem null, and it never lets an exception escape. The injection must supply
		/// every value read below; a failure at any step discards the partly built object.
		/// </summary>
		public static bool TryCreateFromInjection(IInjection injection, out InjectionQueryResultItem resultItem)
		{
			// Every read and conversion below sits inside this try. Whichever step throws, the
			// catch clears resultItem, so callers never see a half-filled snapshot.
			try
			{
				resultItem = new InjectionQueryResultItem();
				resultItem.Category = injection.Category;
				resultItem.Comment = injection.Comment;
				resultItem.ConcentrationLevel = injection.ConcentrationLevel;

				// Builds a fresh dictionary for the snapshot, so the snapshot holds none of the
				// injection's own custom field collection.
				var customFields = new Dictionary<string, IValue>();
				foreach (var customFieldValue in injection.CustomFieldValues)
				{
					ICloneable cloneableValue = customFieldValue.Value as ICloneable;
					// Values that do not implement ICloneable, or whose clone is not an IValue,
					// are stored as null under their key rather than skipped.
					IValue clone = cloneableValue != null ? cloneableValue.Clone() as IValue : null;
					// Dictionary.Add throws on a repeated key. Two custom fields with the same
					// ShortName therefore make the whole creation fail and return false.
					customFields.Add(customFieldValue.CustomField.ShortName, clone);
				}
				resultItem.CustomFieldValues = customFields;

				// The explicit casts turn NumericValue fields into double. If any conversion
				// throws, creation fails through the catch rather than storing a partial value.
				resultItem.DilutionFactor = (double)injection.DilutionFactor;
				resultItem.Guid = injection.Guid;
				resultItem.Id = injection.Id;
				resultItem.Identification = injection.Identification;
				// Reads InjectTime.Value. If reading it throws, creation fails through the catch
				// like any other step.
				resultItem.InjectTime = injection.InjectTime.Value;
				resultItem.InjectVolume = (double)injection.InjectVolume;
				resultItem.InstrumentMethodName = injection.InstrumentMethodName;
				resultItem.IstdAmount = (double)injection.IstdAmount;
				resultItem.Locked = injection.Locked;
				resultItem.Name = injection.Name;
				// NumberOfReinjections is cast to int, while the other numeric fields become
				// double?, because the snapshot stores it as a whole number.
				resultItem.NumberOfReinjections = (int)injection.NumberOfReinjections;
				resultItem.Position = injection.Position;
				resultItem.ProcessingMethodName = injection.ProcessingMethodName;
				resultItem.ReplicateId = injection.ReplicateId;
				resultItem.SingleInjectionLocked = injection.SingleInjectionLocked;
				resultItem.SpikeGroup = injection.SpikeGroup;
				// Status and Type store the result of Clone cast with as. A clone that is not a
				// NumericValue leaves the property null instead of failing.
				resultItem.Status = injection.Status.Clone() as NumericValue;
				resultItem.Type = injection.Type.Clone() as NumericValue;
				resultItem.Url = injection.Url;
				resultItem.Weight = (double)injection.Weight;

				// The parent's Name is used as the sequence name shown for the row.
				resultItem.Sequence = injection.Parent != null ? injection.Parent.Name : string.Empty;
				// Worked example: if the grandparent's Url text is the data source's Url text
				// followed by "/Folder%20A", removing the data source part leaves "/Folder%20A".
				// UnescapeDataString then turns that into "/Folder A". Reading
				// injection.DataSource.Url here needs the injection to have a data source;
				// otherwise the catch makes creation fail.
				resultItem.Path = injection.Parent != null && injection.Parent.Parent != null
					? System.Uri.UnescapeDataString(injection.Parent.Parent.Url.ToString().Replace(injection.DataSource.Url.ToString(), string.Empty))
					: "/";
				// IndexOf returns -1 when the injection is not in its list, so the +1 gives 0, the
				// same value as having no list. The first item in the list gets 1.
				resultItem.InjectionNumber = injection.ContainingList != null ? ((IList<IDataItem>)(injection.ContainingList)).IndexOf(injection) + 1 : 0;
				resultItem.HasRawData = true;
				resultItem.Deleted = injection.Deleted;
				// The preferred channel is resolved once here and stored as a string.
				resultItem.PreferredChannel = injection.GetResolvedPreferredChannel();

                resultItem.ImageIndex = ContainedObjectType.GetNormalImageIndex(injection);

                // Built after all fields are set. The proxy reads the snapshot at call time
                // anyway, so the order only matters in that InjectionItem should not be seen while
                // the snapshot is incomplete.
                resultItem.InjectionItem = new InjectionQueryResultItem.InjectionProxy(injection, resultItem);

				// A Status with no value becomes 0 through GetValueOrDefault before the cast to
				// InjectionStatus, so it falls to the default branch unless 0 is Started or
				// Injected.
				switch ((InjectionStatus)(int)injection.Status.Value.GetValueOrDefault())
				{
					case InjectionStatus.Started:
					case InjectionStatus.Injected:
						// Instrument is null for injections that are started or injected, which
						// callers can tell apart from the empty string used when there is no
						// sequence.
						resultItem.Instrument = null;
						break;

					default:
						// Takes the sequence's Instrument when the injection has a sequence,
						// otherwise an empty string.
						resultItem.Instrument = injection.Sequence != null
							? resultItem.Instrument = injection.Sequence.Instrument
							: string.Empty;
						break;
				}
			}
			catch
			{
				// Any exception from the steps above lands here. The out parameter is cleared, so
				// the return below is false.
				resultItem = null;
			}

			// True exactly when the try finished and resultItem is still the new snapshot.
			return resultItem != null;
		}

		/// <summary>
		/// Finds the live injection for this snapshot through ItemCache, using the snapshot's Url
		/// as the key. It returns null when the item is not found or the lookup throws, so callers
		/// must handle a null result.
		/// </summary>
		public IInjection GetRealInjection()
		{
			try
			{
				IInjection ret;

				// TryGetItem fills ret only when the cache has an injection for this Url.
				// Otherwise the method falls through to return null.
				if (ItemCache.TryGetItem<IInjection>(Url, out ret))
				{
					return ret;
				}

				return null;
			}
			catch
			{
				// Any exception from the cache lookup, including one caused by a null Url, is
				// turned into a null result.
				return null;
			}
		}

        /// <summary>
        /// Regular equality check is done by comparing two references, however
        /// this can lead to problems. For example when we fetch an InjectionQueryResult
        /// item and we cache it in a Dictionary.
        /// </summary>
		public override bool Equals(object obj)
		{
			// The as cast makes null and objects of other types fall through to the final return
			// false.
			var other = obj as InjectionQueryResultItem;

			if (other != null)
			{
                // Shortcut for the same instance, which is always equal to itself whatever its
                // Url.
                if (ReferenceEquals(this, other))
				{
					return true;
				}

				// Uri's == operator compares by value, so two separate snapshots made from the
				// same injection match. Two snapshots that both have a null Url also count as
				// equal, while one null and one non-null Url never match.
				return other.Url == null && Url == null
					|| other.Url != null && Url != null && other.Url == Url;
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Hashes by Url so snapshots that Equals treats as equal by Url land in the same
			// bucket. With a null Url it falls back to the per-instance hash from object.
			if (Url != null)
				return Url.GetHashCode();
			return base.GetHashCode();
		}
	}
}

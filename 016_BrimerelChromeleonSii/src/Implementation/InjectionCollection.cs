/*
 * Keeps an ordered list of injections and mirrors each change onto an instrument controller as
 * transient injections over WCF. Every change is checked first, then sent to the controller, then
 * applied to the local list, so the controller call can still use the old count and indices. Most
 * calls run through GuardedFunc, which pushes a logging context and turns WCF faults into
 * SiiControlRuntimeException. Synchronize compares the list after its leading finished injections
 * with a new list and applies only the inserts and deletes that differ. Mutations are refused
 * while IsReadOnly is true, which is how the constructor leaves it.
 */
namespace Brimerel.Chromeleon.Sii.Implementation
{
    #region

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.ServiceModel;

    using Mivotor.Torrerix.Instruments.Server;
    using Mivotor.Torrerix.Instruments.Server.Interfaces;
    using Mivotor.Common.Serialization;

    using log4net;

    using Brimerel.Chromeleon.Sdk.AccessLayer;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;
    using Brimerel.Chromeleon.Sdk.Utilities;
    using Brimerel.Chromeleon.Sii.Interfaces;
    using Brimerel.Chromeleon.Sii.Properties;
    using Brimerel.Chromeleon.Sii.Utilities;

    #endregion

    /// <summary>
    /// Positions in m_List match injection indices on the controller, and the Add, Insert and
    /// Remove helpers rely on that match when they compute the controller index.
    /// </summary>
    internal class InjectionCollection : ISiiInjectionCollection
    {
        #region Static Fields

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(InjectionCollection));
        #endregion

        #region Fields

        /// <summary>
        /// Local mirror of the controller's transient injections, in the same order.
        /// </summary>
        private readonly List<ISiiInjection> m_List = new List<ISiiInjection>();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The collection starts read-only, so every mutating call throws ReadOnlyException until
        /// internal code clears IsReadOnly.
        /// </summary>
        internal InjectionCollection(ICmSdkProxy cmSdk, SiiConfiguration config, MethodCache methodCache)
        {
            m_CmSdk = cmSdk;
            IsReadOnly = true;
            m_Config = config;
            m_MethodCache = methodCache;
        }

        /// <summary>
        /// Instrument whose WCF controller receives the changes; Clear(bool) skips the controller
        /// while this is null, and the other helpers pass it straight to GetWcfInstrument.
        /// </summary>
        internal IInstrument SdkInstrument { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Guarded only for the logging context and fault mapping; returns -1 when the injection is
        /// not in the list.
        /// </summary>
        public int IndexOf(ISiiInjection injection)
        {
            return GuardedFunc(() => m_List.IndexOf(injection));
        }

        /// <summary>
        /// Inserts the injection at the given index. Can be used if the collection is not empty.
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="index"></param>
        public void Insert(int index, ISiiInjection injection)
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("Insert: index = {0}; newInjection = {1}", index, injection);
                        // Allows indices 0 to Count and refuses to insert in front of a non-Idle
                        // injection, so new work never lands before a running or finished one.
                        CheckInsertOperation(index);
                        CheckNewInjection(injection);
                        // Both branches target the same position, because
                        // AddInstControllerInjection sends at Count and Count still equals index
                        // here since m_List has not changed yet.
                        if (index != m_List.Count)
                        {
                            // Insert to the DCMS
                            InsertInstControllerInjection(index, injection);
                        }
                        else
                        {
                            // Add to the DCMS, so that we don't get index out of bounds
                            AddInstControllerInjection(injection);
                        }

                        // Insert to internal list
                        m_List.Insert(index, injection);

                        // Flush SDK so that changes for item set are pushed
                        m_CmSdk.GetItemFactory().Flush();
                        // The 0 is a dummy result so the void operation fits GuardedFunc's
                        // Func<T>.
                        return 0;
                    });
        }

        /// <summary>
        /// Inserts several injections with a single controller call, after checking the index and
        /// every injection.
        /// </summary>
        public void InsertRange(int index, IEnumerable<ISiiInjection> collection)
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("InsertRange: Start index = {0}", index);
                        CheckInsertOperation(index);
                        // The snapshot is enumerated twice, once to validate and once to send, so
                        // a lazy source is read only once; a null collection throws from ToArray.
                        var injections = collection.ToArray();
                        foreach (var injection in injections)
                        {
                            CheckNewInjection(injection);
                        }

                        // Every item is validated before this point, so one bad injection aborts
                        // the whole range before anything reaches the controller.
                        if (index != m_List.Count)
                        {
                            InsertInstControllerInjections(index, injections);
                        }
                        else
                        {
                            AddInstControllerInjections(injections);
                        }

                        // The local insert happens only after the controller accepted the range,
                        // keeping the two in step if the WCF call fails.
                        m_List.InsertRange(index, injections);
                        m_CmSdk.GetItemFactory().Flush();
                        return 0;
                    });
        }

        /// <summary>
        /// Removes one injection, but only if it is Idle, Finished or Interrupted.
        /// </summary>
        public void RemoveAt(int index)
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("RemoveAt: index = {0}", index);
                        if (IsReadOnly)
                        {
                            throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
                        }

                        CheckIndexRange(index);
                        var removedInjection = m_List[index];
                        // The state is checked before the controller call, so a refused removal
                        // leaves both the controller and the list unchanged.
                        CheckRemoveStateCondition(removedInjection.Status);

                        // The controller entry is removed at the same index, which stays valid
                        // because m_List is not touched until afterwards.
                        RemoveInstControllerInjections(index, 1);

                        m_List.RemoveAt(index);

                        return 0;
                    });
        }

        /// <summary>
        /// Removes count injections starting at index; the range must lie inside the list and every
        /// injection in it must be in a removable state.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("RemoveRange: index = {0}; count = {1}", index, count);
                        if (IsReadOnly)
                        {
                            throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
                        }

                        // The index must be an existing position even when count is 0, so
                        // RemoveRange(Count, 0) throws. Example: with Count 5, index 3 and count
                        // 3, the sum 6 exceeds 5 and the call throws.
                        CheckIndexRange(index);
                        if (count < 0 || (index + count) > m_List.Count)
                        {
                            throw new ArgumentOutOfRangeException(nameof(count));
                        }

                        // With count 0 nothing is sent to the controller.
                        if (count > 0)
                        {
                            // All states are checked before any removal, so one running injection
                            // in the range cancels the whole call.
                            for (int i = index; i < (index + count); i++)
                            {
                                ISiiInjection injection = m_List[i];
                                CheckRemoveStateCondition(injection.Status);
                            }

                            RemoveInstControllerInjections(index, count);
                            m_List.RemoveRange(index, count);
                        }

                        return 0;
                    });
        }

        /// <summary>
        /// Reading is guarded like the other members; writing replaces an Idle injection with a new
        /// one at the same index.
        /// </summary>
        public ISiiInjection this[int index]
        {
            get
            {
                return GuardedFunc(
                    () =>
                        {
                            CheckIndexRange(index);
                            return m_List[index];
                        });
            }
            set
            {
                GuardedFunc(
                    () =>
                        {
                            s_Logger.DebugFormat("Setter this[{0}]", index);
                            if (IsReadOnly)
                            {
                                throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
                            }

                            // Check new injection
                            CheckIndexRange(index);
                            if (value == null)
                            {
                                throw new NullReferenceException();
                            }

                            // The replacement must itself be new (Idle, no Id), and the injection
                            // it replaces must still be Idle.
                            CheckNewInjection(value);
                            ISiiInjection existingInjection = m_List[index];
                            if (existingInjection.Status != SiiInjectionStatus.Idle)
                            {
                                throw new SiiControlException(Resource.ERR_NotIdle);
                            }

                            // Replace source
                            if (!ReferenceEquals(existingInjection, value))
                            {
                                // remove and insert to preserve the sequenceIndex, so that the ISiiInjection.Clone() works for now.
                                RemoveInstControllerInjections(index, 1);
                                InsertInstControllerInjection(index, value);
                                // insert to internal list after index checks
                                m_List[index] = value;
                            }

                            // actually get rid of the injection
                            m_CmSdk.GetItemFactory().Flush();

                            return 0;
                        });
            }
        }

        /// <summary>
        /// Appends one injection to the controller and then to the list; the controller index is
        /// the current Count.
        /// </summary>
        public void Add(ISiiInjection injection)
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("Add: injection = {0}", injection);
                        if (IsReadOnly)
                        {
                            throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
                        }

                        CheckNewInjection(injection);
                        // Called before m_List.Add because AddInstControllerInjection uses Count
                        // as the target index.
                        AddInstControllerInjection(injection);
                        // add to internal list
                        m_List.Add(injection);

                        s_Logger.DebugFormat("Added {0} to internal list", injection);

                        m_CmSdk.GetItemFactory().Flush();
                        return 0;
                    });
        }

        /// <summary>
        /// Appends several injections with one controller call at the current end of the list.
        /// </summary>
        public void AddRange(IEnumerable<ISiiInjection> collection)
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("AddRange:");
                        if (IsReadOnly)
                        {
                            throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
                        }

                        // Validation of all items runs before any controller call, so a single
                        // invalid injection leaves the collection unchanged.
                        var injections = collection.ToArray();
                        foreach (var injection in injections)
                        {
                            CheckNewInjection(injection);
                        }

                        AddInstControllerInjections(injections);
                        m_List.AddRange(injections);

                        m_CmSdk.GetItemFactory().Flush();
                        return 0;
                    });
        }

        /// <summary>
        /// Brings the editable tail of the list in line with the given collection, applying only
        /// the inserts and deletes found by a Hirschberg comparison that uses HirschbergEquals.
        /// </summary>
        public void Synchronize(IEnumerable<ISiiInjection> collection)
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("Synchronize: collection.count = {0}", collection);
                        if (IsReadOnly)
                        {
                            throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
                        }

                        // cast into an array so that we are sure that we have a snapshot of the enumeration data object
                        var injectionArray = collection.ToArray();

                        //find the start of the 'not finished area', this is the only relevant range for our algorithm 
                        var actualInjection = default(ISiiInjection);
                        // Index of the last injection in the leading run of Finished ones, or -1
                        // when the list does not start with a Finished injection.
                        var finishedPos = -1;
                        // Example: statuses Finished, Finished, Idle, Idle give finishedPos 1, so
                        // the comparison starts at index 2; Finished then Interrupted throws; Idle
                        // first gives -1 and a comparison from 0.
                        for (var actualPos = 0; actualPos < m_List.Count; ++actualPos)
                        {
                            actualInjection = m_List[actualPos];
                            if (actualInjection.Status == SiiInjectionStatus.Finished)
                            {
                                finishedPos = actualPos;
                            }
                            else if (actualInjection.Status == SiiInjectionStatus.Interrupted)
                            {
                                throw new SiiControlNotAllowedException(
                                    Resource.ERR_InterruptedInjectionCollection);
                            }
                            else
                            {
                                // The scan stops at the first injection that is neither Finished
                                // nor Interrupted, so later statuses are not inspected here.
                                break;
                            }
                        }

                        // find out which injections we need to add or remove
                        var changeList = Hirschberg<ISiiInjection>.Compare(
                            m_List.ToArray(),
                            finishedPos + 1,
                            injectionArray,
                            HirschbergEquals);

                        if (changeList.Count > 0)
                        {
                            foreach (var action in changeList)
                            {
                                switch (action.ChangeType)
                                {
                                    // An insert runs the same checks and the same Insert-or-Add
                                    // choice as Insert, at the index the change list gives.
                                    case ChangeType.Add:
                                        actualInjection = injectionArray[action.IndexOfSecondArray];
                                        CheckInsertOperation(action.IndexAdjusted);
                                        CheckNewInjection(actualInjection);
                                        // Each change is applied to m_List as earlier changes left
                                        // it, and Count is read before the local insert, so the
                                        // Add branch targets the same slot.
                                        if (action.IndexAdjusted != m_List.Count)
                                        {
                                            // Insert to the DCMS
                                            InsertInstControllerInjection(
                                                action.IndexAdjusted,
                                                actualInjection);
                                        }
                                        else
                                        {
                                            // Add to the DCMS, so that we don't get index out of bounds
                                            AddInstControllerInjection(actualInjection);
                                        }
                                        m_List.Insert(action.IndexAdjusted, actualInjection);
                                        break;
                                    // A delete still goes through CheckRemoveStateCondition, so
                                    // running injections block synchronization.
                                    case ChangeType.Del:
                                        actualInjection = m_List[action.IndexAdjusted];
                                        CheckRemoveStateCondition(actualInjection.Status);
                                        // Only Idle injections are removed from the controller;
                                        // Finished or Interrupted ones are dropped from the local
                                        // list only.
                                        if (actualInjection.Status == SiiInjectionStatus.Idle)
                                        {
                                            RemoveInstControllerInjections(action.IndexAdjusted, 1);
                                        }
                                        m_List.RemoveAt(action.IndexAdjusted);
                                        break;
                                }
                            }
                        }

                        // Flush SDK so that changes for item set are pushed
                        m_CmSdk.GetItemFactory().Flush();

                        return 0;
                    });
        }

        /// <summary>
        /// Public clear honours IsReadOnly; internal code can call Clear(false) to bypass that
        /// check.
        /// </summary>
        public void Clear()
        {
            GuardedFunc(
                () =>
                    {
                        s_Logger.Info("Clear");
                        Clear(true);
                        return 0;
                    });
        }

        /// <summary>
        /// Not guarded: no logging context and no fault mapping, just the list lookup.
        /// </summary>
        public bool Contains(ISiiInjection item)
        {
            return m_List.Contains(item);
        }

        public void CopyTo(ISiiInjection[] array, int arrayIndex)
        {
            m_List.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Local count, which the Add helpers also use as the controller index for appends.
        /// </summary>
        public int Count => m_List.Count;


        /// <summary>
        /// Only internal code can change this; while it is true every mutating member throws
        /// ReadOnlyException.
        /// </summary>
        public bool IsReadOnly { get; internal set; }

        /// <summary>
        /// Returns false when the item is not in the list; the controller is changed only for a
        /// listed item that has an Id.
        /// </summary>
        public bool Remove(ISiiInjection item)
        {
            return GuardedFunc(
                () =>
                    {
                        s_Logger.DebugFormat("Remove: injection = {0}", item);
                        if (IsReadOnly)
                        {
                            throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
                        }

                        // Injections without an Id are removed locally only, since no controller
                        // entry is created for them here.
                        if ((item != null) && !string.IsNullOrEmpty(item.Id) && m_List.Contains(item))
                        {
                            CheckRemoveStateCondition(item.Status);

                            RemoveInstControllerInjections(m_List.IndexOf(item), 1);
                        }

                        // m_List.Remove removes the first match, which is the same position
                        // IndexOf sent to the controller.
                        return m_List.Remove(item);
                    });
        }

        /// <summary>
        /// Enumerates the live list, so changing the collection during enumeration makes
        /// List&lt;T&gt; throw InvalidOperationException.
        /// </summary>
        public IEnumerator<ISiiInjection> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the controller sequence, when an instrument is set, before clearing the local
        /// list; checkReadonly false skips the read-only check.
        /// </summary>
        internal void Clear(bool checkReadonly)
        {
            if (checkReadonly && IsReadOnly)
            {
                throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
            }

            // Without an instrument only the local list is cleared.
            if (SdkInstrument != null)
            {
                var instrument = InstrumentControllerConnection.GetWcfInstrument(SdkInstrument);
                Util.InstrumentActionWithTakeControlRetries(
                    () => instrument.SetTransientSequence(new SerializedSequence((byte[])null)),
                    instrument, m_Config.MaxRetryTakeControl);
            }

            // Runs only after the controller call returned, so a failed WCF call leaves the local
            // list as it was.
            m_List.Clear();
        }

        /// <summary>
        /// An injection counts as new only when it is non-null, Idle and has an empty Id;
        /// CreateSdkInjection gives Injection instances an Id, so adding one of those twice is
        /// refused.
        /// </summary>
        private static void CheckNewInjection(ISiiInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(Resource.ERR_InjectionIsNull);
            }

            // A non-empty Id means the injection was already placed, so it is refused as already
            // present.
            if ((injection.Status != SiiInjectionStatus.Idle) || !string.IsNullOrEmpty(injection.Id))
            {
                throw new SiiControlException(
                    string.Format(Resource.ERR_InjectionAlreadyPresent, injection.Id));
            }
        }

        /// <summary>
        /// Checks index against existing positions only (0 to Count-1), unlike
        /// CheckInsertOperation, which also allows Count.
        /// </summary>
        private void CheckIndexRange(int index)
        {
            if ((index < 0) || (index >= m_List.Count))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        /// <summary>
        /// Idle, Finished and Interrupted injections can be removed; any other status means the
        /// injection is in progress and removal is refused.
        /// </summary>
        private static void CheckRemoveStateCondition(SiiInjectionStatus status)
        {
            if ((status != SiiInjectionStatus.Interrupted) && (status != SiiInjectionStatus.Finished) &&
                (status != SiiInjectionStatus.Idle))
            {
                throw new SiiControlNotAllowedException(Resource.ERR_RemoveInjectionsWrongState);
            }
        }

        /// <summary>
        /// Shared check for every insert path: the collection must be writable and the target slot
        /// must be open.
        /// </summary>
        private void CheckInsertOperation(int index)
        {
            // if IsReadOnly is true the injection has been started and it cannot be changed anymore.
            if (IsReadOnly)
            {
                throw new ReadOnlyException(Resource.ERR_ReadOnlyException);
            }

            // Count itself is allowed, because inserting there means appending.
            if ((index < 0) || (index > m_List.Count))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // Example: with statuses Finished, Running, Idle, index 1 fails because Running sits
            // there, while index 2 (Idle) and index 3 (append) pass.
            if ((index < m_List.Count) && (m_List[index].Status != SiiInjectionStatus.Idle))
            {
                throw new IndexOutOfRangeException(Resource.ERR_IndexOutOfRange);
            }
        }

        /// <summary>
        /// Builds a temporary SDK injection, sends its compressed serialized form to the controller
        /// at the given index, then deletes and disposes the SDK item, which is only used to
        /// produce the payload.
        /// </summary>
        private void InsertInstControllerInjection(int instControllerIndex, ISiiInjection injection)
        {
            var sdkInjection = CreateSdkInjection(injection);
            var instController = InstrumentControllerConnection.GetWcfInstrument(SdkInstrument);

            // The controller takes a list of compressed payloads; here the list has a single
            // element.
            var injections = new[] { CmDataWriter.SerializeObjectToCompressedData(sdkInjection.GetAdaptee()) };
            // The call is retried according to MaxRetryTakeControl through
            // Util.InstrumentActionWithTakeControlRetries.
            Util.InstrumentActionWithTakeControlRetries(
                () => instController.SetTransientInjections(
                    new SerializedInjections(instControllerIndex, injections)),
                instController, m_Config.MaxRetryTakeControl);
            ((IDataItem) sdkInjection).Delete();
            sdkInjection.Dispose();
            s_Logger.InfoFormat("Inserted {0} at index {1}.", injection, instControllerIndex);
        }

        /// <summary>
        /// Serializes all injections first and then inserts them with one controller call starting
        /// at sdkIndex; internalIndex is used only for log messages.
        /// </summary>
        private void InsertInstControllerInjections(int sdkIndex, IEnumerable<ISiiInjection> siiInjections)
        {
            List<byte[]> instrumentInjections = new List<byte[]>();
            int internalIndex = sdkIndex;
            foreach (var injection in siiInjections)
            {
                using (var sdkInjection = CreateSdkInjection(injection))
                {
                    // Each SDK item is deleted and disposed as soon as its payload is captured, so
                    // only the byte arrays stay alive until the call.
                    instrumentInjections.Add(CmDataWriter.SerializeObjectToCompressedData(sdkInjection.GetAdaptee()));
                    ((IDataItem)sdkInjection).Delete();
                    s_Logger.InfoFormat("Inserted {0} at index {1}.", injection, internalIndex++);
                }
            }

            // A conversion failure in CreateSdkInjection throws before this point, so nothing is
            // sent for the batch.
            IWcfInstrument instController = InstrumentControllerConnection.GetWcfInstrument(SdkInstrument);
            Util.InstrumentActionWithTakeControlRetries(
                () => instController.SetTransientInjections(
                    new SerializedInjections(sdkIndex, instrumentInjections)),
                instController, m_Config.MaxRetryTakeControl);
        }

        /// <summary>
        /// Appends one injection at index Count, so it must be called before m_List grows.
        /// </summary>
        private void AddInstControllerInjection(ISiiInjection injection)
        {
            var sdkInjection = CreateSdkInjection(injection);
            var instController = InstrumentControllerConnection.GetWcfInstrument(SdkInstrument);

            var injections = new[] { CmDataWriter.SerializeObjectToCompressedData(sdkInjection.GetAdaptee()) };
            // Count still holds the old length here, which is the append position on the
            // controller.
            Util.InstrumentActionWithTakeControlRetries(
                () => instController.SetTransientInjections(
                    new SerializedInjections(Count, injections)),
                instController, m_Config.MaxRetryTakeControl);
            ((IDataItem) sdkInjection).Delete();
            sdkInjection.Dispose();
            s_Logger.InfoFormat("Added Injection {0}", injection);
        }

        /// <summary>
        /// Batch version of AddInstControllerInjection: all payloads go in one call starting at the
        /// current end of the list.
        /// </summary>
        private void AddInstControllerInjections(IEnumerable<ISiiInjection> siiInjections)
        {
            List<byte[]> instControllerInjections = new List<byte[]>();
            // Captured before any change, since m_List is extended by the caller only after this
            // call returns.
            int startIndex = m_List.Count;
            int internalIndex = 0;
            foreach (var injection in siiInjections)
            {
                using (IInjection sdkInjection = CreateSdkInjection(injection))
                {
                    instControllerInjections.Add(
                        CmDataWriter.SerializeObjectToCompressedData(sdkInjection.GetAdaptee()));
                    ((IDataItem)sdkInjection).Delete();
                    s_Logger.InfoFormat(
                        "Inserted {0} at index {1}.",
                        injection,
                        startIndex + internalIndex++);
                }
            }

            var instController = InstrumentControllerConnection.GetWcfInstrument(SdkInstrument);
            Util.InstrumentActionWithTakeControlRetries(
                () => instController.SetTransientInjections(
                    new SerializedInjections(startIndex, instControllerInjections)),
                instController, m_Config.MaxRetryTakeControl);
        }

        /// <summary>
        /// Maps an injection onto a new SDK injection item; the caller owns the result and must
        /// delete and dispose it.
        /// </summary>
        private IInjection CreateSdkInjection(ISiiInjection injection)
        {
            var sdkInjection = m_CmSdk.GetItemFactory().CreateInjection(string.Empty);

            // Only set the local injection ID.
            sdkInjection.ReplicateId.Value = Guid.NewGuid().ToString("N");
            // The new 32-hex-digit GUID ("N" format) serves as both replicate Id and name of the
            // SDK item.
            sdkInjection.Name = sdkInjection.ReplicateId.Value;

            // Only the concrete Injection type gets the Id written back; other implementations
            // keep their Id unchanged.
            var realInjection = injection as Injection;
            if (realInjection != null)
            {
                realInjection.Id = sdkInjection.ReplicateId.Value;
            }


            // The method name is looked up in m_MethodCache and the mapped SdkMethodName is stored
            // instead.
            sdkInjection.InstrumentMethodName.Value = m_MethodCache.GetMethodCacheItem(injection.MethodName).SdkMethodName;
            // Convert unit
            var newVolume = 0.0;
            // The volume is converted into the unit of the SDK injection's volume field; failure
            // throws unless the unit is NONE, in which case the value TryConvert wrote to
            // newVolume is kept.
            if (!m_CmSdk.GetUnitConverter()
                   .TryConvert(
                       injection.Volume.Unit,
                       sdkInjection.InjectionVolume.CmType.Unit,
                       injection.Volume.Value,
                       out newVolume) && injection.Volume.Unit != Unit.NONE)
            {
                ((IDataItem) sdkInjection).Delete();
                sdkInjection.Dispose();
                throw new SiiControlException(
                    string.Format("The injection volume unit {0} cannot be converted.", injection.Volume.Unit));
            }
            // The SDK item is deleted and disposed on the failure path above, so no orphan item
            // remains when the exception propagates.
            sdkInjection.InjectionVolume.Value = newVolume;

            sdkInjection.Position.Value = injection.Position;

            // Only Blank maps to Blank; every other type becomes SampleRun.
            sdkInjection.InjectionType = injection.Type == SiiInjectionType.Blank
                                             ? InjectionType.Blank
                                             : InjectionType.SampleRun;
            return sdkInjection;
        }

        /// <summary>
        /// Deletes count controller entries from instControllerIndex using the index-and-count form
        /// of SerializedInjections, with the same retry policy as the inserts.
        /// </summary>
        private void RemoveInstControllerInjections(int instControllerIndex, int count)
        {
            var instController = InstrumentControllerConnection.GetWcfInstrument(SdkInstrument);
            Util.InstrumentActionWithTakeControlRetries(
                () => instController.SetTransientInjections(
                    new SerializedInjections(instControllerIndex, count)),
                instController, m_Config.MaxRetryTakeControl);
            s_Logger.InfoFormat(
                "Deleted {0} injection(s) at index {1} from the instrument controller",
                count,
                instControllerIndex);
        }

        /// <summary>
        /// Runs func inside a log4net context built from m_Config and maps WCF failures to
        /// SiiControlRuntimeException. The catch order matters, since typed faults derive from
        /// FaultException, which derives from CommunicationException.
        /// </summary>
        private T GuardedFunc<T>(Func<T> func)
        {
            try
            {
                // The matching pop is in the finally block, so the context is removed on success
                // and on every exception path.
                Util.PushLog4NetContext(m_Config);
                return func();
            }
            catch (FaultException<InstrumentServerFault> exc)
            {
                s_Logger.Fatal("Call from instrument controller returned with an exception.");
                s_Logger.Fatal(exc);
                s_Logger.Fatal(exc.StackTrace);
                // Only the fault message is kept; the original fault is logged but not attached as
                // inner exception.
                var siiEx = new SiiControlRuntimeException(exc.Message);
                s_Logger.Fatal(siiEx);
                throw siiEx;
            }
            catch (FaultException<ControlMissingFault> exc)
            {
                s_Logger.Fatal("Control over the instrument controller has been stolen.");
                s_Logger.Fatal(exc);
                s_Logger.Fatal(exc.StackTrace);
                var siiEx = new SiiControlRuntimeException(exc.Message);
                s_Logger.Fatal(siiEx);
                throw siiEx;
            }
            catch (FaultException exc)
            {
                s_Logger.Fatal("Unhandled exception from instrument controller?");
                s_Logger.Fatal(exc);
                s_Logger.Fatal(exc.StackTrace);
                var siiEx = new SiiControlRuntimeException(exc.Message);
                s_Logger.Fatal(siiEx);
                throw siiEx;
            }
            catch (CommunicationException exc)
            {
                s_Logger.Fatal(exc);
                s_Logger.Fatal(exc.StackTrace);
                // Connection errors become SiiControlRuntimeException with the original exception
                // kept as inner exception.
                var siiEx = new SiiControlRuntimeException(
                    "The connection to the instrument controller has been lost",
                    exc);
                s_Logger.Fatal(siiEx);
                throw siiEx;
            }
            catch (Exception exc)
            {
                // Non-WCF exceptions, such as the read-only and range errors thrown by the checks,
                // are logged and rethrown unchanged.
                s_Logger.Fatal(exc);
                throw;
            }
            finally
            {
                Util.PopLog4NetContext();
            }
        }

        /// <summary>
        /// Equality used by the Hirschberg comparison: position, volume, type and method name must
        /// all match, with volumes compared in a relative tolerance and across units.
        /// </summary>
        private bool HirschbergEquals(ISiiInjection obj1, ISiiInjection other)
        {
            if (other == null)
            {
                return false;
            }

            // Two missing volumes count as equal; one missing and one present stay unequal because
            // neither branch below runs.
            var equalVolumes = (other.Volume == null) && (obj1.Volume == null);
            if ((obj1.Volume != null) && (other.Volume != null))
            {
                if (obj1.Volume.Unit == other.Volume.Unit)
                {
                    // The tolerance is 1e-15 of the larger magnitude. Example: 10 and
                    // 10.000000000000002 differ by about 1.8e-15, under the limit of 1e-14, so
                    // they match; two zero volumes give limit 0 and difference 0 and also match.
                    var limit = Math.Max(Math.Abs(obj1.Volume.Value), Math.Abs(other.Volume.Value)) * 1e-15;
                    equalVolumes = Math.Abs(obj1.Volume.Value - other.Volume.Value) <= limit;
                }
                else if (m_CmSdk != null)
                {
                    var unitConverter = m_CmSdk.GetUnitConverter();
                    double convertedValue;
                    // The other volume is converted into obj1's unit; if the conversion fails, or
                    // m_CmSdk is null, the volumes stay unequal.
                    if (unitConverter.TryConvert(other.Volume.Unit, obj1.Volume.Unit, other.Volume.Value, out convertedValue))
                    {
                        var limit = Math.Max(Math.Abs(obj1.Volume.Value), Math.Abs(convertedValue)) * 1e-15;
                        equalVolumes = Math.Abs(obj1.Volume.Value - convertedValue) <= limit;
                    }
                }
            }

            // Volume equality is combined with exact equality of position, type and method name.
            return 
                other.Position == obj1.Position &&
                equalVolumes &&
                other.Type == obj1.Type &&
                other.MethodName == obj1.MethodName;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Source of the item factory, which is flushed after most changes, and of the unit
        /// converter.
        /// </summary>
        private readonly ICmSdkProxy m_CmSdk;

        /// <summary>
        /// Supplies MaxRetryTakeControl for controller calls and the logging context pushed by
        /// GuardedFunc.
        /// </summary>
        private readonly SiiConfiguration m_Config;

        /// <summary>
        /// Maps an injection's method name to the SDK method name written by CreateSdkInjection.
        /// </summary>
        private readonly MethodCache m_MethodCache;

        #endregion
    }
}

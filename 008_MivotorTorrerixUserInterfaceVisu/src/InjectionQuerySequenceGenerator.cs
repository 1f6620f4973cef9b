using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Common;
using Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Utilities;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
    /// <summary>
    /// Class responsible for creating a new sequence from an injection query results.
    /// </summary>
    internal static class InjectionQuerySequenceGenerator
    {
        /// <summary>
        /// Parameters to create sequence from injection query results.
        /// </summary>
        public class SequenceCreationParameters
        {
            /// <summary>
            /// Creates a new instance of <see cref="SequenceCreationParameters"/>.
            /// </summary>
            /// <param name="sequenceUri">URI of sequence to be created.</param>
            /// <param name="injectionUris">Uri of injections to be included in generated sequence.</param>
            /// <param name="reportTemplateUris">Uri of report templates to be included in generated sequence.</param>
            /// <param name="viewSettingUris">Uri of view settings to be included in generated sequence.</param>
            /// <param name="comment">Comment for creating the new sequence.</param>
            /// <param name="markSequenceAsImported">Boolean value indicating whether to mark created sequence as imported.</param>
            public SequenceCreationParameters(
                Uri sequenceUri, 
                IEnumerable<Uri> injectionUris, 
                IEnumerable<Uri> reportTemplateUris, 
                IEnumerable<Uri> viewSettingUris, 
                string comment, 
                bool markSequenceAsImported)
            {
                if (sequenceUri == null) throw new ArgumentNullException("sequenceUri");

                SequenceUri = sequenceUri;
                InjectionUris = injectionUris;
                ReportTemplateUris = reportTemplateUris;
                ViewSettingUris = viewSettingUris;
                Comment = comment;
                MarkSequenceAsImported = markSequenceAsImported;
            }

            /// <summary>
            /// Gets URI of sequence to be created.
            /// </summary>
            public Uri SequenceUri { get; private set; }
            /// <summary>
            /// Gets Uri of injections to be included in generated sequence.
            /// </summary>
            public IEnumerable<Uri> InjectionUris { get; private set; }
            /// <summary>
            /// Gets Uri of report templates to be included in generated sequence.
            /// </summary>
            public IEnumerable<Uri> ReportTemplateUris { get; private set; }
            /// <summary>
            /// Gets Uri of view settings to be included in generated sequence.
            /// </summary>
            public IEnumerable<Uri> ViewSettingUris { get; private set; }
            /// <summary>
            /// Gets comment for creating the new sequence.
            /// </summary>
            public string Comment { get; private set; }
            /// <summary>
            /// Gets boolean value indicating whether to mark created sequence as imported.
            /// </summary>
            public bool MarkSequenceAsImported { get; private set; }
        }

        /// <summary>
        /// Class to store sequence name conflict resolution information.
        /// </summary>
        public class ConflictResolutionInfo
        {
            /// <summary>
            /// Creates a new instance of <see cref="ConflictResolutionInfo"/>.
            /// </summary>
            /// <param name="original">Original URI.</param>
            /// <param name="rename">New URI.</param>
            public ConflictResolutionInfo(Uri original, Uri rename)
            {
                Original = original;
                Rename = rename;
            }

            /// <summary>
            /// URI of original name of data item being copied.
            /// </summary>
            public Uri Original { get; private set; }

            /// <summary>
            /// URI of renamed data item which is copied in sequence being generated.
            /// </summary>
            public Uri Rename { get; private set; }

            /// <summary>
            /// Returns a string that represents the current object.
            /// </summary>
            public override string ToString()
            {
                // Custom-field entries carry their display name in the query. Data-item entries
                // use the path without its leading slash. Both sides are unescaped so the
                // tab-separated file shows readable names.
                if (!string.IsNullOrWhiteSpace(Original.Query))
                {
                    var name = Original.Query.TrimStart('?');
                    return Uri.UnescapeDataString(name + "\t" +
                           ((!string.IsNullOrWhiteSpace(Rename.Query)) ? Rename.Query.TrimStart('?') : Rename.ItemNameWithExtension()));
                }
                return Uri.UnescapeDataString(this.Original.AbsolutePath.Substring(1)) + "\t" + 
                    ((!string.IsNullOrWhiteSpace(Rename.Query)) ? Rename.Query.TrimStart('?') : Rename.ItemNameWithExtension());
            }
        }

        /// <summary>
        /// Generates a new sequence.
        /// </summary>
        /// <param name="sequenceCreationParameters">Sequence creation parameters.</param>
        /// <param name="reportProgress">An <see cref="Action" /> to report the progress.</param>
        /// <param name="isCancelling">Function used to determine whether to cancel.</param>
        /// <param name="conflictResolutionInfos">list of info objects for each item from original with a conflicting name that has been renamed</param>
        public static void GenerateSequence(SequenceCreationParameters sequenceCreationParameters, Action<int, object> reportProgress, Func<bool> isCancelling, out IList<ConflictResolutionInfo> conflictResolutionInfos)
        {
            var sequenceUri = sequenceCreationParameters.SequenceUri;

            var sequenceParentUri = sequenceUri.ParentUri();
            var sequenceName = sequenceUri.ItemName();
            ISequence sequence;
            try
            {
                using (var itemCache = new ItemCache())
                {
                    // Every ItemCache lookup below goes to this cache. The finally block resets
                    // Current to null, so nothing may touch the cache after GenerateSequence
                    // returns.
                    ItemCache.Current = itemCache;
                    sequence = new Sequence(sequenceName);

                    // The source-URL field must exist before any injection is copied. Each copied
                    // injection then fetches this field by its mapping name and fills it in, and
                    // the custom-field copy leaves it out.
                    AddCustomFieldForSourceUrl(sequence);

                    // This total is the denominator for every progress value. If all three URI
                    // lists are empty it is zero, and the double division gives NaN, which the int
                    // cast does not turn into a usable percentage. The lists are enumerated
                    // several times, so they should be collections and not one-shot queries.
                    var totalItemCount = sequenceCreationParameters.InjectionUris.Count() + sequenceCreationParameters.ViewSettingUris.Count() + sequenceCreationParameters.ReportTemplateUris.Count();

                    CopyViewSettings(sequenceCreationParameters, sequence);
                    var progressedItemCount = sequenceCreationParameters.ViewSettingUris.Count();

                    // Worked example: with 2 view settings, 3 report templates and 5 injections,
                    // this reports 2/10*100 = 20. The report templates bring it to 50, and each
                    // injection adds 10. Items skipped because TryGetItem fails still count in the
                    // total, so progress can stop below 100 until the final report.
                    var progressValue = (int)((double)progressedItemCount / totalItemCount * 100);
                    reportProgress(progressValue, Properties.Resources.CopyingViewSettings);

                    CopyReportTemplates(sequenceCreationParameters, sequence);
                    progressedItemCount += sequenceCreationParameters.ReportTemplateUris.Count();

                    progressValue = (int)((double)progressedItemCount / totalItemCount * 100);
                    reportProgress(progressValue, Properties.Resources.CopyingReportDefinitions);

                    conflictResolutionInfos = new List<ConflictResolutionInfo>();
                    // This map ties each source item URI to the URI of its copy. Injections that
                    // share a processing method, instrument method or library therefore reuse one
                    // copy instead of making a renamed duplicate each time.
                    var copiedUrisMap = new Dictionary<Uri, Uri>(UriHelper.UriComparer);
                    foreach (var injectionUri in sequenceCreationParameters.InjectionUris)
                    {
                        if (isCancelling())
                        {
                            // A cancel returns before DoFinalWork runs, so nothing is saved. The
                            // out list has already been assigned, so the caller still gets a list.
                            return;
                        }

                        IInjection sourceInjection;
                        if (ItemCache.TryGetItem(injectionUri, out sourceInjection))
                        {
                            var selectedPm = sourceInjection.ProcessingMethod;
                            var selectedIm = sourceInjection.InstrumentMethod;

                            // The processing and instrument methods are read from the source
                            // before the copy. CopyInjectionDependentData needs the source
                            // objects, because the copy's methods are changed only when the copied
                            // method's name differs.
                            var copiedInjection = sourceInjection.CopyTo(sequence, CopyOptions.MarkCopy) as IInjection;

                            CopyInjectionDependentData(sequence, copiedInjection, selectedPm, selectedIm, copiedUrisMap, conflictResolutionInfos);

                            var customField = copiedInjection.CustomFieldValues.GetByMappingName(Sequence.CreatedFromInjQueryResults_CustomFieldMappingName);
                            customField.Value.BindingValue = injectionUri.ToString();

                            CopyInjectionCustomFields(conflictResolutionInfos, sequence, sourceInjection, copiedInjection);

                            ++progressedItemCount;

                            progressValue = (int)((double)progressedItemCount / totalItemCount * 100);
                            reportProgress(progressValue, sourceInjection.Name);
                        }
                    }

                    if (sequenceCreationParameters.MarkSequenceAsImported)
                    {
                        sequence.DisplayingImportedResults = true;
                        sequence.Imported = true;
                    }
                    reportProgress(100, Properties.Resources.CreatingSequence);

                    DoFinalWork(sequence, sequenceUri, sequenceParentUri, sequenceCreationParameters.Comment, conflictResolutionInfos);
                }
            }
            finally
            {
                // Dropping the only reference before the flush keeps the new sequence and its data
                // types from holding items in the cache once it is cleared. This runs even after a
                // cancel returns early, so the cache never stays installed as current.
                sequence = null; // to be sure no sequence or datatype references into itemcache
                ItemCache.Flush();
                ItemCache.Current = null;
            }
        }

        private static void CopyInjectionCustomFields(IList<ConflictResolutionInfo> conflictResolutionInfos, ISequence sequence, IInjection sourceInjection,
                                                      IInjection copiedInjection)
        {
            if (sourceInjection.CustomFieldValues != null)
            {
                foreach (var customFieldValue in
                    sourceInjection.CustomFieldValues.Where(item => item.CustomField.MappingName != Sequence.CreatedFromInjQueryResults_CustomFieldMappingName))
                {
                    // Empty or whitespace values are not copied, so no field is created in the new
                    // sequence just for them.
                    if (!string.IsNullOrWhiteSpace(customFieldValue.Value.BindingValue))
                    {
                        var customField = customFieldValue.CustomField;

                        var copiedCustomField = FindOrCreateCustomField(customField, sequence.Injections.CustomFields, sourceInjection.Sequence.Url, sequence.Url, conflictResolutionInfos);

                        var copiedCustomFieldValue = copiedInjection.CustomFieldValues.GetByMappingName(copiedCustomField.MappingName);
                        copiedCustomFieldValue.Value.BindingValue = customFieldValue.Value.BindingValue;
                    }
                }
            }
        }


        /// <summary>
        /// Given a source custom field, searches for an exactly matching custom field in the provided custom field collection.
        /// If an element with the same name, but different type is found, iterates to create an unused name.
        /// If no field with the same name is found, copies the source field into the provided field collection.
        /// </summary>
        /// <param name="sourceField">the source field being copied</param>
        /// <param name="targetFieldCollection">the target field collection, if the field does not exist a copy will be created in the collection</param>
        /// <param name="sourceSequenceUri">the URI of the source sequence containing the original custom field</param>
        /// <param name="targetSequenceUri">the URI of the target sequence into which the custom field will be copied</param>
        /// <param name="conflictResolutionInfos">list of conflict resolutions containing any name changes which have been made</param>
        /// <returns>The field identical to or copied from the sourceField</returns>
        private static ICustomField FindOrCreateCustomField(ICustomField sourceField, ICustomFieldCollection targetFieldCollection, Uri sourceSequenceUri, Uri targetSequenceUri, IList<ConflictResolutionInfo> conflictResolutionInfos)
        {
            int index = 0;
            var nextNameToTry = sourceField.ShortName;
            while (true)
            {
                // Matching ignores case, so a field that differs only in case counts as the same
                // name. A field with the same name and an equal type definition is reused. A type
                // mismatch tries ShortName_1, ShortName_2 and so on until a free name or a
                // type-equal match turns up.
                var matchingField = targetFieldCollection.FirstOrDefault(field => field.ShortName.Equals(nextNameToTry, StringComparison.CurrentCultureIgnoreCase)) as ICustomField;

                // no field with this name exists, so we can create a copy using this name
                if (matchingField == null)
                {
                    // construct a long name which is a guid to prevent the possibility of a name collision when creating a new injections field
                    string guidName = Guid.NewGuid().ToString();

                    // create the copied custom field
                    var copiedField = new CustomField(guidName, nextNameToTry, guidName,
                                                      sourceField.TypeDefinition.Clone() as IType,
                                                      sourceField.ValueItemType);
                    targetFieldCollection.Add(copiedField);
                    AddCustomFieldConflictResolution(sourceField, copiedField, sourceSequenceUri, targetSequenceUri,
                                                     conflictResolutionInfos);
                    return copiedField;
                }

                // if the type of the field matches, we found a match
                if (matchingField.TypeDefinition.Equals(sourceField.TypeDefinition))
                {
                    AddCustomFieldConflictResolution(sourceField, matchingField, sourceSequenceUri, targetSequenceUri,
                                                     conflictResolutionInfos);
                    return matchingField;
                }

                // if an element matched the field name, but type does not, append the next sequential
                // number to the field name, and iterate to try again
                index++;
                nextNameToTry = sourceField.ShortName + "_" + index;
            }
        }


        private static void AddCustomFieldConflictResolution(ICustomField sourceField, ICustomField targetField, Uri sourceSequenceUri, Uri targetSequenceUri, IList<ConflictResolutionInfo> conflictResolutionInfos)
        {
            // only need to handle this if the name has been changed in the target copy
            if (targetField.ShortName.Equals(sourceField.ShortName, StringComparison.CurrentCultureIgnoreCase)) return;

            // build a URI to represent the original field being renamed using the source sequence name and the custom field short name
            var sourceUriBuilder = new UriBuilder(sourceSequenceUri)
                                       {
                                           Query =
                                               sourceSequenceUri.AbsolutePath.Substring(1) + " - " +
                                               string.Format(Properties.Resources.InjectionCustomVariableFormat, sourceField.ShortName)
                                       };

            // make sure we didn't already see this exact URI in a conflict resolution already
            if (conflictResolutionInfos.Any(item => item.Original.Query != null && item.Original.Query.Equals(sourceUriBuilder.Query, StringComparison.CurrentCultureIgnoreCase))) return;

            // build a URI to represent the renaming, using the target sequence and the new custom field short name
            var targetUriBuilder = new UriBuilder(targetSequenceUri)
                                       {
                                           Query = string.Format(Properties.Resources.InjectionCustomVariableFormat, targetField.ShortName)
                                       };
            conflictResolutionInfos.Add(new ConflictResolutionInfo(sourceUriBuilder.Uri, targetUriBuilder.Uri));
        }

        private static void AddCustomFieldForSourceUrl(ISequence sequence)
        {
            // The source URI is stored as a string of up to 255 characters.
            var stringType = new TypeString(255, string.Empty);
            var injectionFieldForOriginalUrl = new CustomField(Sequence.CreatedFromInjQueryResults_CustomFieldMappingName,
                                                               Properties.Resources.SourceInjectionUriShortName,
                                                               Properties.Resources.SourceInjectionUriLongName, stringType);
            sequence.Injections.CustomFields.Add(injectionFieldForOriginalUrl);
        }

        private static void CopyReportTemplates(SequenceCreationParameters sequenceCreationParameters, ISequence sequence)
        {
            foreach (var reportTemplateUri in sequenceCreationParameters.ReportTemplateUris)
            {
                IReportDefinition reportDefinition;
                if (ItemCache.TryGetItem(reportTemplateUri, out reportDefinition))
                {
                    reportDefinition.CopyTo(sequence);
                }
            }
        }

        private static void CopyViewSettings(SequenceCreationParameters sequenceCreationParameters, ISequence sequence)
        {
            foreach (var viewSettingUri in sequenceCreationParameters.ViewSettingUris)
            {
                IDataPresentationLayout viewSetting;
                if (ItemCache.TryGetItem(viewSettingUri, out viewSetting))
                {
                    viewSetting.CopyTo(sequence);
                }
            }
        }

        private static void CopyInjectionDependentData(ISequence sequence, IInjection injection, IProcessingMethod sourceProcessingMethod,
                                                       IInstrumentMethod sourceInstrumentMethod, Dictionary<Uri, Uri> urisMap, IList<ConflictResolutionInfo> conflictResolutionInfos)
        {
            if (sourceProcessingMethod != null)
            {
                Mivotor.Torrerix.Data.IDataItem copiedDataItem;
                var result = CopyDataItem(urisMap, sequence, sourceProcessingMethod, sequence.ProcessingMethods, conflictResolutionInfos, out copiedDataItem);
                // The reference is changed only when the copy was renamed. Otherwise the copied
                // injection keeps its reference by name.
                if (injection.ProcessingMethodName != copiedDataItem.Name)
                {
                    injection.ProcessingMethod = copiedDataItem as IProcessingMethod;
                }
                // Libraries are copied only the first time a processing method is copied. A reused
                // method already points at its libraries.
                if (result && sourceProcessingMethod.SpectraLibraryScreening.LibraryReferences.Count > 0)
                {
                    foreach (var spectraLibrary in GetSpectraLibraries(sourceProcessingMethod))
                    {
                        Mivotor.Torrerix.Data.IDataItem copiedSpectraLibrary;
                        CopyDataItem(urisMap, sequence, spectraLibrary, sequence.SpectraLibraries, conflictResolutionInfos, out copiedSpectraLibrary);
                        // The lookup matches a relative library reference by the file name of the
                        // source library URL. Only when the library copy was renamed is the
                        // reference moved to the new relative name.
                        var item = (copiedDataItem as IProcessingMethod).SpectraLibraryScreening.LibraryReferences.FirstOrDefault(item1 => item1.Url.ToString() == Path.GetFileName(spectraLibrary.Url.ToString()));
                        var name = copiedSpectraLibrary.Url.ItemName();
                        if (item != null && spectraLibrary.Url.ItemName() != name)
                        {
                            item.Url = new Uri(copiedSpectraLibrary.Url.ItemNameWithExtension(), UriKind.Relative);
                        }
                    }
                }
            }
            if (sourceInstrumentMethod != null)
            {
                Mivotor.Torrerix.Data.IDataItem copiedDataItem;
                CopyDataItem(urisMap, sequence, sourceInstrumentMethod, sequence.InstrumentMethods, conflictResolutionInfos, out copiedDataItem);
                if (injection.InstrumentMethodName != copiedDataItem.Name)
                {
                    injection.InstrumentMethod = copiedDataItem as IInstrumentMethod;
                }
            }
        }

        private static IEnumerable<ISpectraLibrary> GetSpectraLibraries(IProcessingMethod processingMethod)
        {
            // A method without a parent has no folder to resolve relative library references
            // against. Absolute references, and names with no library next to the method, are
            // skipped.
            return processingMethod.Parent == null
                ? Enumerable.Empty<ISpectraLibrary>()
                : from item in processingMethod.SpectraLibraryScreening.LibraryReferences.Where(item => !item.Url.IsAbsoluteUri)
                  let spectraLibrary = processingMethod.Parent.Children.SpectraLibraries.FirstOrDefault(
                      lib => lib.Name.Equals(Path.GetFileNameWithoutExtension(item.Url.ToString()), StringComparison.CurrentCulture))
                  where spectraLibrary != null
                  select spectraLibrary;
        }

        /// <summary>
        /// Copies the specified dataItem into specified sequence if it's not already copied by checking copied data uri map.
        /// </summary>
        /// <param name="copiedUriMap">The copied Uri map to keep log of copied items and their copied Uri.</param>
        /// <param name="sequence">The sequence where data should be copied.</param>
        /// <param name="dataItem">The data item that should be copied.</param>
        /// <param name="destinationItemList">item list into which copy is to be put</param>
        /// <param name="conflictResolutionInfoList">list of renames that are being performed</param>
        /// <param name="copiedDataItem">copied dataitem</param>
        private static bool CopyDataItem(IDictionary<Uri, Uri> copiedUriMap, ISequence sequence,
                                         Mivotor.Torrerix.Data.IDataItem dataItem, IDictionary<string, Mivotor.Torrerix.Data.IDataItem> destinationItemList, 
                                         IList<ConflictResolutionInfo> conflictResolutionInfoList, out Mivotor.Torrerix.Data.IDataItem copiedDataItem)
        {
            var sourceUri = dataItem.Url;
            if (!copiedUriMap.ContainsKey(sourceUri))
            {
                Mivotor.Torrerix.Data.IDataItem newDataItem;
                if (destinationItemList.ContainsKey(dataItem.Name))
                {
                    // The name is already taken in the new sequence, so the copy gets a duplicate
                    // name and the rename is recorded for the conflict file. Items reused through
                    // the map are never recorded twice.
                    var newName = ContainedObjectsHelper.CreateDuplicateName(dataItem, sequence);
                    newDataItem = dataItem.CopyTo(sequence, newName);
                    conflictResolutionInfoList.Add(new ConflictResolutionInfo(sourceUri, newDataItem.Url));
                }
                else
                {
                    newDataItem = dataItem.CopyTo(sequence);
                }
                copiedUriMap[sourceUri] = newDataItem.Url;
                copiedDataItem = newDataItem;
                return true;
            }
            // Reuse goes through the copy's item name, so this relies on the destination list
            // being keyed by item name. It returns false, which tells the caller the item's
            // libraries were already handled.
            copiedDataItem = destinationItemList[copiedUriMap[sourceUri].ItemName()];
            return false;
        }


        /// <summary>
        /// Finds a name for a temporary file
        /// </summary>
        /// <returns>Path to an available temporary text file</returns>
        private static string GetTempFilePath()
        {
            string tempName = string.Empty;

            bool foundFile = false;
            while (!foundFile)
            {
                tempName = Path.GetRandomFileName();

                //change the extension to .txt so the file is not invalid.
                tempName = Path.ChangeExtension(tempName, ".txt");

                tempName = Path.Combine(Path.GetTempPath(), tempName);
                // The random name is checked against existing files so that no existing temp file
                // is overwritten.
                foundFile = !File.Exists(tempName);
            }
            return tempName;
        }

        /// <summary>
        /// Write an ASCII text file containing the original and renamed item names
        /// </summary>
        /// <param name="renamed">collection of renaming information</param>
        /// <param name="fileName">the full path to the file that should be created</param>
        private static void WriteTemporaryConflictRenamesFile(IEnumerable<ConflictResolutionInfo> renamed, string fileName)
        {
            using (var writer = new StreamWriter(fileName))
            {
                // The tab is passed as a format argument to the header resource, so the header
                // columns line up with the tab-separated rows.
                writer.WriteLine(Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties.Resources.SaveInjectionQueryResultConflictResolutionHeaderRow, "\t");

                foreach (var info in renamed)
                {
                    writer.WriteLine(info);
                }
            }
        }

        private static void DoFinalWork(ISequence sequence, Uri destinationSequenceUri, Uri sequenceParentUri, string sequenceCreationComment, IList<ConflictResolutionInfo> renamingInfoList)
        {
            string temporaryConflictRenamesFileName = null;

            // RequiresNew with an unlimited timeout makes deleting an existing sequence, attaching
            // the conflict file and setting the parent commit or roll back together, however long
            // the save takes.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
            {
                // If the sequence already exist, delete it.
                Mivotor.Torrerix.Data.IDataItem destinationSequence;
                if (ItemCache.TryGetItem(destinationSequenceUri, out destinationSequence))
                {
                    // An existing sequence at the target URI is replaced. Because of the
                    // transaction, the delete takes effect only if the new sequence is saved too.
                    destinationSequence.Delete();
                }

                // create an associated file if there were conflicts.
                if (renamingInfoList.Count > 0)
                {
                    temporaryConflictRenamesFileName = CreateConflictRenamesFile(sequence, renamingInfoList);
                }

                var destination = ItemCache.GetOrCreateItem(sequenceParentUri) as IParentItem;
                // Setting the parent is what places the built sequence under the target folder
                // inside the transaction.
                sequence.Parent = destination;

                if (!string.IsNullOrEmpty(sequenceCreationComment))
                {
                    TransactionHelper.SetTransactionComment(Transaction.Current, sequenceCreationComment);
                }

                scope.Complete();
            }

            // finally clean up our temporary file now that the transaction is complete
            if (!string.IsNullOrEmpty(temporaryConflictRenamesFileName))
            {
                // The temp file is deleted only after the scope is disposed, because the
                // associated file reads it as its data source. If the transaction throws, the file
                // is left in the temp folder.
                File.Delete(temporaryConflictRenamesFileName);
            }
        }

        /// <summary>
        /// Create a file within the sequence which contains information about item conflicts and name changes
        /// </summary>
        /// <param name="sequence">the sequence to which the file should be added</param>
        /// <param name="renamed">details of any rename operations which were performed</param>
        /// <returns>if the rename operations were performed, the name of the temporary file which contains details of them</returns>
        private static string CreateConflictRenamesFile(ISequence sequence, IEnumerable<ConflictResolutionInfo> renamed)
        {
            // create an associated object to pick up the file
            var associatedFile = new AssociatedFile(Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties.Resources.SaveInjectionQueryResultRenameFileName + ".txt", false, Properties.Resources.ConflictRenames);

            // write the temporary file with the information about the conflicts and renames
            var tempFileSpec = GetTempFilePath();
            WriteTemporaryConflictRenamesFile(renamed, tempFileSpec);

            // import the temporary file into the new sequence
            associatedFile.SetData(tempFileSpec);

            // add the associated object
            sequence.AssociatedFiles.Add(associatedFile);

            // return the temporary file name
            return tempFileSpec;
        }
    }
}

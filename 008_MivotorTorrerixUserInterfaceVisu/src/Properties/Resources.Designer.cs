//------------------------------------------------------------------------------
// Strongly typed access to Resources.resx (written in the form the resource designer generates).
//------------------------------------------------------------------------------

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties {
    using System;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Chromatogram3DOnlyText {
            get { return ResourceManager.GetString("Chromatogram3DOnlyText", resourceCulture); }
        }

        internal static string ChromatogramLoadingText {
            get { return ResourceManager.GetString("ChromatogramLoadingText", resourceCulture); }
        }

        internal static string ChromatogramNoneText {
            get { return ResourceManager.GetString("ChromatogramNoneText", resourceCulture); }
        }

        internal static string ConflictRenames {
            get { return ResourceManager.GetString("ConflictRenames", resourceCulture); }
        }

        internal static string CopyingReportDefinitions {
            get { return ResourceManager.GetString("CopyingReportDefinitions", resourceCulture); }
        }

        internal static string CopyingViewSettings {
            get { return ResourceManager.GetString("CopyingViewSettings", resourceCulture); }
        }

        internal static string CreatingSequence {
            get { return ResourceManager.GetString("CreatingSequence", resourceCulture); }
        }

        internal static string DragColumnHeaderText {
            get { return ResourceManager.GetString("DragColumnHeaderText", resourceCulture); }
        }

        internal static string EmptyFilterListText {
            get { return ResourceManager.GetString("EmptyFilterListText", resourceCulture); }
        }

        internal static string ErrorDetailsLinkText {
            get { return ResourceManager.GetString("ErrorDetailsLinkText", resourceCulture); }
        }

        internal static string ErrorHintText {
            get { return ResourceManager.GetString("ErrorHintText", resourceCulture); }
        }

        internal static string ExecuteDataErrorText {
            get { return ResourceManager.GetString("ExecuteDataErrorText", resourceCulture); }
        }

        internal static string ExecuteErrorText {
            get { return ResourceManager.GetString("ExecuteErrorText", resourceCulture); }
        }

        internal static string ExecuteQueryHintText {
            get { return ResourceManager.GetString("ExecuteQueryHintText", resourceCulture); }
        }

        internal static string ExecuteSQLErrorText {
            get { return ResourceManager.GetString("ExecuteSQLErrorText", resourceCulture); }
        }

        internal static string FindNextText {
            get { return ResourceManager.GetString("FindNextText", resourceCulture); }
        }

        internal static string FindPreviousText {
            get { return ResourceManager.GetString("FindPreviousText", resourceCulture); }
        }

        internal static string GroupItemsText {
            get { return ResourceManager.GetString("GroupItemsText", resourceCulture); }
        }

        internal static string InjectionCustomVariableFormat {
            get { return ResourceManager.GetString("InjectionCustomVariableFormat", resourceCulture); }
        }

        internal static string InjectionNavigationGroupText {
            get { return ResourceManager.GetString("InjectionNavigationGroupText", resourceCulture); }
        }

        internal static string InjectionQueryPrintHeader {
            get { return ResourceManager.GetString("InjectionQueryPrintHeader", resourceCulture); }
        }

        internal static string InjectionQueryPrintJobTitle {
            get { return ResourceManager.GetString("InjectionQueryPrintJobTitle", resourceCulture); }
        }

        internal static string ItemPluralText {
            get { return ResourceManager.GetString("ItemPluralText", resourceCulture); }
        }

        internal static string ItemText {
            get { return ResourceManager.GetString("ItemText", resourceCulture); }
        }

        internal static string ItemsFoundFormat {
            get { return ResourceManager.GetString("ItemsFoundFormat", resourceCulture); }
        }

        internal static string NoItemsFoundText {
            get { return ResourceManager.GetString("NoItemsFoundText", resourceCulture); }
        }

        internal static string OverwriteItemLocked {
            get { return ResourceManager.GetString("OverwriteItemLocked", resourceCulture); }
        }

        internal static string SaveAsButtonText {
            get { return ResourceManager.GetString("SaveAsButtonText", resourceCulture); }
        }

        internal static string SaveInjectionQueryResultConflictResolutionHeaderRow {
            get { return ResourceManager.GetString("SaveInjectionQueryResultConflictResolutionHeaderRow", resourceCulture); }
        }

        internal static string SaveInjectionQueryResultInitialName {
            get { return ResourceManager.GetString("SaveInjectionQueryResultInitialName", resourceCulture); }
        }

        internal static string SaveInjectionQueryResultProgressCancelling {
            get { return ResourceManager.GetString("SaveInjectionQueryResultProgressCancelling", resourceCulture); }
        }

        internal static string SaveInjectionQueryResultProgressTitle {
            get { return ResourceManager.GetString("SaveInjectionQueryResultProgressTitle", resourceCulture); }
        }

        internal static string SaveInjectionQueryResultRenameFileName {
            get { return ResourceManager.GetString("SaveInjectionQueryResultRenameFileName", resourceCulture); }
        }

        internal static string SaveInjectionQueryResultSelfOverwriteError {
            get { return ResourceManager.GetString("SaveInjectionQueryResultSelfOverwriteError", resourceCulture); }
        }

        internal static string SaveInjectionQueryResultTitle {
            get { return ResourceManager.GetString("SaveInjectionQueryResultTitle", resourceCulture); }
        }

        internal static string SaveInjectionResultOutOfMemoryError {
            get { return ResourceManager.GetString("SaveInjectionResultOutOfMemoryError", resourceCulture); }
        }

        internal static string SearchCommandText {
            get { return ResourceManager.GetString("SearchCommandText", resourceCulture); }
        }

        internal static string SearchDataVaultPrintHeaderPrefix {
            get { return ResourceManager.GetString("SearchDataVaultPrintHeaderPrefix", resourceCulture); }
        }

        internal static string SequenceDefaultChannelName {
            get { return ResourceManager.GetString("SequenceDefaultChannelName", resourceCulture); }
        }

        internal static string SourceInjectionUriLongName {
            get { return ResourceManager.GetString("SourceInjectionUriLongName", resourceCulture); }
        }

        internal static string SourceInjectionUriShortName {
            get { return ResourceManager.GetString("SourceInjectionUriShortName", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ArrowHeadRight {
            get {
                object obj = ResourceManager.GetObject("ArrowHeadRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ChromatographyStudio_16x16 {
            get {
                object obj = ResourceManager.GetObject("ChromatographyStudio_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap DeleteColumn_16x16 {
            get {
                object obj = ResourceManager.GetObject("DeleteColumn_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap EditTable_16x16 {
            get {
                object obj = ResourceManager.GetObject("EditTable_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Error_16x16 {
            get {
                object obj = ResourceManager.GetObject("Error_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Filter_16x16 {
            get {
                object obj = ResourceManager.GetObject("Filter_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap FindNext_16x16 {
            get {
                object obj = ResourceManager.GetObject("FindNext_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap FindPrevious_16x16 {
            get {
                object obj = ResourceManager.GetObject("FindPrevious_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Group_16x16 {
            get {
                object obj = ResourceManager.GetObject("Group_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InsertColumn_16x16 {
            get {
                object obj = ResourceManager.GetObject("InsertColumn_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Print_16x16 {
            get {
                object obj = ResourceManager.GetObject("Print_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ReportFormula_16x16 {
            get {
                object obj = ResourceManager.GetObject("ReportFormula_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Save_16x16 {
            get {
                object obj = ResourceManager.GetObject("Save_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

// Stand-in for the platform console's framework: a console object is a view the console hosts; the
// console environment routes its menu commands to the selected object and asks it for the features
// it supports. The Start program plays the console (ConsoleEnvironment below).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting;

namespace Mivotor.Torrerix.ConsoleFramework
{
    public enum ConsoleObjectId { ElementViewObjectId, InjectionQueryViewObjectId }

    [Flags]
    public enum ConsoleFeatures
    {
        None = 0,
        CreateEditProcessing = 0x1,
        EditCopy = 0x2,
        EditCut = 0x4,
        EditPaste = 0x8,
        EditDelete = 0x10,
        EditRename = 0x20,
        DataEditable = 0x40,
        ObjectPaste = 0x80,
        ObjectRefresh = 0x100,
        ObjectSave = 0x200
    }

    public enum ConsoleObjectStatus { IteratedUriCollection, UriCollection }

    public interface IConsoleEnvironment
    {
        /// <summary>The data item selected in the console's navigation tree.</summary>
        IDataItem SelectedDataItem { get; }
        /// <summary>The console object that has the focus.</summary>
        ConsoleObjectBase SelectedObject { get; set; }
        ConsoleObjectBase GetConsoleObject(ConsoleObjectId id);
        /// <summary>Selects the item in the console's navigation tree.</summary>
        void NavigateToItem(Uri itemUri);
    }

    public abstract class ConsoleObjectBase
    {
        protected ConsoleObjectBase(IConsoleEnvironment consoleEnvironment)
        {
            ConsoleEnvironment = consoleEnvironment;
        }

        protected IConsoleEnvironment ConsoleEnvironment { get; private set; }

        protected abstract Control Control { get; }
        protected abstract ConsoleObjectId ObjectId { get; }
        protected abstract ConsoleFeatures SupportedFeatures { get; }

        protected virtual void Copy(params object[] arguments) { }
        protected virtual void Cut(params object[] arguments) { }
        protected virtual void Delete(params object[] arguments) { }
        protected virtual void ImportFrom(params object[] arguments) { }
        protected virtual void Refresh(params object[] arguments) { }
        protected virtual void Rename(params object[] arguments) { }
        protected virtual void SaveAs(params object[] arguments) { }
        protected virtual void SendTo(params object[] arguments) { }
        protected virtual void SelectPreviousPane(params object[] arguments) { }
        protected virtual void SelectNextPane(params object[] arguments) { }
        protected virtual void SelectFirstPane(params object[] arguments) { }
        protected virtual void SelectLastPane(params object[] arguments) { }
        protected virtual void CreateViewSettings(params object[] arguments) { }
        protected virtual void ShowProperties(object[] arguments) { }
        protected virtual object QueryStatus(ConsoleObjectStatus status) { return null; }

        // What the console calls on the object it hosts.
        public Control View { get { return Control; } }
        public ConsoleObjectId Id { get { return ObjectId; } }
        public ConsoleFeatures Features { get { return SupportedFeatures; } }
        public object GetStatus(ConsoleObjectStatus status) { return QueryStatus(status); }

        /// <summary>Runs a console command on the object; a feature it does not support is refused.</summary>
        public void Invoke(ConsoleFeatures feature, params object[] arguments)
        {
            if ((SupportedFeatures & feature) != feature)
                throw new InvalidOperationException(string.Format("The console object {0} does not support {1}.", ObjectId, feature));
            switch (feature)
            {
                case ConsoleFeatures.EditCopy: Copy(arguments); break;
                case ConsoleFeatures.EditCut: Cut(arguments); break;
                case ConsoleFeatures.EditDelete: Delete(arguments); break;
                case ConsoleFeatures.EditRename: Rename(arguments); break;
                case ConsoleFeatures.ObjectPaste: ImportFrom(arguments); break;
                case ConsoleFeatures.ObjectRefresh: Refresh(arguments); break;
                case ConsoleFeatures.ObjectSave: SendTo(arguments); break;
                default: throw new ArgumentOutOfRangeException("feature");
            }
        }

        public void InvokeSaveAs() { SaveAs(); }
        public void InvokeShowProperties() { ShowProperties(new object[0]); }
        public void InvokeCreateViewSettings() { CreateViewSettings(); }
        public void InvokeSelectPane(bool next) { if (next) SelectNextPane(); else SelectPreviousPane(); }
        public void InvokeSelectFirstPane() { SelectFirstPane(); }
        public void InvokeSelectLastPane() { SelectLastPane(); }
    }

    /// <summary>The console program: the objects it hosts, its selection, and a log of what it was asked.</summary>
    public class ConsoleEnvironment : IConsoleEnvironment
    {
        private readonly Dictionary<ConsoleObjectId, ConsoleObjectBase> m_Objects = new Dictionary<ConsoleObjectId, ConsoleObjectBase>();

        public IDataItem SelectedDataItem { get; set; }
        public ConsoleObjectBase SelectedObject { get; set; }
        public List<string> Log { get; } = new List<string>();

        public void Add(ConsoleObjectBase consoleObject) { m_Objects[consoleObject.Id] = consoleObject; }

        public ConsoleObjectBase GetConsoleObject(ConsoleObjectId id)
        {
            ConsoleObjectBase consoleObject;
            return m_Objects.TryGetValue(id, out consoleObject) ? consoleObject : null;
        }

        public void NavigateToItem(Uri itemUri)
        {
            Log.Add("navigate " + itemUri);
            IDataItem item;
            if (itemUri != null && ItemCache.TryGetItem(itemUri, out item))
                SelectedDataItem = item;
        }
    }

    public static class ConsoleHelper
    {
        /// <summary>Data can be edited when an item is selected that is neither deleted nor locked.</summary>
        public static bool IsDataEditable(IDataItem dataItem)
        {
            return dataItem != null && !dataItem.Deleted && !dataItem.Locked;
        }

        /// <summary>Passes a command on to another console object, when that object is there and supports it.</summary>
        public static void InvokeObjectFeature(IConsoleEnvironment environment, ConsoleObjectId id, ConsoleFeatures feature, object[] arguments)
        {
            var consoleObject = environment.GetConsoleObject(id);
            if (consoleObject != null && (consoleObject.Features & feature) == feature)
                consoleObject.Invoke(feature, arguments);
        }

        /// <summary>View settings are not kept by the stand-in; asking for them logs nothing and creates nothing.</summary>
        public static void CreateViewSettings(IParentItem parent)
        {
        }

        /// <summary>Prints the injections' batch report; the stand-in console prints their names and paths.</summary>
        public static void PrintInjections(BatchReportInjectionCollection injections, Form owner)
        {
            Printed.Add(injections.Select(injection => injection.Url + "\t" + injection.Name).ToList());
        }

        /// <summary>What PrintInjections was handed, in order.</summary>
        public static List<List<string>> Printed { get; } = new List<List<string>>();
    }
}

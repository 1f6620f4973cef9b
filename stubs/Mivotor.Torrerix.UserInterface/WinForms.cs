// Stand-in for the client's clipboard items (the URIs of copied data items and where they come
// from) and the sequence editor's clipboard format.
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.UserInterface.CommonControls.WinForms
{
    public enum ItemOrigin { DataVault, FileSystem }

    /// <summary>The URIs of copied data items, as the client puts them on the clipboard.</summary>
    [Serializable]
    public class UriItems : List<Uri>
    {
        public ItemOrigin ItemOrigin { get; set; }

        public void AddMany(IEnumerable<Uri> uris) { AddRange(uris); }
    }
}

namespace Mivotor.Torrerix.UserInterface.CommonControls.Extensions
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}

namespace Mivotor.Torrerix.SequenceEditorControl
{
    public static class SequenceEditorViewControl
    {
        /// <summary>The clipboard format of sequence entries.</summary>
        public const string ClipboardFormat = "Mivotor.Torrerix.SequenceEditor.UriItems";
    }
}

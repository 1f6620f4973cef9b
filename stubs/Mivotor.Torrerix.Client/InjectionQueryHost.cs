// Stand-in for the platform client's services that the injection query view calls: contained
// object icons, privileges and names; data vault status; chromatogram thumbnails and their cache
// format (PNG); channel names; the data presentation frames a result opens in, with their
// navigation groups; and the item properties dialog.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Functionality.DataItemUtilities;
using Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>The icons of the kinds of items a vault holds.</summary>
    public static class ContainedObjectType
    {
        private static readonly Type[] s_Kinds = { typeof(IInjection), typeof(ISequence), typeof(IDataSource), typeof(IInjectionQueryDataItem), typeof(IDataItem) };
        private static ImageList s_ImageList;

        public static ImageList ImageList
        {
            get
            {
                if (s_ImageList == null)
                {
                    s_ImageList = new ImageList { ImageSize = new Size(16, 16) };
                    foreach (var kind in s_Kinds)
                        s_ImageList.Images.Add(kind.Name, new Bitmap(16, 16));
                }
                return s_ImageList;
            }
        }

        /// <summary>The index of the item's kind in ImageList.</summary>
        public static int GetNormalImageIndex(IDataItem item)
        {
            for (int index = 0; index < s_Kinds.Length; index++)
                if (s_Kinds[index].IsInstanceOfType(item))
                    return index;
            return -1;
        }
    }

    public class PrivilegedActionResult
    {
        public PrivilegedActionResult(bool isAuthorized, string comment) { IsAuthorized = isAuthorized; Comment = comment; }
        public bool IsAuthorized { get; private set; }
        public string Comment { get; private set; }
    }

    public static class ContainedObjectsHelper
    {
        /// <summary>The comment the user gives to audited actions (the host's comment prompt).</summary>
        public static string AuditComment { get; set; }

        /// <summary>True when the logged-on user holds the privilege (AccessCheck.GrantedPrivileges).</summary>
        public static bool HasUserPrivilege(string privilege)
        {
            return AccessCheck.GrantedPrivileges.Contains(privilege);
        }

        /// <summary>The URI of the mounted vault that holds the item URI.</summary>
        public static Uri GetDataVaultUri(Uri itemUri)
        {
            var vault = DataVault.Mounted.FirstOrDefault(item => string.Equals(item.Url.ToString().TrimEnd('/'), itemUri.ToString().TrimEnd('/'), StringComparison.OrdinalIgnoreCase) ||
                                                                 itemUri.ToString().StartsWith(item.Url.ToString().TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase));
            return vault != null ? vault.Url : new Uri(itemUri.GetLeftPart(UriPartial.Authority) + "/" + itemUri.Segments.Skip(1).FirstOrDefault());
        }

        /// <summary>Authorized when the user holds every privilege; the comment is the one given, else the user's audit comment.</summary>
        public static PrivilegedActionResult AuthorizeAndComment(IDataItem item, IEnumerable<string> privileges, string comment)
        {
            bool authorized = item != null && privileges.All(HasUserPrivilege);
            return new PrivilegedActionResult(authorized, comment ?? AuditComment);
        }

        /// <summary>The item's name followed by " (2)", " (3)" ..., the first that the parent does not hold.</summary>
        public static string CreateDuplicateName(IDataItem item, IParentItem parent)
        {
            var taken = new HashSet<string>(parent.Children.Select(child => child.Name), StringComparer.CurrentCultureIgnoreCase);
            for (int number = 2; ; number++)
            {
                string name = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", item.Name, number);
                if (!taken.Contains(name))
                    return name;
            }
        }
    }

    public class DataVaultStatusManager
    {
        private readonly IDataSource m_DataVault;
        internal DataVaultStatusManager(IDataSource dataVault) { m_DataVault = dataVault; }

        public bool IsVaultAccessed { get; private set; }
        public bool IsVaultAccessible { get; private set; }
        public string Error { get; private set; }

        /// <summary>Connects to the vault: a vault that is offline is not accessible.</summary>
        public void CheckStatus()
        {
            var vault = m_DataVault as DataVault;
            IsVaultAccessible = vault == null || vault.Online;
            Error = IsVaultAccessible ? null : string.Format(CultureInfo.CurrentCulture, "The data vault {0} is not available.", m_DataVault.Name);
            IsVaultAccessed = true;
        }
    }

    public static class DataVaultStatusManagerHelper
    {
        public static DataVaultStatusManager GetDataVaultStatusManager(IDataSource dataVault)
        {
            return new DataVaultStatusManager(dataVault);
        }

        public static bool IsAccessible(IDataSource dataVault)
        {
            var manager = GetDataVaultStatusManager(dataVault);
            manager.CheckStatus();
            return manager.IsVaultAccessible;
        }
    }

    /// <summary>
    /// Thumbnails of an injection's chromatogram and the format they are cached in (PNG bytes).
    /// Plot styles are the numeric attributes of the data presentation layout's Plot element
    /// (TimeMin, TimeMax, SignalMin, SignalMax).
    /// </summary>
    public static class ChromatogramPlotCache
    {
        public const string ThreeDOnlyError = "The injection holds 3D data only.";
        public static readonly Size ThumbnailSize = new Size(150, 40);

        public static bool Is3DOnlyError(string error)
        {
            return string.Equals(error, ThreeDOnlyError, StringComparison.Ordinal);
        }

        public static byte[] ExtractMetafileData(Image image)
        {
            if (image == null)
                return null;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        public static Image GetImageFromData(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var image = Image.FromStream(stream))
                return new Bitmap(image);
        }

        public static Dictionary<string, object> ExtractPlotStyles(XmlDocument layout)
        {
            var styles = new Dictionary<string, object>(StringComparer.Ordinal);
            var plot = layout == null ? null : layout.SelectSingleNode("//Plot") as XmlElement;
            if (plot != null)
                foreach (XmlAttribute attribute in plot.Attributes)
                {
                    double number;
                    styles[attribute.Name] = double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : attribute.Value;
                }
            return styles;
        }
    }

    public static class DataVaultFavorites
    {
        /// <summary>The vault's name and host, as the console lists it.</summary>
        public static string DisplayName(IDataSource dataVault)
        {
            if (dataVault == null)
                return string.Empty;
            return dataVault.Url == null ? dataVault.Name : string.Format(CultureInfo.CurrentCulture, "{0} ({1})", dataVault.Name, dataVault.Url.Host);
        }
    }

    public static class DataVaultExceptionExtensions
    {
        /// <summary>The outermost data layer exception of the chain (unwrapping task exceptions), else the base exception.</summary>
        public static Exception GetMeaningfulDataException(Exception exception)
        {
            var aggregate = exception as AggregateException;
            if (aggregate != null)
                exception = aggregate.Flatten().InnerExceptions.FirstOrDefault() ?? exception;
            for (var current = exception; current != null; current = current.InnerException)
                if (current is DataException)
                    return current;
            return exception.GetBaseException();
        }
    }
}

namespace Mivotor.Torrerix.Functionality.DataItemUtilities
{
    /// <summary>Orders channel names by their text, numbers inside them by value (UV_2 before UV_10).</summary>
    public class ChannelNameComparer : IComparer<string>
    {
        public static readonly ChannelNameComparer Instance = new ChannelNameComparer();

        public int Compare(string x, string y)
        {
            var left = Regex.Split(x ?? string.Empty, @"(\d+)");
            var right = Regex.Split(y ?? string.Empty, @"(\d+)");
            for (int index = 0; index < Math.Min(left.Length, right.Length); index++)
            {
                long leftNumber, rightNumber;
                int order = long.TryParse(left[index], out leftNumber) && long.TryParse(right[index], out rightNumber)
                    ? leftNumber.CompareTo(rightNumber)
                    : string.Compare(left[index], right[index], StringComparison.CurrentCultureIgnoreCase);
                if (order != 0)
                    return order;
            }
            return left.Length.CompareTo(right.Length);
        }
    }

    public static class SequenceHelper
    {
        /// <summary>The channels of the injections' signals: those evaluated (with a chromatogram) in any injection, and the others.</summary>
        public static void GetChannelNames(IEnumerable<IInjection> injections, bool includeSpectralFields, out IList<string> evaluated, out IList<string> notEvaluated)
        {
            var signals = injections.Where(injection => injection != null && injection.Signals != null).SelectMany(injection => injection.Signals).ToList();
            var evaluatedNames = signals.Where(signal => signal.Chromatogram != null).Select(signal => signal.Channel.Name).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
            var otherNames = signals.Select(signal => signal.Channel.Name).Distinct(StringComparer.CurrentCultureIgnoreCase)
                .Where(name => !evaluatedNames.Contains(name, StringComparer.CurrentCultureIgnoreCase)).ToList();
            evaluatedNames.Sort(ChannelNameComparer.Instance);
            otherNames.Sort(ChannelNameComparer.Instance);
            evaluated = evaluatedNames;
            notEvaluated = otherNames;
        }
    }

    public static class InjectionPlotExtensions
    {
        /// <summary>The sequence's preferred channel when the injection has that signal, else empty.</summary>
        public static string GetResolvedPreferredChannel(this IInjection injection)
        {
            var sequence = injection.Sequence as Sequence;
            string preferred = sequence == null ? null : sequence.PreferredChannel;
            return !string.IsNullOrEmpty(preferred) && injection.Signals != null && injection.Signals.Any(signal => string.Equals(signal.Channel.Name, preferred, StringComparison.CurrentCultureIgnoreCase))
                ? preferred : string.Empty;
        }

        /// <summary>Draws the channel's signal as a line over the time range of the styles (else the signal's own).</summary>
        public static Image CreateChromatogramThumbnail(this IInjection injection, string channel, IDictionary<string, object> styles, out string error)
        {
            error = null;
            var signal = injection.Signals == null ? null : injection.Signals.FirstOrDefault(item => string.Equals(item.Channel.Name, channel, StringComparison.CurrentCultureIgnoreCase));
            if (signal == null)
            {
                error = injection.Signals != null && injection.Signals.Count == 0 && injection.SpectralFields != null && injection.SpectralFields.Count > 0
                    ? ChromatogramPlotCache.ThreeDOnlyError
                    : string.Format(CultureInfo.CurrentCulture, "The injection {0} has no channel {1}.", injection.Name, channel);
                return null;
            }
            if (signal.Points.Count < 2)
            {
                error = string.Format(CultureInfo.CurrentCulture, "The channel {0} of {1} holds no data.", channel, injection.Name);
                return null;
            }

            double timeMin = Style(styles, "TimeMin", signal.Points.Min(point => point.X));
            double timeMax = Style(styles, "TimeMax", signal.Points.Max(point => point.X));
            double signalMin = Style(styles, "SignalMin", signal.Points.Min(point => point.Y));
            double signalMax = Style(styles, "SignalMax", signal.Points.Max(point => point.Y));
            if (timeMax <= timeMin) timeMax = timeMin + 1;
            if (signalMax <= signalMin) signalMax = signalMin + 1;

            var size = ChromatogramPlotCache.ThumbnailSize;
            var bitmap = new Bitmap(size.Width, size.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var pen = new Pen(Color.Blue, 1))
            {
                graphics.Clear(Color.White);
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                var points = signal.Points
                    .Select(point => new PointF((float)((point.X - timeMin) / (timeMax - timeMin) * (size.Width - 1)),
                                                (float)((size.Height - 1) - (point.Y - signalMin) / (signalMax - signalMin) * (size.Height - 1))))
                    .ToArray();
                graphics.DrawLines(pen, points);
            }
            return bitmap;
        }

        private static double Style(IDictionary<string, object> styles, string name, double otherwise)
        {
            object value;
            return styles != null && styles.TryGetValue(name, out value) && value is double ? (double)value : otherwise;
        }
    }
}

namespace Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Common
{
    public static class PlotViewSettingsHelper
    {
        private static readonly string[] s_RangeStyles = { "TimeMin", "TimeMax", "SignalMin", "SignalMax" };

        /// <summary>True when a time or signal range style differs between the two, or either lacks one.</summary>
        public static bool IsDifferentTimeSignalRange(IDictionary<string, object> previous, IDictionary<string, object> current)
        {
            foreach (var name in s_RangeStyles)
            {
                object before, after;
                if (previous == null || current == null || !previous.TryGetValue(name, out before) || !current.TryGetValue(name, out after) || !Equals(before, after))
                    return true;
            }
            return false;
        }
    }
}

namespace Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>How a navigation group was formed: by which injection field the results were sorted or grouped.</summary>
    public enum SortGroupFieldInfoType
    {
        Content, Path, Sequence, Instrument, Approach, Postion, InjectVolume, InstrumentMethodName, ProcessingMethodName, Status,
        InjectTime, Weight, DilutionFactor, IstdAmount, Identification, ReplicateId, Comment, ConcentrationLevel, SpikeGroup, Guid
    }

    /// <summary>A named group of injections, or of subgroups, that a frame's navigator shows.</summary>
    public class InjectionNavigationGroup
    {
        public InjectionNavigationGroup(string name, IEnumerable<IInjection> injections)
        {
        }

        public InjectionNavigationGroup(string name, IEnumerable<InjectionNavigationGroup> groups)
        {
        }
    }
}

namespace Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>A data presentation frame the client opened: what it shows and which category is active.</summary>
    public class FrameInfo
    {
        internal FrameInfo(IDataItem item) { Item = item; }

        public IDataItem Item { get; private set; }

        public void ActivateFrame() { }
        public void SelectActiveCategory(string category) { }
        public void UpdateSortGroupInfo(InjectionNavigationGroup navigationGroup) { }
    }

    /// <summary>The client's open frames: one per sequence or query item.</summary>
    public static class FrameManager
    {
        private static readonly List<FrameInfo> s_Frames = new List<FrameInfo>();

        public static FrameInfo FindFrameOfItem(IDataItem item)
        {
            return item == null ? null : s_Frames.FirstOrDefault(frame => frame.Item == item || (frame.Item.Url != null && frame.Item.Url == item.Url));
        }

        public static FrameInfo OpenSequenceFrame(Sequence sequence, IInjection injection, string channel)
        {
            return Open(sequence);
        }

        public static FrameInfo OpenQueryFrame(IInjectionQueryDataItem query, InjectionNavigationGroup navigationGroup, IInjection injection, string channel, IDataPresentationLayout layout)
        {
            return Open(query);
        }

        private static FrameInfo Open(IDataItem item)
        {
            var frame = FindFrameOfItem(item);
            if (frame == null)
            {
                frame = new FrameInfo(item);
                s_Frames.Add(frame);
            }
            return frame;
        }
    }
}

namespace Mivotor.Torrerix.CommonControls.Printing.Utilities
{
    public static class PrintHeaderHelper
    {
        /// <summary>The query's name for a print header, with the user who prints it.</summary>
        public static string GetInjectionQueryNameWithOperator(IInjectionQueryDataItem query)
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} ({1})", query == null ? string.Empty : query.Name, Environment.UserName);
        }
    }
}

namespace Mivotor.Torrerix.CommonControls.ObjectProperties
{
    public static class DataItemHelper
    {
        /// <summary>The item's properties in a property grid; OK keeps the edits.</summary>
        public static DialogResult ShowItemProperties(IDataItem item, Control owner, object[] arguments)
        {
            using (var form = new Form { Text = item.Name, Width = 420, Height = 480, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = item };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(owner);
            }
        }
    }
}

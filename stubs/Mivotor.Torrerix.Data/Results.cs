// Stand-in for the platform's data layer: results (signals, chromatograms, peaks), processing
// methods with their components, custom fields and the enums the column manager uses, held in
// memory. Values are what the host sets on them; nothing is computed from raw data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;

namespace Mivotor.Torrerix.Data
{
    public enum CustomFieldContext { Sequence, Result, InjectionQuery, QueryColorField }
    public enum DataStatus { Finished = 0, Edit = 1, Running = 2, Interrupted = 3 }
    public enum SampleType { Unknown = 0, Standard = 1, Blank = 2, Validate = 3, Matrix = 4, Spiked = 5, Unspiked = 6 }
    public enum ItemTypeId { Sequence, InjectionQueries }

    /// <summary>A field (column) of the data model: its names and its typed value definitions.</summary>
    public interface IField
    {
        string ShortName { get; }
        string LongName { get; }
        string MappingName { get; }
        IEnumerable<KeyValuePair<string, IType>> TypeDefinitionCollection { get; }
    }

    public interface ICustomField : IField, ICloneable
    {
        /// <summary>The type of the field's values.</summary>
        IType TypeDefinition { get; }
        /// <summary>The class of the field's values.</summary>
        Type ValueItemType { get; }
    }

    /// <summary>A field held in memory.</summary>
    public class Field : IField
    {
        private readonly List<KeyValuePair<string, IType>> m_Types = new List<KeyValuePair<string, IType>>();

        public Field(string mappingName, string shortName, string longName, params KeyValuePair<string, IType>[] types)
        {
            MappingName = mappingName;
            ShortName = shortName;
            LongName = longName;
            m_Types.AddRange(types);
        }

        public string ShortName { get; set; }
        public string LongName { get; set; }
        public string MappingName { get; set; }
        public IEnumerable<KeyValuePair<string, IType>> TypeDefinitionCollection { get { return m_Types; } }
        protected List<KeyValuePair<string, IType>> Types { get { return m_Types; } }
    }

    /// <summary>A user-defined field (custom variable); clones copy its types.</summary>
    public class CustomField : Field, ICustomField
    {
        public CustomField(string name, IType type) : base(name, name, name, new KeyValuePair<string, IType>(name, type)) { }

        public CustomField(string mappingName, string shortName, string longName, IType type)
            : this(mappingName, shortName, longName, type, type is ITypeNumeric ? typeof(NumericValue) : typeof(StringValue)) { }

        public CustomField(string mappingName, string shortName, string longName, IType type, Type valueItemType)
            : base(mappingName, shortName, longName, new KeyValuePair<string, IType>(mappingName, type))
        {
            m_ValueItemType = valueItemType;
        }

        private Type m_ValueItemType;

        public IType TypeDefinition { get { return Types.Count == 0 ? null : Types[0].Value; } }
        public Type ValueItemType { get { return m_ValueItemType ?? (TypeDefinition is ITypeNumeric ? typeof(NumericValue) : typeof(StringValue)); } }

        public object Clone()
        {
            var clone = new CustomField(MappingName, null) { ShortName = ShortName, LongName = LongName, m_ValueItemType = m_ValueItemType };
            clone.Types.Clear();
            clone.Types.AddRange(Types.Select(pair => new KeyValuePair<string, IType>(pair.Key, (IType)pair.Value?.Clone())));
            return clone;
        }
    }

    public interface IFieldCollection : IEnumerable<IField>
    {
        void Add(IField field);
    }

    public class FieldCollection : List<IField>, IFieldCollection { }

    public interface ICustomFieldCollection : IFieldCollection { }

    public class CustomFieldCollection : FieldCollection, ICustomFieldCollection { }

    /// <summary>An object that holds custom formulas (a sequence or an injection query).</summary>
    public interface ICustomFormulaSource { }

    public partial interface IInjectionQueryDataItem : IDataItem { }

    public interface IChannel
    {
        string Name { get; }
    }

    public interface ISignal
    {
        IChannel Channel { get; }
        IChromatogram Chromatogram { get; }
        /// <summary>The raw data: retention time (min) and response pairs.</summary>
        IList<System.Drawing.PointF> Points { get; }
    }

    public interface IChromatogram
    {
        IChannel Channel { get; }
        string SignalUnit { get; }
        IEnumerable<IPeak> Peaks { get; }
    }

    public interface IPeakIdentification
    {
        StringValue Name { get; }
        IChannel GetMSQuantitationChannelIfEnabled();
    }

    public interface IUnidentifiedPeakGroup : IPeakIdentification { }

    public interface IComponentList : IEnumerable<IComponent> { }

    public class StandardMethod
    {
        public StringValue Channel { get; set; } = new StringValue();
    }

    public class Retention
    {
        public NumericValue Time { get; set; } = new NumericValue();
    }

    public class RetentionWindow
    {
        public NumericValue Width { get; set; } = new NumericValue();
    }

    public class PreviousRetention
    {
        public NumericValue NumberOfInjectionsForAverageValue { get; set; } = new NumericValue();
    }

    public interface IComponentCalibration
    {
        NumericValue ManualC0 { get; }
        NumericValue ManualC1 { get; }
        NumericValue ManualC2 { get; }
        NumericValue ManualC3 { get; }
    }

    public class CalibrationType : IComponentCalibration
    {
        public NumericValue ManualC0 { get; set; } = new NumericValue();
        public NumericValue ManualC1 { get; set; } = new NumericValue();
        public NumericValue ManualC2 { get; set; } = new NumericValue();
        public NumericValue ManualC3 { get; set; } = new NumericValue();
    }

    /// <summary>A component of a processing method (a substance to find and quantify).</summary>
    public interface IComponent : IPeakIdentification
    {
        StringValue Channel { get; }
        StringValue Group { get; }
        StringValue Comment { get; }
        StandardMethod StandardMethod { get; }
        StringValue ConcentrationUnit { get; }
        StringValue CasId { get; }
        StringValue ChemicalFormula { get; }
        Retention Retention { get; }
        RetentionWindow Window { get; }
        PreviousRetention PreviousRetention { get; }
        IComponentCalibration CalibrationType { get; }
        NumericValue Factor { get; }
        NumericValue LeftLimit { get; }
        NumericValue RightLimit { get; }
        NumericValue RetentionIndex { get; }
        NumericValue MolecularWeight { get; }
    }

    public class Component : IComponent
    {
        public Component(string name, string channel)
        {
            Name = new StringValue(name);
            Channel = new StringValue(channel);
        }

        public StringValue Name { get; }
        public StringValue Channel { get; }
        public StringValue Group { get; set; } = new StringValue();
        public StringValue Comment { get; set; } = new StringValue();
        public StandardMethod StandardMethod { get; } = new StandardMethod();
        public StringValue ConcentrationUnit { get; set; } = new StringValue();
        public StringValue CasId { get; set; } = new StringValue();
        public StringValue ChemicalFormula { get; set; } = new StringValue();
        public Retention Retention { get; } = new Retention();
        public RetentionWindow Window { get; } = new RetentionWindow();
        public PreviousRetention PreviousRetention { get; } = new PreviousRetention();
        public IComponentCalibration CalibrationType { get; } = new CalibrationType();
        public NumericValue Factor { get; set; } = new NumericValue();
        public NumericValue LeftLimit { get; set; } = new NumericValue();
        public NumericValue RightLimit { get; set; } = new NumericValue();
        public NumericValue RetentionIndex { get; set; } = new NumericValue();
        public NumericValue MolecularWeight { get; set; } = new NumericValue();
        public IChannel GetMSQuantitationChannelIfEnabled() { return null; }
        public override string ToString() { return Name.Value; }
    }

    public class ComponentList : List<IComponent>, IComponentList { }

    /// <summary>A processing method held in memory; only its components are stood in for.</summary>
    public class ProcessingMethodData : DataItem, IProcessingMethod
    {
        public ProcessingMethodData(string name) : base(name) { }
        public IComponentList Components { get; } = new ComponentList();
        public SpectraLibraryScreening SpectraLibraryScreening { get; } = new SpectraLibraryScreening();

        protected override void CopyStateTo(DataItem copy)
        {
            var method = (ProcessingMethodData)copy;
            ((ComponentList)method.Components).AddRange(Components);
            foreach (var reference in SpectraLibraryScreening.LibraryReferences)
                method.SpectraLibraryScreening.LibraryReferences.Add(new LibraryReference { Url = reference.Url });
        }
    }

    public class Channel : IChannel
    {
        public Channel(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    /// <summary>A peak with the values a report reads (by lower-case name: area, height, amount, rt ...).</summary>
    public class Peak : DataItem, IPeak
    {
        public Peak(IChromatogram chromatogram, IComponent component) : base(component == null ? "peak" : component.Name.Value)
        {
            Chromatogram = chromatogram;
            AssignedComponent = component;
        }

        public IChromatogram Chromatogram { get; }
        public IComponent AssignedComponent { get; }
        public IDictionary<string, double> Values { get; } = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
    }

    public class Chromatogram : IChromatogram
    {
        public Chromatogram(IChannel channel, string signalUnit)
        {
            Channel = channel;
            SignalUnit = signalUnit;
        }

        public IChannel Channel { get; }
        public string SignalUnit { get; }
        public List<IPeak> PeakList { get; } = new List<IPeak>();
        public IEnumerable<IPeak> Peaks { get { return PeakList; } }
    }

    public class Signal : ISignal
    {
        public Signal(IChannel channel, IChromatogram chromatogram)
        {
            Channel = channel;
            Chromatogram = chromatogram;
        }

        public IChannel Channel { get; }
        public IChromatogram Chromatogram { get; }
        public IList<System.Drawing.PointF> Points { get; } = new List<System.Drawing.PointF>();
    }

    /// <summary>The signals of an injection by channel name.</summary>
    public class SignalList : ISignalList
    {
        private readonly Dictionary<string, ISignal> m_Signals = new Dictionary<string, ISignal>(StringComparer.OrdinalIgnoreCase);

        public void Add(ISignal signal) { m_Signals[signal.Channel.Name] = signal; }
        public int Count { get { return m_Signals.Count; } }
        public bool TryGetValue(string name, out ISignal signal) { return m_Signals.TryGetValue(name ?? string.Empty, out signal); }
        public IEnumerator<ISignal> GetEnumerator() { return m_Signals.Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Mivotor.Torrerix.Data.Configuration
{
    public enum DataSourceType { FileSystem, Database, Lp }
}

namespace Mivotor.Torrerix.Data.Utilities
{
    public static class ProcessingMethod
    {
        public const string MsQuanChannelDisplayName = "MS_Quantitation";
        public const string TicChannelDisplayName = "TIC";
    }
}

namespace Mivotor.Torrerix.Data.Functionality
{
    /// <summary>Finds an injection's channel, signal and chromatogram by name.</summary>
    public static class InjectionFunctionality
    {
        public static IChannel TryGetChannel(this IInjection injection, string channelName)
        {
            ISignal signal;
            return injection?.Signals != null && injection.Signals.TryGetValue(channelName, out signal) ? signal.Channel : null;
        }

        public static ISignal TryGetSignal(this IInjection injection, IChannel channel)
        {
            ISignal signal;
            return channel != null && injection?.Signals != null && injection.Signals.TryGetValue(channel.Name, out signal) ? signal : null;
        }

        public static IChromatogram TryGetChromatogram(this IInjection injection, IChannel channel)
        {
            return injection.TryGetSignal(channel)?.Chromatogram;
        }
    }
}

namespace Mivotor.Torrerix.Functionality.DataItemUtilities
{
    using Mivotor.Torrerix.Data;

    public static class DataItemUtilities
    {
        public static IProcessingMethod TryGetProcessingMethod(this IInjection injection)
        {
            return injection?.ProcessingMethod;
        }
    }
}

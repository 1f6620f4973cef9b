// Stand-in for the platform's report categories: each category object answers its variables from
// the in-memory data items it was made for (a peak's stored values, an injection's fields, a
// chromatogram's signal unit ...). A variable the object does not hold is an unknown variable; a
// category without its data item (no peak for the component, no injection) answers with an error.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.Evaluation.ReportCategories
{
    /// <summary>A report object whose variables are named getters; a null getter result is "n.a.".</summary>
    public abstract class DataReportObject : IReportObject
    {
        private readonly string m_Name;
        private readonly Dictionary<string, Func<ReportValue>> m_Variables =
            new Dictionary<string, Func<ReportValue>>(StringComparer.OrdinalIgnoreCase);

        protected DataReportObject(string name, object dataItem)
        {
            m_Name = name;
            DataItem = dataItem;
        }

        /// <summary>The data item the object reads; null when the context has none.</summary>
        public object DataItem { get; }

        public IReportObjectDescription Description
        {
            get
            {
                var description = new ReportObjectDescription(m_Name);
                foreach (string id in m_Variables.Keys)
                    description.AddKnownVariableIdentifier(id);
                return description;
            }
        }

        protected void Add(string id, Func<ReportValue> getter)
        {
            m_Variables[id] = getter;
        }

        protected void Add(string id, Func<NumericValue> getter)
        {
            Add(id, () => ToReportValue(getter()));
        }

        protected void Add(string id, Func<StringValue> getter)
        {
            Add(id, () => new ReportValue(getter()?.Value ?? string.Empty));
        }

        protected static ReportValue ToReportValue(NumericValue value)
        {
            if (value == null || !value.Value.HasValue)
                return new ReportValue(new FormulaEvaluationException(ReportValue.NotAvailable));
            return new ReportValue(value.Value.Value);
        }

        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            Func<ReportValue> getter;
            if (!m_Variables.TryGetValue(identifier, out getter))
                throw FormulaEvaluationException.UnknownVariable(m_Name + "." + identifier);
            if (DataItem == null)
                return new ReportValue(new FormulaEvaluationException("No " + m_Name + " data for " + m_Name + "." + identifier));
            return getter();
        }

        public ReportValue GetDefaultValue()
        {
            throw FormulaEvaluationException.NoDefaultValue(m_Name);
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    /// <summary>Adds the categories to the context's description, so the formula editor knows their names.</summary>
    public static class ReportCategoryDescriptions
    {
        private static void Add(ReportObjectDescription description, params string[] ids)
        {
            foreach (string id in ids)
                description.AddKnownVariableIdentifier(id);
        }

        public static void AddGeneralCategory(this ReportObjectDescription d) { Add(d, "gen"); }
        public static void AddSequenceCategory(this ReportObjectDescription d, IInjection injection) { Add(d, "seq"); }
        public static void AddInjectionCategory(this ReportObjectDescription d, IInjection injection) { Add(d, "smp", "injection"); }
        public static void AddAuditTrailCategory(this ReportObjectDescription d, IInjection injection) { Add(d, "audit"); }
        public static void AddPreconditionCategory(this ReportObjectDescription d, IInjection injection) { Add(d, "precond"); }
        public static void AddChromatogramCategory(this ReportObjectDescription d, IProcessingMethod method) { Add(d, "chm"); }
        public static void AddDetectionParameterCategory(this ReportObjectDescription d, IProcessingMethod method) { Add(d, "det"); }
        public static void AddPeakCategories(this ReportObjectDescription d) { Add(d, "peak"); }
        public static void AddComponentCategory(this ReportObjectDescription d, IComponent component) { Add(d, "peaktab", "component"); }
        public static void AddUnidentifiedPeakGroupCategory(this ReportObjectDescription d, IProcessingMethod method) { Add(d, "uipeakgroup"); }
        public static void AddProcessingMethodCategory(this ReportObjectDescription d, IProcessingMethod method) { Add(d, "qnt", "procmeth"); }
        public static void AddInstrumentMethodCategory(this ReportObjectDescription d) { Add(d, "pgm", "instmeth"); }
        public static void AddGlobalFunctionsCategory(this ReportObjectDescription d) { }
        public static void AddCustomFormulasCategory(this ReportObjectDescription d, ISequence sequence, IInjectionQueryDataItem query,
            IEnumerable<ICustomFormulaSource> sources, ICustomFormulaSource source) { Add(d, "cf"); }
        public static void AddImportedPeakResultsCategories(this ReportObjectDescription d, IInjection injection) { Add(d, "peak_imported"); }
        public static void AddImportedChromatogramCategory(this ReportObjectDescription d, IInjection injection) { Add(d, "chm_imported"); }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.General
{
    public class GeneralReportObject : DataReportObject
    {
        public GeneralReportObject() : base("gen", Environment.MachineName)
        {
            Add("computer", () => new ReportValue(Environment.MachineName));
            Add("now", () => new ReportValue(DateTime.Now));
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.Peak
{
    public class PeakReportObject : DataReportObject
    {
        public PeakReportObject(IPeak peak, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
            : base("peak", peak)
        {
            var values = (peak as Mivotor.Torrerix.Data.Peak)?.Values;
            if (values != null)
                foreach (string name in values.Keys)
                {
                    string id = name;
                    Add(id, () => new ReportValue(values[id]));
                }
            Add("name", () => new ReportValue(peak.AssignedComponent?.Name.Value ?? string.Empty));
        }

        /// <summary>The peak of a component that has none in this chromatogram: each variable is an error.</summary>
        public PeakReportObject(IChromatogram chromatogram, IPeakIdentification component, ICustomFormulaSource customFormulaSource)
            : base("peak", null)
        {
            foreach (string id in new[] { "area", "height", "amount", "rt", "name" })
                Add(id, () => (ReportValue)null);
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.Chromatogram
{
    public class ChromatogramReportObject : DataReportObject
    {
        public ChromatogramReportObject(IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
            : base("chm", chromatogram)
        {
            Add("signalUnit", () => new ReportValue(chromatogram.SignalUnit ?? string.Empty));
            Add("channel", () => new ReportValue(chromatogram.Channel?.Name ?? string.Empty));
            Add("numberOfPeaks", () => new ReportValue(chromatogram.Peaks.Count()));
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.Sequence
{
    public class SequenceReportObject : DataReportObject
    {
        public SequenceReportObject(ISequence sequence) : base("seq", sequence)
        {
            Add("name", () => new ReportValue(sequence.Name ?? string.Empty));
            Add("numberOfInjections", () => new ReportValue(sequence.Children.Count));
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.Injection
{
    public class InjectionReportObject : DataReportObject
    {
        public InjectionReportObject(IInjection injection, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource, IChannel channel)
            : base("smp", injection)
        {
            Injection = injection;
            Add("name", () => new ReportValue(injection.Name ?? string.Empty));
            Add("position", () => injection.Position);
            Add("comment", () => injection.Comment);
            Add("injVol", () => injection.InjectVolume);
            Add("weight", () => injection.Weight);
            Add("dilution", () => injection.DilutionFactor);
            Add("istdAmount", () => injection.IstdAmount);
            Add("number", () => new ReportValue(injection.RelativeId + 1));
        }

        public IInjection Injection { get; }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.Component
{
    public class ComponentReportObject : DataReportObject
    {
        public ComponentReportObject(IPeakIdentification component, IInjection injection) : base("component", component)
        {
            var full = component as IComponent;
            Add("name", () => component.Name);
            if (full != null)
            {
                Add("group", () => full.Group);
                Add("retentionTime", () => full.Retention.Time);
                Add("concentrationUnit", () => full.ConcentrationUnit);
            }
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.InstrumentMethod
{
    public class InstrumentMethodReportObject : DataReportObject
    {
        public InstrumentMethodReportObject(IInstrumentMethod instrumentMethod) : base("pgm", instrumentMethod)
        {
            Add("name", () => new ReportValue(instrumentMethod.Name ?? string.Empty));
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.UnidentifiedPeakGroup
{
    public class UnidentifiedPeakGroupReportObject : DataReportObject
    {
        public UnidentifiedPeakGroupReportObject(IUnidentifiedPeakGroup group) : base("uipeakgroup", group)
        {
            Add("name", () => group.Name);
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.ProcessingMethod
{
    public class ProcessingMethodReportObject : DataReportObject
    {
        public ProcessingMethodReportObject(IProcessingMethod processingMethod, IInjection injection, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
            : base("qnt", processingMethod)
        {
            Add("name", () => new ReportValue(processingMethod.Name ?? string.Empty));
            Add("numberOfComponents", () => new ReportValue(processingMethod.Components.Count()));
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.DetectionParameter
{
    public class DetectionParameterReportObject : DataReportObject
    {
        public DetectionParameterReportObject(IProcessingMethod processingMethod, IChromatogram chromatogram, IPeak peak, string channelName, SampleType sampleType)
            : base("det", processingMethod)
        {
            Add("channel", () => new ReportValue(channelName ?? string.Empty));
            Add("sampleType", () => new ReportValue(sampleType.ToString()));
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.AuditTrail
{
    /// <summary>The audit trail of a peak, chromatogram or injection: the stand-in keeps no audit trail, so it has no variables.</summary>
    public class AuditTrailReportObject : DataReportObject
    {
        public AuditTrailReportObject(IPeak peak) : base("audit", peak) { }
        public AuditTrailReportObject(IChromatogram chromatogram) : base("audit", chromatogram) { }
        public AuditTrailReportObject(IInjection injection) : base("audit", injection) { }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories
{
    /// <summary>The preconditions of a chromatogram or injection: the stand-in keeps none, so it has no variables.</summary>
    public class PreconditionReportObject : DataReportObject
    {
        public PreconditionReportObject(IChromatogram chromatogram) : base("precond", chromatogram) { }
        public PreconditionReportObject(IInjection injection) : base("precond", injection) { }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.Imported
{
    /// <summary>Imported peak results: the in-memory data set imports none, so it has no variables.</summary>
    public class ImportedPeakReportObject : DataReportObject
    {
        public ImportedPeakReportObject(IPeak peak, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource) : base("peak_imported", peak) { }
    }

    public class ImportedChromatogramReportObject : DataReportObject
    {
        public ImportedChromatogramReportObject(IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource) : base("chm_imported", chromatogram) { }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.CustomFormulas
{
    /// <summary>The custom formulas of a sequence or query: the in-memory data set defines none, so it has no variables.</summary>
    public class CustomFormulasReportObject : DataReportObject
    {
        public CustomFormulasReportObject(ISequence sequence, IInjectionQueryDataItem query, IReportObject context, ICustomFormulaSource customFormulaSource)
            : base("cf", (object)sequence ?? query) { }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.GlobalFunctions
{
    /// <summary>The platform's global report functions: the stand-in holds none, so every name is left to the caller.</summary>
    public static class GlobalFunctionsReportObject
    {
        public static ReportValue TryGetValue(string identifier, IReportVariableArguments arguments)
        {
            return null;
        }
    }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.ReportContext
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}

namespace Mivotor.Torrerix.Evaluation.ReportCategories.Utilities
{
    using Mivotor.Torrerix.Evaluation.ReportCategories.Injection;

    public static class ReportFormulaUtilities
    {
        private static readonly string[] s_ChannelCategories = { "peak", "chm", "det", "audit", "precond", "peak_imported", "chm_imported", "component", "peaktab", "uipeakgroup" };
        private static readonly string[] s_ComponentCategories = { "peak", "component", "peaktab", "peak_imported" };

        /// <summary>Whether the formula reads a category that depends on the channel.</summary>
        public static bool RequiresChannel(this ReportFormula formula, ICustomFormulaSource customFormulaSource)
        {
            return formula.FindAllReportCategories().Any(c => s_ChannelCategories.Contains(c, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>Whether the formula reads a category that depends on the component.</summary>
        public static bool RequiresComponent(this ReportFormula formula, ICustomFormulaSource customFormulaSource)
        {
            return formula.FindAllReportCategories().Any(c => s_ComponentCategories.Contains(c, StringComparer.OrdinalIgnoreCase));
        }

        public static IEnumerable<IComponent> GetComponentsOfChannel(this IComponentList components, string channelName)
        {
            return components.Where(c => string.Equals(c.Channel.Value, channelName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Channels and components of the injection a report context stands on.</summary>
    public static class ParameterEditorControlUtilities
    {
        private static IInjection GetInjection(IReportObject context)
        {
            if (context == null)
                return null;
            ReportValue value = context.GetValue("injection", ReportVariableArguments.Empty);
            return value != null && value.IsReportObject ? (value.ReportObjectValue as InjectionReportObject)?.Injection : null;
        }

        public static IEnumerable<IComponent> GetAllComponents(IReportObject context)
        {
            return GetInjection(context)?.ProcessingMethod?.Components;
        }

        public static IEnumerable<IComponent> GetComponents(IReportObject context, string channelName)
        {
            return GetInjection(context)?.ProcessingMethod?.Components.GetComponentsOfChannel(channelName);
        }

        public static IEnumerable<string> GetChannelNames(IReportObject context)
        {
            return GetInjection(context)?.Signals?.Select(s => s.Channel.Name).ToList();
        }
    }
}

// Kept apart from the help stand-in: a part that sees this namespace resolves "Data.X" inside
// Mivotor.Torrerix.UserInterface.* to it instead of Mivotor.Torrerix.Data.
namespace Mivotor.Torrerix.UserInterface.Data
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker { }
}

/*
 * Acts as the root report object that resolves formula variables for one injection, component and
 * channel, and supplies the formula editor's category list through ReportContextDescription.
 * GetValue maps an identifier such as "peak" or "procmeth" to a category report object. That
 * object is built from the current Injection, Component, ChannelName, Query and custom formula
 * source. Unmatched identifiers fall back to global functions and otherwise throw
 * UnknownReportVariableException. The settable properties are read on every call, so callers set
 * them before evaluating and may change them between evaluations. The peak and chromatogram are
 * looked up afresh each time rather than cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Functionality;
using Mivotor.Torrerix.Evaluation.ReportCategories;
using Mivotor.Torrerix.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Torrerix.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Torrerix.Evaluation.ReportCategories.Component;
using Mivotor.Torrerix.Evaluation.ReportCategories.CustomFormulas;
using Mivotor.Torrerix.Evaluation.ReportCategories.DetectionParameter;
using Mivotor.Torrerix.Evaluation.ReportCategories.General;
using Mivotor.Torrerix.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Torrerix.Evaluation.ReportCategories.Imported;
using Mivotor.Torrerix.Evaluation.ReportCategories.Injection;
using Mivotor.Torrerix.Evaluation.ReportCategories.InstrumentMethod;
using Mivotor.Torrerix.Evaluation.ReportCategories.Peak;
using Mivotor.Torrerix.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Torrerix.Evaluation.ReportCategories.ReportContext;
using Mivotor.Torrerix.Evaluation.ReportCategories.Sequence;
using Mivotor.Torrerix.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Torrerix.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Context object to access the selected injection, channel, signal and results.
    /// </summary>
    public class ReportColumnContext : IReportObject
    {
        /// <summary>
        /// Query is fixed at construction; it is passed to several category objects and takes part
        /// in choosing the custom formula source.
        /// </summary>
        public ReportColumnContext(IInjectionQueryDataItem query)
        {
            Query = query;
        }

        /// <summary>
        /// Actual Injection
        /// </summary>
        public IInjection Injection
        {
            // Null is allowed: the cases below that dereference it either check it first or, as in
            // "det", are reached only when it is set.
            get;
            set;
        }

        /// <summary>
        /// Actual Component.
        /// </summary>
        public IComponent Component
        {
            get;
            set;
        }

        /// <summary>
        /// Actual channel name.
        /// </summary>
        public string ChannelName
        {
            get;
            set;
        }

        /// <summary>
        /// Actual Custom Formula Source
        /// </summary>
        public ICustomFormulaSource CustomFormulaSource
        {
            get;
            set;
        }

        /// <summary>
        /// Actual Custom Formula Sources
        /// </summary>
        public IEnumerable<ICustomFormulaSource> CustomFormulaSources
        {
            get;
            set;
        }

        /// <summary>
        /// The actual peak based on the component and the given injection and channel name.
        /// </summary>
        private IPeak ComponentPeak
        {
            // Recomputed on every read by searching the chromatogram's peaks, so repeated reads
            // within one GetValue call repeat the search.
            get { return GetPeakByComponent(Injection, ChannelName, Component); }
        }

        /// <summary>
        /// Query Item
        /// </summary>
        private IInjectionQueryDataItem Query
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the corresponding peak to the given component in the given injection.
        /// </summary>
        /// <param name="injection">possible injection.</param>
        /// <param name="channelName">possible channel name</param>
        /// <param name="component">component</param>
        /// <returns>the corresponding peak or null.</returns>
        private static IPeak GetPeakByComponent(IInjection injection, string channelName,
                                                IComponent component)
        {
            // A missing component, injection or channel name yields null without any further
            // lookup.
            if (component != null && injection != null && !String.IsNullOrEmpty(channelName))
            {
                IChannel channel;
                //MS peak assignment are maintained in MS_Quantitation channel
                if (String.Equals(channelName, "MS_Quantitation", StringComparison.OrdinalIgnoreCase))
                {
                    // For the MS_Quantitation channel, the channel comes from the component, which
                    // must implement IPeakIdentification or the cast throws InvalidCastException.
                    // For other names, the channel is looked up on the injection by name.
                    channel = ((IPeakIdentification)component).GetMSQuantitationChannelIfEnabled();
                }
                else
                {
                    channel = injection.TryGetChannel(channelName);
                }
                if (channel != null)
                {
                    // A channel without a chromatogram in this injection yields null.
                    IChromatogram chromatogram = injection.TryGetChromatogram(channel);
                    if (chromatogram != null)
                    {
                        foreach (IPeak peak in chromatogram.Peaks)
                        {
                            // Matching is by reference identity, and the first peak assigned to
                            // this component instance wins.
                            if (ReferenceEquals(peak.AssignedComponent, component))
                            {
                                return peak;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get Processing Method
        /// </summary>
        /// <returns>Processing Method for Database</returns>
        private IProcessingMethod GetProcessingMethod()
        {
            if (Injection != null)
            {
                // A null result is reported by the "qnt", "procmeth" and "det" cases as an error
                // value.
                return Injection.TryGetProcessingMethod();
            }
            return null;
        }

        /// <summary>
        /// Get Chromatogram depending on Peak or Channel Name.
        /// </summary>
        /// <param name="injection">Injection object</param>
        /// <param name="channelName">Channel Name</param>
        /// <param name="peak">Peak</param>
        /// <returns>Chromatogram</returns>
        internal static IChromatogram GetChromatogram(IInjection injection, string channelName, IPeak peak)
        {
            // A known peak takes precedence because it already carries its chromatogram; the
            // channel name is used only when there is no peak.
            if (peak != null)
            {
                return peak.Chromatogram;
            }
            if (!String.IsNullOrEmpty(channelName) && injection != null)
            {
                IChannel channel = injection.TryGetChannel(channelName);
                if (channel != null)
                {
                    return injection.TryGetChromatogram(channel);
                }
            }

            return null;
        }

        /// <summary>
        /// Return Proper Custom Formula Source
        /// </summary>
        /// <returns>Proper Custom Formula Source depending on given values</returns>
        private ICustomFormulaSource GetCustomFormulaSource()
        {
            // Precedence runs from the explicitly set source, to the query, to the injection's
            // sequence. When Query is set but does not implement ICustomFormulaSource, the result
            // is null and the sequence is not consulted.
            if (this.CustomFormulaSource != null)
            {
                return this.CustomFormulaSource;
            }

            if (Query != null)
            {
                return Query as ICustomFormulaSource;
            }
            if (Injection != null)
            {
                return Injection.Sequence as ICustomFormulaSource;
            }
            return null;
        }
        #region IReportObject Members

        public IReportObjectDescription Description
        {
            get
            {
                // A new description is built on each read from the current property values.
                return new ReportContextDescription(Injection, Component, GetProcessingMethod(),
                    Query, CustomFormulaSources, GetCustomFormulaSource());
            }
        }

        public ReportValue GetDefaultValue()
        {
            // Always throws: the context has no scalar value of its own, only the named categories
            // returned by GetValue.
            throw new Exception(Properties.Resources.ERR_NO_DEFAULT_VALUE);
        }

        /// <summary>
        /// Identifiers are matched case-insensitively by lowering them with the invariant culture,
        /// so "PEAK" and "peak" give the same object. The custom formula source is resolved once up
        /// front and handed to the categories that take one.
        /// </summary>
        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();

            switch (identifier.ToLowerInvariant())
            {
                case "gen":
                    return new ReportValue(new GeneralReportObject());
                case "peak":
                    // With a component peak present, the peak object wraps it. Otherwise it is
                    // built from the signal's chromatogram and the component, which is then cast
                    // to IPeakIdentification.
                    if (ComponentPeak != null)
                    {
                        return new ReportValue(new PeakReportObject(ComponentPeak, Query, customFormulaSource));
                    }
                    return new ReportValue(new PeakReportObject(GetChromatogram(), (IPeakIdentification)Component, customFormulaSource));
                case "chm":
                    return new ReportValue(new ChromatogramReportObject(GetChromatogram(), Query, customFormulaSource));
                case "seq":
                    ISequence sequence = null;
                    if (Injection != null)
                    {
                        // Here the sequence comes from Injection.Parent, while the "cf" case uses
                        // Injection.Sequence.
                        sequence = Injection.Parent as ISequence;
                    }
                    return new ReportValue(new SequenceReportObject(sequence));
                case "smp":
                case "injection":
                    IChannel channel = null;
                    if (Injection != null)
                    {
                        // The channel is resolved only when an injection exists; otherwise the
                        // injection object is built with a null channel.
                        channel = Injection.TryGetChannel(ChannelName);
                    }
                    return new ReportValue(new InjectionReportObject(Injection, Query, customFormulaSource, channel));
                case "peaktab":
                case "component":
                    // Component is cast to IPeakIdentification; a null component passes through
                    // the cast as null.
                    return new ReportValue(new ComponentReportObject((IPeakIdentification)Component, Injection));
                case "pgm":
                case "instmeth":
                    // InstrumentMethod is only present for Report Printing, so on the installation dialog we have to create a  dummy object
                    IInstrumentMethod instrumentMethod = (Injection == null) ? null : Injection.InstrumentMethod;
                    return new ReportValue(new InstrumentMethodReportObject(instrumentMethod));
                case "uipeakgroup":
                    // The 'as' cast gives null when the component is not an unidentified peak
                    // group, so the object is then built with null.
                    return new ReportValue(new UnidentifiedPeakGroupReportObject(Component as IUnidentifiedPeakGroup));
                case "qnt":
                case "procmeth":
                    IProcessingMethod procMethod = GetProcessingMethod();
                    // Without a processing method, the variable evaluates to a
                    // FormulaEvaluationException value instead of throwing, so the formula gets an
                    // error result.
                    if (procMethod == null)
                    {
                        return new ReportValue(new FormulaEvaluationException(Properties.Resources.ERR_NO_PROCESSINGMETHOD));
                    }
                    return new ReportValue(new ProcessingMethodReportObject(procMethod, Injection, Query, customFormulaSource));
                case "det":
                    IProcessingMethod procMethodDet = GetProcessingMethod();
                    if (procMethodDet == null)
                    {
                        return new ReportValue(new FormulaEvaluationException(Properties.Resources.ERR_NO_PROCESSINGMETHOD));
                    }
                    // Injection is non-null here: GetProcessingMethod returns null without an
                    // injection, and the check above turned that case into an error value. Its
                    // Type value is cast to SampleType.
                    return
                      new ReportValue(new DetectionParameterReportObject(procMethodDet, GetChromatogram(), ComponentPeak, ChannelName,
                          (SampleType)Injection.Type.Value));
                case "audit":
                    if (ComponentPeak != null)
                    {
                        return new ReportValue(new AuditTrailReportObject(ComponentPeak));
                    }
                    // ComponentPeak is null at this point, so the chromatogram comes from the
                    // injection and channel name. The audit trail falls back from peak to
                    // chromatogram to injection, using the most specific object available.
                    IChromatogram chromatogram = GetChromatogram(Injection, ChannelName, ComponentPeak);
                    if (chromatogram != null)
                    {
                        return new ReportValue(new AuditTrailReportObject(chromatogram));
                    }
                    return new ReportValue(new AuditTrailReportObject(Injection));
                case "precond":
                    // Same fallback as the audit case but without the peak level: the chromatogram
                    // if one resolves, otherwise the injection.
                    IChromatogram chromatogram1 = GetChromatogram(Injection, ChannelName, ComponentPeak);
                    if (chromatogram1 != null)
                    {
                        return new ReportValue(new PreconditionReportObject(chromatogram1));
                    }
                    return new ReportValue(new PreconditionReportObject(Injection));
                case "peak_imported":
                    // Imported peak values use ComponentPeak directly, so without an assigned peak
                    // the object receives null.
                    return new ReportValue(new ImportedPeakReportObject(ComponentPeak, Query, customFormulaSource));
                case "chm_imported":
                    return new ReportValue(new ImportedChromatogramReportObject(GetChromatogram(), Query, customFormulaSource));
                case "cf":
                    // The sequence is null when there is no injection, as in the description.
                    ISequence cfSequence = Injection != null ? Injection.Sequence : null;
                    return new ReportValue(new CustomFormulasReportObject(cfSequence, Query, this, customFormulaSource));
                default:
                    //first, we check if we can pick up that variable from one of our predefined categories.
                    //the GlobalFunctions are not specific to a SequenceObject so we have to add them here..
                    ReportValue result = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
                    // A null result means the identifier is not a global function either; the
                    // switch then exits and the exception below is thrown.
                    if (result != null)
                        return result;
                    break;
            }
            // Only the default case reaches this line, since every other case returns.
            throw new UnknownReportVariableException(identifier);
        }
        /// <summary>
        /// Retrieves chromatogram given the information available in the report mode for search.
        /// </summary>
        /// <returns>chromatogram</returns>
        private IChromatogram GetChromatogram()
        {
            IChromatogram chromatogram = null;
            // Needs an injection with a signal map and a non-empty channel name; otherwise null is
            // returned.
            if (Injection != null &&
                Injection.Signals != null &&
                !String.IsNullOrEmpty(ChannelName))
            {
                ISignal signal;
                // The signal map is first tried with the channel name as its key. Only on a miss
                // is the name resolved to a channel and that channel's signal fetched. A
                // chromatogram is returned only if a signal is found by either route.
                if (Injection.Signals.TryGetValue(ChannelName, out signal))
                {
                    chromatogram = signal.Chromatogram;
                }
                else
                {
                    IChannel channel = Injection.TryGetChannel(ChannelName);
                    if (channel != null)
                    {
                        signal = Injection.TryGetSignal(channel);
                        if (signal != null)
                        {
                            chromatogram = signal.Chromatogram;
                        }
                    }
                }
            }
            return chromatogram;
        }
        #endregion
    }
    /// <summary>
    /// Provides the function and variable categories for the formula editor in addition to the generic ones.
    /// </summary>
    internal class ReportContextDescription : ReportObjectDescription
    {
        /// <summary>
        /// Creates a description container that holds all function and variable categories available in the event context.
        /// </summary>
        /// <param name="injection">The current injection.</param>
        /// <param name="component">The current component.</param>
        /// <param name="procMethod">The current processing method.</param>
        /// <param name="query">The query to get the imported results.</param>
        /// <param name="sourcesList">List of custom formula sources.</param>
        /// <param name="customFormulaSource">The current custom formula source.</param>
        public ReportContextDescription(IInjection injection, IComponent component,
                                IProcessingMethod procMethod,
                                IInjectionQueryDataItem query,
                                IEnumerable<ICustomFormulaSource> sourcesList,
                                ICustomFormulaSource customFormulaSource)
            : base("Report Formula", 0)
        {
            // The sequence is derived from the injection for the custom formulas category and is
            // null without an injection.
            ISequence sequence = injection != null ? injection.Sequence : null;
            // Categories are added in a fixed order: general, then sequence, injection,
            // chromatogram, peak and method categories, then global functions, custom formulas and
            // imported results. Each category receives only the context it needs, and some receive
            // none.
            this.AddGeneralCategory();
            this.AddSequenceCategory(injection);
            this.AddInjectionCategory(injection);
            this.AddAuditTrailCategory(injection);
            this.AddPreconditionCategory(injection);
            this.AddChromatogramCategory(procMethod);
            this.AddDetectionParameterCategory(procMethod);
            this.AddPeakCategories();
            this.AddComponentCategory(component);
            this.AddUnidentifiedPeakGroupCategory(procMethod);
            this.AddProcessingMethodCategory(procMethod);
            this.AddInstrumentMethodCategory();
            this.AddGlobalFunctionsCategory();
            this.AddCustomFormulasCategory(sequence, query, sourcesList, customFormulaSource);
            this.AddImportedPeakResultsCategories(injection);
            this.AddImportedChromatogramCategory(injection);
        }
    }
}

/*
 * Supplies a host with the driver's scripts and their culture-dependent resources. GetScripts
 * lazily yields a fixed list of ScriptResource entries, each pairing a name with the matching
 * static member of PalPlusScripts, grouped from DoublePro through single commands. GetResources
 * returns a resource set from the same PalPlusScripts resource manager, chosen by the calling
 * thread's UI culture. The two methods share no instance state.
 */
namespace Telbezo.Palplus.Integration.Driver.Brimerel
{
    using System.Collections.Generic;
    using System.Resources;
    using System.Threading;

    /// <summary>
    /// Class that describes the provider for all scripts that are available in the Brimerel driver.
    /// </summary>
    public class BrimerelScriptExtensionProvider : IScriptExtensionProvider
    {
        /// <summary>
        /// Get the collection of ScriptResources that are available for this provider.
        /// </summary>
        /// <returns>Collection of script files resources.</returns>
        public IEnumerable<ScriptResource> GetScripts()
        {
            // Because this is an iterator, nothing below runs until the caller enumerates. Each
            // new enumeration builds fresh ScriptResource objects by reading the PalPlusScripts
            // members again, and a caller that stops early never reaches later entries. Each name
            // string is spelled the same as the member it is paired with.
            yield return new ScriptResource("DoublePro_Liquid_Basic", PalPlusScripts.DoublePro_Liquid_Basic);
            yield return new ScriptResource("DoublePro_Internal_Standard_Double", PalPlusScripts.DoublePro_Internal_Standard_Double);
            yield return new ScriptResource("DoublePro_Internal_Standard_Post", PalPlusScripts.DoublePro_Internal_Standard_Post);
            yield return new ScriptResource("DoublePro_Needle_Solvent_Wash", PalPlusScripts.DoublePro_Needle_Solvent_Wash);
            yield return new ScriptResource("DoublePro_Solvent_Flush_Double", PalPlusScripts.DoublePro_Solvent_Flush_Double);
            yield return new ScriptResource("DoublePro_Solvent_Flush_Post", PalPlusScripts.DoublePro_Solvent_Flush_Post);
            yield return new ScriptResource("DoublePro_Headspace", PalPlusScripts.DoublePro_Headspace);

            // Headspace scripts follow the DoublePro group, and the yield order here is the order
            // callers receive the entries in.
            yield return new ScriptResource("Headspace_Enrichment", PalPlusScripts.Headspace_Enrichment);
            yield return new ScriptResource("Headspace_Enrichment_Progressive", PalPlusScripts.Headspace_Enrichment_Progressive);
            yield return new ScriptResource("Headspace_Multiple_Extraction", PalPlusScripts.Headspace_Multiple_Extraction);

            // Liquid scripts, including enrichment variants of the basic and needle solvent wash
            // scripts.
            yield return new ScriptResource("Liquid_Basic", PalPlusScripts.Liquid_Basic);
            yield return new ScriptResource("Liquid_Basic_Enrichment", PalPlusScripts.Liquid_Basic_Enrichment);
            yield return new ScriptResource("Liquid_Internal_Standard_Double", PalPlusScripts.Liquid_Internal_Standard_Double);
            yield return new ScriptResource("Liquid_Internal_Standard_Post", PalPlusScripts.Liquid_Internal_Standard_Post);
            yield return new ScriptResource("Liquid_Needle_Solvent_Wash", PalPlusScripts.Liquid_Needle_Solvent_Wash);
            yield return new ScriptResource("Liquid_Needle_Solvent_Wash_Enrichment", PalPlusScripts.Liquid_Needle_Solvent_Wash_Enrichment);
            yield return new ScriptResource("Liquid_Solvent_Flush_Double", PalPlusScripts.Liquid_Solvent_Flush_Double);
            yield return new ScriptResource("Liquid_Solvent_Flush_Post", PalPlusScripts.Liquid_Solvent_Flush_Post);

            // Plain SPME scripts; the Arrow variants are yielded separately after these.
            yield return new ScriptResource("SPME_Overlap", PalPlusScripts.SPME_Overlap);
            yield return new ScriptResource("SPME_Progressive", PalPlusScripts.SPME_Progressive);

            // Arrow SPME
            yield return new ScriptResource("SPME_Arrow_Overlap", PalPlusScripts.SPME_Arrow_Overlap);
            yield return new ScriptResource("SPME_Arrow_Progressive", PalPlusScripts.SPME_Arrow_Progressive);

            // ITEX
            yield return new ScriptResource("ITEX_Overlap", PalPlusScripts.ITEX_Overlap);

            // Entries prefixed Cmd come after all method scripts, with the ITEX conditioning
            // command yielded last.
            yield return new ScriptResource("Cmd_Fiber_Conditioning", PalPlusScripts.Cmd_Fiber_Conditioning);
            yield return new ScriptResource("Cmd_Headspace_Syringe_Wash", PalPlusScripts.Cmd_Headspace_Syringe_Wash);
            yield return new ScriptResource("Cmd_Read_Barcode", PalPlusScripts.Cmd_Read_Barcode);
            yield return new ScriptResource("Cmd_Syringe_Wash", PalPlusScripts.Cmd_Syringe_Wash);

            // ITEX
            yield return new ScriptResource("Cmd_ITEX_Conditioning", PalPlusScripts.Cmd_ITEX_Conditioning);
        }

        /// <summary>
        /// Gets a ResourceSet with project extension resources used by scripts.
        /// </summary>
        /// <returns>The set of resources for the given culture.</returns>
        public ResourceSet GetResources()
        {
            // With createIfNotExists true, GetResourceSet loads the set if it is not already
            // cached. With tryParents true, it falls back through parent cultures: for a thread UI
            // culture of it-IT it tries it-IT, then it, then the invariant resources. The culture
            // comes from the thread that calls this method, not from the resourceCulture value
            // used by the PalPlusScripts properties.
            return PalPlusScripts.ResourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
        }
    }
}

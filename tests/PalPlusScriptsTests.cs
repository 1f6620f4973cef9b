/*
 * Checks BrimerelScriptExtensionProvider from two sides: its scripts must each carry the
 * PalPlusScripts resource text stored under their own name, and its labels must resolve through
 * resource culture fallback. The culture test changes the thread's UI culture and restores it in
 * finally, so the change can't leak into later tests on the same thread.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using Telbezo.Palplus.Integration.Driver.Brimerel;
using Xunit;

namespace Embedded.Tests
{
    public class PalPlusScriptsTests
    {
        [Fact]
        public void GetScriptsGivesEachScriptTheTextStoredUnderItsOwnName()
        {
            var scripts = new BrimerelScriptExtensionProvider().GetScripts().ToList();

            Assert.Equal(28, scripts.Count);
            // A distinct-name count equal to the total means no name repeats, so each lookup by
            // name below is unambiguous.
            Assert.Equal(28, scripts.Select(s => s.Name).Distinct().Count());
            foreach (var script in scripts)
                Assert.Equal(PalPlusScripts.ResourceManager.GetString(script.Name), script.ScriptText);
            // Order matters: every script after the first 23 must have a name starting with Cmd_.
            Assert.True(scripts.Skip(23).All(s => s.Name.StartsWith("Cmd_")));
        }

        [Fact]
        public void GetResourcesFallsBackFromTheThreadsUICultureToTheNeutralLabels()
        {
            var before = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-CH");
            try
            {
                var labels = new BrimerelScriptExtensionProvider().GetResources().Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value);

                Assert.Equal("Via (mm)", labels["SPMEProgressive_sampleVialDepth"]);
                // The expected value comes from the PalPlusScripts property, which resolves under
                // the same UI culture, so this holds whatever text the key carries.
                Assert.Equal(PalPlusScripts.SPMEProgressive_waitForReadinessAgitator, labels["SPMEProgressive_waitForReadinessAgitator"]);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}

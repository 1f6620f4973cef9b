// Stand-in for the PalPlus integration driver's host API: the interface a script extension provider
// (part 015) implements. Only the members the provider implements.
namespace Telbezo.Palplus.Integration.Driver
{
    using System.Collections.Generic;
    using System.Resources;

    /// <summary>Provides the scripts of an integration driver extension and the resources their labels use.</summary>
    public interface IScriptExtensionProvider
    {
        IEnumerable<ScriptResource> GetScripts();

        ResourceSet GetResources();
    }
}

// Stand-in for the PalPlus integration driver's host API: one named script that a script extension
// provider (part 015) hands to the driver.
namespace Telbezo.Palplus.Integration.Driver
{
    /// <summary>A named script text.</summary>
    public class ScriptResource
    {
        public ScriptResource(string name, string scriptText)
        {
            Name = name;
            ScriptText = scriptText;
        }

        public string Name { get; }

        public string ScriptText { get; }
    }
}

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// A side-by-side activation context for registration-free COM, made from a manifest file.
    /// Here the COM components are stand-ins loaded as plain .NET assemblies, so there is no
    /// context to switch: activating and deactivating change nothing.
    /// </summary>
    public class ComActivationContext
    {
        /// <summary>One activation of the context; handed back to Deactivate.</summary>
        public class Activation
        {
        }

        public ComActivationContext(string manifest)
        {
            Manifest = manifest;
        }

        public string Manifest { get; private set; }

        public Activation Activate()
        {
            return new Activation();
        }

        public void Deactivate(Activation activation)
        {
        }

        public void DestroyContext()
        {
        }
    }
}

using Mivotor.Torrerix.DDK.IC.Common.Properties;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Provides methods for reading string resources.
    /// </summary>
    public static class CommonResources
    {
        /// <summary>
        /// Tries to get a string resource.
        /// </summary>
        /// <param name="resourcesType">The resources type.</param>
        /// <param name="name">The name of the resource.</param>
        /// <param name="value">If succeeded, this method returns a nonempty string value containing the resource; otherwise, it returns the default value of the type of value.</param>
        /// <returns>true if it succeeds in getting the resource; otherwise, false. The exceptions thrown are only by malformed arguments and thus should not normally occur.</returns>
        public static bool TryGetResource<T>(ResourcesType resourcesType, string name, out T value)
        {
            // An empty or null name is a caller error, so it throws rather than returning false;
            // note the message is passed where the parameter name belongs.
            if (string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentException(@"Passed resource name is either null or empty", name);
            }

            value = default(T);
            var retVal = false;

            try
            {
                switch (resourcesType)
                {
                    case ResourcesType.Resources:
                        // The cast throws InvalidCastException if the stored object is not a T;
                        // only a missing manifest is caught below, so a wrong T escapes to the
                        // caller.
                        value = (T)Resources.ResourceManager.GetObject(name);
                        // A resource that exists but is null counts as a failure, so true always
                        // means a non-null value.
                        retVal = value != null;
                        break;
                    case ResourcesType.HelpId:
                        value = (T)Properties.HelpId.ResourceManager.GetObject(name);
                        retVal = value != null;
                        break;
                    case ResourcesType.Error:
                        value = (T)Error.ResourceManager.GetObject(name);
                        retVal = value != null;
                        break;
                    case ResourcesType.WellnessHelpId:
                        value = (T)WellnessHelpId.ResourceManager.GetObject(name);
                        retVal = value != null;
                        break;
                    // An unknown resources type returns false with the default value instead of
                    // throwing.
                    default:
                        value = default(T);
                        break;
                }
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                value = default(T);
            }

            return retVal;
        }
        
        /// <summary>
        /// Tries to get a string resource.
        /// </summary>
        /// <param name="resourcesType">The resources type.</param>
        /// <param name="name">The name of the resource.</param>
        /// <returns>If succeeded, this method returns a nonempty string value containing the resource; otherwise, it returns the default value of the type of value.</returns>
        public static T GetResource<T>(ResourcesType resourcesType, string name)
        {
            // The success flag is dropped, so a missing resource and a null resource both come
            // back as default(T).
            var value = default(T);
            TryGetResource(resourcesType, name, out value);
            return value;
        }
    }
}

//------------------------------------------------------------------------------
// Strongly typed access to InjectionColumnHeaderText.resx (written in the form the resource designer generates).
//------------------------------------------------------------------------------

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties {
    using System;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class InjectionColumnHeaderText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal InjectionColumnHeaderText() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties.InjectionColumnHeaderText", typeof(InjectionColumnHeaderText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Name {
            get { return ResourceManager.GetString("Name", resourceCulture); }
        }

        internal static string InjectionNo {
            get { return ResourceManager.GetString("InjectionNo", resourceCulture); }
        }

        internal static string Path {
            get { return ResourceManager.GetString("Path", resourceCulture); }
        }

        internal static string Sequence {
            get { return ResourceManager.GetString("Sequence", resourceCulture); }
        }

        internal static string Instrument {
            get { return ResourceManager.GetString("Instrument", resourceCulture); }
        }
    }
}

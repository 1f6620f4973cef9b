namespace Telbezo.Palplus.Integration.Driver.Brimerel {
    using System.Globalization;
    using System.Resources;

    // The rest of the PalPlusScripts resource class (PalPlusScripts.Designer.cs holds the labels): the
    // resource manager, the culture and the script texts.
    public partial class PalPlusScripts {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        public static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("Telbezo.Palplus.Integration.Driver.Brimerel.PalPlusScripts", typeof(PalPlusScripts).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Dual-head liquid injection, basic.
        /// </summary>
        public static string DoublePro_Liquid_Basic {
            get {
                return ResourceManager.GetString("DoublePro_Liquid_Basic", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Dual-head liquid injection with an internal standard drawn into the syringe with the sample.
        /// </summary>
        public static string DoublePro_Internal_Standard_Double {
            get {
                return ResourceManager.GetString("DoublePro_Internal_Standard_Double", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Dual-head liquid injection with an internal standard drawn after the sample.
        /// </summary>
        public static string DoublePro_Internal_Standard_Post {
            get {
                return ResourceManager.GetString("DoublePro_Internal_Standard_Post", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Dual-head liquid injection with a solvent wash of the needle.
        /// </summary>
        public static string DoublePro_Needle_Solvent_Wash {
            get {
                return ResourceManager.GetString("DoublePro_Needle_Solvent_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Dual-head liquid injection with a solvent flush drawn with the sample.
        /// </summary>
        public static string DoublePro_Solvent_Flush_Double {
            get {
                return ResourceManager.GetString("DoublePro_Solvent_Flush_Double", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Dual-head liquid injection with a solvent flush drawn after the sample.
        /// </summary>
        public static string DoublePro_Solvent_Flush_Post {
            get {
                return ResourceManager.GetString("DoublePro_Solvent_Flush_Post", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Dual-head headspace injection.
        /// </summary>
        public static string DoublePro_Headspace {
            get {
                return ResourceManager.GetString("DoublePro_Headspace", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Headspace injection with enrichment.
        /// </summary>
        public static string Headspace_Enrichment {
            get {
                return ResourceManager.GetString("Headspace_Enrichment", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Headspace injection with progressive enrichment.
        /// </summary>
        public static string Headspace_Enrichment_Progressive {
            get {
                return ResourceManager.GetString("Headspace_Enrichment_Progressive", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Headspace injection with multiple extraction.
        /// </summary>
        public static string Headspace_Multiple_Extraction {
            get {
                return ResourceManager.GetString("Headspace_Multiple_Extraction", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection, basic.
        /// </summary>
        public static string Liquid_Basic {
            get {
                return ResourceManager.GetString("Liquid_Basic", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection with enrichment.
        /// </summary>
        public static string Liquid_Basic_Enrichment {
            get {
                return ResourceManager.GetString("Liquid_Basic_Enrichment", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection with an internal standard drawn into the syringe with the sample.
        /// </summary>
        public static string Liquid_Internal_Standard_Double {
            get {
                return ResourceManager.GetString("Liquid_Internal_Standard_Double", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection with an internal standard drawn after the sample.
        /// </summary>
        public static string Liquid_Internal_Standard_Post {
            get {
                return ResourceManager.GetString("Liquid_Internal_Standard_Post", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection with a solvent wash of the needle.
        /// </summary>
        public static string Liquid_Needle_Solvent_Wash {
            get {
                return ResourceManager.GetString("Liquid_Needle_Solvent_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection with enrichment and a solvent wash of the needle.
        /// </summary>
        public static string Liquid_Needle_Solvent_Wash_Enrichment {
            get {
                return ResourceManager.GetString("Liquid_Needle_Solvent_Wash_Enrichment", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection with a solvent flush drawn with the sample.
        /// </summary>
        public static string Liquid_Solvent_Flush_Double {
            get {
                return ResourceManager.GetString("Liquid_Solvent_Flush_Double", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Liquid injection with a solvent flush drawn after the sample.
        /// </summary>
        public static string Liquid_Solvent_Flush_Post {
            get {
                return ResourceManager.GetString("Liquid_Solvent_Flush_Post", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a SPME extraction and injection, overlapping with the previous sample.
        /// </summary>
        public static string SPME_Overlap {
            get {
                return ResourceManager.GetString("SPME_Overlap", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a SPME extraction and injection, one sample after the other.
        /// </summary>
        public static string SPME_Progressive {
            get {
                return ResourceManager.GetString("SPME_Progressive", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a SPME Arrow extraction and injection, overlapping with the previous sample.
        /// </summary>
        public static string SPME_Arrow_Overlap {
            get {
                return ResourceManager.GetString("SPME_Arrow_Overlap", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a SPME Arrow extraction and injection, one sample after the other.
        /// </summary>
        public static string SPME_Arrow_Progressive {
            get {
                return ResourceManager.GetString("SPME_Arrow_Progressive", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a ITEX extraction and injection, overlapping with the previous sample.
        /// </summary>
        public static string ITEX_Overlap {
            get {
                return ResourceManager.GetString("ITEX_Overlap", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Command: condition the SPME fibre.
        /// </summary>
        public static string Cmd_Fiber_Conditioning {
            get {
                return ResourceManager.GetString("Cmd_Fiber_Conditioning", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Command: wash the headspace syringe.
        /// </summary>
        public static string Cmd_Headspace_Syringe_Wash {
            get {
                return ResourceManager.GetString("Cmd_Headspace_Syringe_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Command: read the vial's barcode.
        /// </summary>
        public static string Cmd_Read_Barcode {
            get {
                return ResourceManager.GetString("Cmd_Read_Barcode", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Command: wash the syringe.
        /// </summary>
        public static string Cmd_Syringe_Wash {
            get {
                return ResourceManager.GetString("Cmd_Syringe_Wash", resourceCulture);
            }
        }

        /// <summary>
        ///   Cerca una stringa localizzata simile a Command: condition the ITEX trap.
        /// </summary>
        public static string Cmd_ITEX_Conditioning {
            get {
                return ResourceManager.GetString("Cmd_ITEX_Conditioning", resourceCulture);
            }
        }
    }
}

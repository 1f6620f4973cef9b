namespace Telbezo.Palplus.Integration.Driver.Brimerel {
    /// <summary>
    ///   Classe di risorsa fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    public partial class PalPlusScripts {
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Via (mm).
        /// </summary>
        public static string SPMEProgressive_sampleVialDepth {
            get {
                return ResourceManager.GetString("SPMEProgressive_sampleVialDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Via SPED. (/sec).
        /// </summary>
        public static string SPMEProgressive_sampleVialPenetrationSpeed {
            get {
                return ResourceManager.GetString("SPMEProgressive_sampleVialPenetrationSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Utensile SPME.
        /// </summary>
        public static string SPMEProgressive_spmeTool {
            get {
                return ResourceManager.GetString("SPMEProgressive_spmeTool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Attesa Estrazione.
        /// </summary>
        public static string SPMEProgressive_syncBeforeExtractionEndTime {
            get {
                return ResourceManager.GetString("SPMEProgressive_syncBeforeExtractionEndTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una stringa localizzata simile a Test Accellerazione.
        /// </summary>
        public static string SPMEProgressive_waitForReadinessAgitator {
            get {
                return ResourceManager.GetString("SPMEProgressive_waitForReadinessAgitator", resourceCulture);
            }
        }
    }
}

/*
 * Classifies product type codes as anion, cation or neither, and turns stored eluent codes into
 * display names. GetEluentCategory reads the first character and a three-character family field of
 * a six-character code. GetEluentTypeString looks a code up first in a local eluent table and then
 * in the shared cartridge table.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public class SuppressorHelper
    {
        #region Public Methods
        /// <summary>
        /// Only six-character codes are classified, and a null code throws when Length is read. The
        /// family is the three characters starting at index 2, compared case-insensitively. For
        /// example, a code with '1' first and 004 at indexes 2 to 4 is Anion.
        /// </summary>
        public static EluentCategory GetEluentCategory(string productType)
        {
            if (productType.Length == 6)
            {
                if ((productType[0] == AnionPrefix) &&
                    ((string.Compare(productType, FamilyStartIndex, ErsFamily, 0, FamilyLength, true) == 0) || //ACE & Connect ERS
                    (string.Compare(productType, FamilyStartIndex, AndromedaErsFamily, 0, FamilyLength, true) == 0) || //Andromeda ERS
                    (string.Compare(productType, FamilyStartIndex, ErdFamily, 0, FamilyLength, true) == 0))) //XR ERS
                {
                    return EluentCategory.Anion;
                }
                // Cation accepts the SC family where anion accepts the ERD family. Any other
                // combination falls through to NotApplicable.
                if ((productType[0] == CationPrefix) &&
                    ((string.Compare(productType, FamilyStartIndex, ErsFamily, 0, FamilyLength, true) == 0) || //ACE & Connect ERS
                    (string.Compare(productType, FamilyStartIndex, AndromedaErsFamily, 0, FamilyLength, true) == 0) || //Andromeda ERS
                    (string.Compare(productType, FamilyStartIndex, ScErsFamily, 0, FamilyLength, true) == 0)))  //XR ERS
                {
                    return EluentCategory.Cation;
                }
            }
            return EluentCategory.NotApplicable;
        }

        /// <summary>
        /// Lookup order matters: a code present in both tables takes its name from the eluent
        /// table. A code in neither table gives Resources.Unknown unless it is 0, which gives an
        /// empty string.
        /// </summary>
        internal static string GetEluentTypeString(short eluentType)
        {
            string eluentTypeString = string.Empty;

            if (s_NonRficEluentTypes.ContainsKey((EluentType)eluentType))
            {
                eluentTypeString = s_NonRficEluentTypes[(EluentType)eluentType];
            }
            else if (CommonConstantsV2.AllCartridges.ContainsKey((Cartridge)eluentType))
            {
                eluentTypeString = CommonConstantsV2.AllCartridges[(Cartridge)eluentType];
            }
            else if (eluentType != 0)
            {
                eluentTypeString = Resources.Unknown;
            }

            return eluentTypeString;

        }
        #endregion Public Methods

        #region Constants

        #region Eluent Type Names
        /// <summary>
        /// Maps each eluent enum member to its localized resource name. Because the short code is
        /// cast to the enum, any numeric value can be looked up, not only declared members.
        /// </summary>
        static readonly IDictionary<EluentType, string> s_NonRficEluentTypes = new Dictionary<EluentType, string>()
        {
            //EluentTypeStart (first enum member) is used to support Carbonate name and value.
            {EluentType.EluentTypeStart, Resources.EluentCarbonate},  //Set first value as 'Carbonate' for backward compatibility 
            {EluentType.Bicarbonate, Resources.EluentBicarbonate},
            {EluentType.Hydroxide, Resources.EluentHydroxide},
            {EluentType.Tetraborate, Resources.EluentTetraborate},
            {EluentType.AnionOther, Resources.EluentAnionOther},

            {EluentType.CarbonateBicarbonate, Resources.EluentCarbonateBicarbonate},
            {EluentType.CarbonateHydroxide, Resources.EluentCarbonateHydroxide},
            {EluentType.HydroxideTetraborate, Resources.EluentHydroxideTetraborate},

            {EluentType.H2SO4, Resources.EluentH2SO4},
            {EluentType.MSA, Resources.EluentMSA},
            {EluentType.CationOther, Resources.EluentCationOther},

            {EluentType.H2SO4MSA, Resources.EluentH2SO4MSA}
        };
        #endregion

        internal static readonly string AndromedaErsFamily = "003";
        internal static readonly string ErsFamily = "004";
        internal static readonly string ScErsFamily = "009";
        internal static readonly string ErdFamily = "008";
        internal static readonly char AnionPrefix = '1';
        internal static readonly char CationPrefix = '2';
        internal static readonly int FamilyStartIndex = 2;
        /// <summary>
        /// The family width is taken from ErsFamily, so every family constant must keep the same
        /// three-character length.
        /// </summary>
        internal static readonly int FamilyLength = ErsFamily.Length;
        #endregion Constants

    }
}

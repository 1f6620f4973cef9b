/*
 * Holds five fixed-width firmware text fields for one product record, each wrapped in a
 * FirmwareString and exposed as a settable property.
 */
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    internal class ProductData
    {
        #region Public Properties

        public FirmwareString ProductId { get; set; }
        public FirmwareString ProductType { get; set; }
        public FirmwareString BestUsedByDate { get; set; }
        public FirmwareString SerialNumber { get; set; }
        public FirmwareString LotNumber { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Builds a blank record in which every field starts from a single space with a fixed
        /// width: 6 for the two identifier fields, 16 for the date, and the helper's sizes for the
        /// serial and lot numbers.
        /// </summary>
        public ProductData()
        {
            ProductId = new FirmwareString(s_Space, 6);
            ProductType = new FirmwareString(s_Space, 6);
            BestUsedByDate = new FirmwareString(s_Space, 16);
            SerialNumber = new FirmwareString(s_Space, ProductDataHelper.SerialNoSize);
            LotNumber = new FirmwareString(s_Space, ProductDataHelper.LotNoSize);
        }

        /// <summary>
        /// Wraps each given string as it is, with no width passed in.
        /// </summary>
        public ProductData(string productId, string productType, string bestUsedByDate, string serialNumber, string lotNumber)
        {
            ProductId = new FirmwareString(productId);
            ProductType = new FirmwareString(productType);
            BestUsedByDate = new FirmwareString(bestUsedByDate);
            SerialNumber = new FirmwareString(serialNumber);
            LotNumber = new FirmwareString(lotNumber);
        }

        #endregion Public Constructors

        #region Constants

        private static readonly string s_Space = " ";

        #endregion Constants
    }
}

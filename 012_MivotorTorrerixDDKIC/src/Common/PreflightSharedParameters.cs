/*
 * Holds preflight values that DriverHelper keeps in a run context's CustomData, created on first
 * use, so later preflight checks can read the flow, mode and per-detector cell controls set
 * earlier.
 */
namespace Mivotor.Torrerix.DDK.IC.Common
{
    using System.Collections.Generic;

    public class PreflightSharedParameters
    {
        #region Auto Properties
        public double? Flow { get; set; }

        /// <summary>
        /// DriverHelper sets this On when Flow is above zero, else Off; manual runs need On for
        /// PreflightPumpOn.
        /// </summary>
        public int? Mode { get; set; }

        public IDictionary<ConfigNode, int?> CellControls
        {
            get
            {
                // Created on first read, so callers never get null.
                if (m_CellControls == null)
                {
                    m_CellControls = new Dictionary<ConfigNode, int?>();
                }

                return m_CellControls;
            }
        }

        public double? CdCellHeaterSetPoint { get; set; }

        public double? CompartmentHeaterSetPoint { get; set; }

        public double? ColumnHeaterSetPoint { get; set; }

        public bool PreflightMsgAlreadyIssued { get; set; }
        #endregion

        #region Other Members
        private IDictionary<ConfigNode, int?> m_CellControls;
        #endregion
    }
}

/*
 * Lists one date format, YYMMDD, and product data fields whose trailing Count equals five.
 */
using System;

using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    public enum ManufacturingDateFormat
    {
        YYMMDD
    }

    public enum ProductDataInfo
    {
        Id,
        Type,
        BestUsedByDate,
        SerialNumber,
        LotNumber,
        Count
    }


}

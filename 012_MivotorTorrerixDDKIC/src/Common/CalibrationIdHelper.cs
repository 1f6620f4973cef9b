namespace Mivotor.Torrerix.DDK.IC.Common
{
    public static class CalibrationIdHelper
    {
        /// <summary>
        ///  get Command CalibrationId 
        /// </summary>
        /// <param name="mainId"> CalibrationId</param>
        /// <returns> CalibrationId for given id </returns>
        public static CalibrationId GetCommandId(this CalibrationId mainId)
        {
            // Each main id owns a block of 10 ids starting at 10000, so main id 3 gives command id
            // 10030.
            return (CalibrationId)(s_HistoryBase + (int)mainId * s_HistoryGap);
        }

        /// <summary>
        /// get History CalibrationId   
        /// </summary>
        /// <param name="mainId">  CalibrationId </param>
        /// <param name="history">  index of history </param>
        /// <returns> Calibration Id for given command id and history </returns>
        public static CalibrationId GetHistoryId(this CalibrationId mainId, CalibrationHistory history)
        {
            // History entries follow the command id in the same block; history 0 of main id 3 is
            // 10031.
            return (CalibrationId)(s_HistoryBase + (int)mainId * s_HistoryGap + (int)history + 1);
        }

        public static CalibrationId GetOffsetCommandId(this CalibrationId mainId)
        {
            return GetCommandId(mainId);
        }

        public static CalibrationId GetOffsetHistoryId(this CalibrationId mainId, CalibrationHistory history)
        {
            return GetHistoryId(mainId, history);
        }

        public static CalibrationId GetSlopeCommandId(this CalibrationId mainId)
        {
            // Slope ids sit 4 above the matching offset ids in the same block, so main id 3 gives
            // slope command 10034.
            return (CalibrationId)((int)GetCommandId(mainId) + s_SlopeStartId);
        }

        public static CalibrationId GetSlopeHistoryId(this CalibrationId mainId, CalibrationHistory history)
        {
            // History indexes must stay small enough that offset plus 4 does not reach the next
            // block of 10.
            return (CalibrationId)((int)GetHistoryId(mainId, history) + s_SlopeStartId);
        }

        public static CalibrationId GetResultId(this CalibrationId mainId)
        {
            // The result id is 7 above the command id, for example 10037 for main id 3.
            return (CalibrationId)((int)GetCommandId(mainId) + s_ResultId);
        }

        private static readonly int s_HistoryBase = 10000;
        private static readonly int s_HistoryGap = 10;
        private static readonly int s_SlopeStartId = 4;
        private static readonly int s_ResultId = 7;
    }

}

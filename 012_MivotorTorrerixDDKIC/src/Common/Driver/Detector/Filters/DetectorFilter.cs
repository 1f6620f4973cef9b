using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.IC.Common.Driver.Detector.Filters
{
    /// <summary>
    /// Reduces the detector's module-rate points to the data collection rate before they reach
    /// the next filter (the channel). None passes every point; DownsamplingFilter passes the first
    /// point of every Step points; the averaging types pass the mean of every Step points.
    /// </summary>
    public class DetectorFilter : IDataFilter<long>
    {
        private long m_Sum;
        private int m_Count;

        public DetectorFilter(IDataFilter<long> nextFilter)
        {
            if (nextFilter == null)
            {
                throw new ArgumentNullException("nextFilter");
            }
            NextFilter = nextFilter;
            FilterType = FilterType.None;
            Step = 1;
        }

        public FilterType FilterType { get; private set; }

        /// <summary>
        /// Number of input points per output point.
        /// </summary>
        public int Step { get; private set; }

        public IDataFilter<long> NextFilter { get; set; }

        /// <summary>
        /// Sets the filter type and step and starts a new block.
        /// </summary>
        public void SetFilterData(FilterType filterType, int step)
        {
            FilterType = filterType;
            Step = Math.Max(1, step);
            m_Sum = 0;
            m_Count = 0;
        }

        public void AddPoint(long point)
        {
            if (FilterType == FilterType.None || Step == 1)
            {
                NextFilter.AddPoint(point);
                return;
            }

            if (FilterType == FilterType.DownsamplingFilter)
            {
                if (m_Count == 0)
                {
                    NextFilter.AddPoint(point);
                }
                m_Count = (m_Count + 1) % Step;
                return;
            }

            m_Sum += point;
            m_Count++;
            if (m_Count == Step)
            {
                NextFilter.AddPoint((long)Math.Round((double)m_Sum / Step));
                m_Sum = 0;
                m_Count = 0;
            }
        }
    }

    public static class FilterHelper
    {
        /// <summary>
        /// Feeds the points in order to the filter.
        /// </summary>
        public static void AddPoints<T>(IDataFilter<T> filter, IEnumerable<T> points)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            foreach (var point in points)
            {
                filter.AddPoint(point);
            }
        }
    }
}

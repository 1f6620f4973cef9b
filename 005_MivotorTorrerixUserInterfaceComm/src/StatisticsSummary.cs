/*
 * Formats statistics of a number sequence for one grid summary: sum, mean, sample standard
 * deviation and relative standard deviation. Each is shown with up to three decimals in the
 * current culture, or "n.a." when there are too few values. Count walks the sequence again on each
 * read and treats null as empty. Combine returns whichever side is non-empty, or builds a new
 * summary over both sequences copied into one list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Plotting;
using Syncfusion.Grouping;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
  public sealed class StatisticsSummary : SummaryBase
  {
    private IEnumerable<double> m_Values;
    private static readonly string s_Format = "0.###";

    #region Computation of Statistical Measures

    /// <summary>
    /// Gives the sample standard deviation, dividing by n - 1 and using the mean passed in. For 2,
    /// 4, 6 with mean 4, the squared deviations sum to 8, 8 / 2 = 4, and the result is 2. With
    /// fewer than two values it returns 0 instead of dividing by zero.
    /// </summary>
    private double ComputeStandardDeviation(double average)
    {
      double result = 0.0;
      if (Count > 1)
      {
        double sum = 0;
        foreach (double value in m_Values)
          sum += (value - average) * (value - average);

        result = Math.Sqrt(sum / (Count - 1));
      }
      return result;
    }

    #endregion Computation of Statistical Measures

    #region Public Properties

    public IEnumerable<double> Values
    {
      get { return m_Values; }
    }

    public string Sum
    {
      get
      {
        if (Count > 0)
          return m_Values.Sum().ToString(s_Format, CultureInfo.CurrentCulture);

        return "n.a.";
      }
    }

    public string Average
    {
      get
      {
        if (Count > 0)
          return m_Values.Average().ToString(s_Format, CultureInfo.CurrentCulture);

        return "n.a.";
      }
    }

    public string RelativeStandardDeviation
    {
      get
      {
        if (Count > 1)
        {
          double average = m_Values.Average();
          // Relative SD is 100 * SD / mean, so 2, 4, 6 gives 100 * 2 / 4 = "50%". A mean that
          // Accuracy.IsEpsilonZero treats as zero would blow up that ratio, so "n.a." is shown
          // instead.
          if (Accuracy.IsEpsilonZero(average))
            return "n.a.";


          return ((100 * ComputeStandardDeviation(average)) / average).ToString(s_Format, CultureInfo.CurrentCulture) + "%";
        }
        return "n.a.";
      }
    }

    public string StandardDeviation
    {
      get
      {
        if (Count > 1)
          return ComputeStandardDeviation(m_Values.Average()).ToString(s_Format, CultureInfo.CurrentCulture);

        return "n.a.";
      }
    }

    public int Count
    {
      get { return m_Values != null ? m_Values.Count() : 0; }
    }

    #endregion Public Properties

    #region Public Methods

    public IEnumerable<double> CombineHelper(StatisticsSummary other)
    {
      List<double> combinedEnums = new List<double>(Values);
      combinedEnums.AddRange(other.Values);
      return combinedEnums;
    }

    /// <summary>
    /// When one side is empty, the other instance is returned as is and nothing is copied.
    /// </summary>
    public StatisticsSummary Combine(StatisticsSummary statisticsSummaryOther)
    {
      if (statisticsSummaryOther.Count == 0)
        return this;

      if (Count == 0)
        return statisticsSummaryOther;

      return new StatisticsSummary(CombineHelper(statisticsSummaryOther));
    }

    #endregion Public Methods

    #region Overrides

    public override SummaryBase Combine(SummaryBase other)
    {
      // The cast throws InvalidCastException when the other summary is not a StatisticsSummary.
      return Combine((StatisticsSummary)other);
    }

    #endregion Overrides

    #region Constructors

    public StatisticsSummary(IEnumerable<double> values)
    {
      this.m_Values = values;
    }

    #endregion Constructors
  }
}

/*
 * Carries the six header and footer texts for a printout, plus a font for each of the six
 * positions, parsed from a resource string. The texts are fixed when an instance is built. The
 * fonts live in static fields, so each one is parsed on its first read and then shared by every
 * instance.
 */
using System.ComponentModel;
using System.Drawing;

using Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Properties;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.Implementation
{
  // Holds the values needed for the print header and footer.
  internal class PrintHeaderFooter
  {
    /// <summary>
    /// Set only by the constructor; null is stored as given.
    /// </summary>
    public string LeftHeader { get; private set; }
    public string CenterHeader { get; private set; }
    public string RightHeader { get; private set; }

    public string LeftFooter { get; private set; }
    public string CenterFooter { get; private set; }
    public string RightFooter { get; private set; }

    /// <summary>
    /// Static, so a font parsed through one instance is returned by all later instances.
    /// </summary>
    private static Font s_LeftPrintHeaderFont;
    private static Font s_CenterPrintHeaderFont;
    private static Font s_RightPrintHeaderFont;

    private static Font s_LeftPrintFooterFont;
    private static Font s_CenterPrintFooterFont;
    private static Font s_RightPrintFooterFont;

    public Font LeftHeaderFont
    {
      get
      {
        // Parses only while the cached font is null, so later reads return the cached Font object.
        if (s_LeftPrintHeaderFont == null)
        {
          var converter = TypeDescriptor.GetConverter(typeof(Font));
          // Uses the Font type converter on an invariant-culture string, such as a family name
          // followed by a size. The "as" cast leaves the field null if the result is not a Font,
          // and the next read then parses again.
          s_LeftPrintHeaderFont = converter.ConvertFromInvariantString(Resources.LeftPrintHeaderFont) as Font;
        }

        return s_LeftPrintHeaderFont;
      }
    }

    public Font CenterHeaderFont
    {
      get
      {
        if (s_CenterPrintHeaderFont == null)
        {
          var converter = TypeDescriptor.GetConverter(typeof(Font));
          s_CenterPrintHeaderFont = converter.ConvertFromInvariantString(Resources.CenterPrintHeaderFont) as Font;
        }

        return s_CenterPrintHeaderFont;
      }
    }

    public Font RightHeaderFont
    {
      get
      {
        if (s_RightPrintHeaderFont == null)
        {
          var converter = TypeDescriptor.GetConverter(typeof(Font));
          s_RightPrintHeaderFont = converter.ConvertFromInvariantString(Resources.RightPrintHeaderFont) as Font;
        }

        return s_RightPrintHeaderFont;
      }
    }

    public Font LeftFooterFont
    {
      get
      {
        if (s_LeftPrintFooterFont == null)
        {
          var converter = TypeDescriptor.GetConverter(typeof(Font));
          s_LeftPrintFooterFont = converter.ConvertFromInvariantString(Resources.LeftPrintFooterFont) as Font;
        }

        return s_LeftPrintFooterFont;
      }
    }

    public Font CenterFooterFont
    {
      get
      {
        if (s_CenterPrintFooterFont == null)
        {
          var converter = TypeDescriptor.GetConverter(typeof(Font));
          s_CenterPrintFooterFont = converter.ConvertFromInvariantString(Resources.CenterPrintFooterFont) as Font;
        }

        return s_CenterPrintFooterFont;
      }
    }

    public Font RightFooterFont
    {
      get
      {
        if (s_RightPrintFooterFont == null)
        {
          var converter = TypeDescriptor.GetConverter(typeof(Font));
          s_RightPrintFooterFont = converter.ConvertFromInvariantString(Resources.RightPrintFooterFont) as Font;
        }

        return s_RightPrintFooterFont;
      }
    }

    /// <summary>
    /// Initializes an instance of the <see cref="PrintHeaderFooter"/> class.
    /// </summary>
    public PrintHeaderFooter(string leftHeader, string centerHeader, string rightHeader, string leftFooter, string centerFooter, string rightFooter)
    {
      // The texts are only stored here; the fonts are loaded separately on first read.
      LeftHeader = leftHeader;
      CenterHeader = centerHeader;
      RightHeader = rightHeader;

      LeftFooter = leftFooter;
      CenterFooter = centerFooter;
      RightFooter = rightFooter;
    }
  }
}

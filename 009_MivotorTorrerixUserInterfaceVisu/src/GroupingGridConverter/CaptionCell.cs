namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter
{
  /// <summary>
  /// Holds a caption together with the row and column of its cell.
  /// </summary>
    internal class CaptionCell
    {
    public string Caption { get; private set; }
    public int Row { get; private set; }
    public int Column { get; private set; }

    public CaptionCell(string caption, int row, int column)
        {
      Caption = caption;
      Row = row;
      Column = column;
        }
    }
}

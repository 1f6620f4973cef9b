using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Mivotor.Torrerix.CommonControls.Printing;
using Mivotor.Torrerix.UserInterface.CommonControls.ContainedObjects;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using VCIVProperties = Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
    /// <summary>
    /// This class is used to render the cells related to chromatograms in the RowVirtualizingPage.
    /// </summary>
    internal class ChromatogramCellRenderer : GridStaticCellRenderer, IImageCell
    {
        #region fields

        private ChromatogramCellModel m_CellModel;

        private GridTableControl m_TableControl;

        private Image m_ErrorImage;

        private bool m_PrintMode;

        #endregion

        #region properties

        /// <summary>
        /// Private sub used to declare/fetch the GridTableControl
        /// </summary>
        private GridTableControl TableControl
        {
            get
            {
                return m_TableControl ?? ( m_TableControl = Grid as GridTableControl );
            }
        }

        /// <summary>
        /// Private sub used to declare/fetch the ChromatogramCellModel.
        /// </summary>
        private ChromatogramCellModel CellModel
        {
            get
            {
                return m_CellModel ?? ( m_CellModel = Model as ChromatogramCellModel );
            }
        }

        /// <summary>
        /// Gets/Sets the value indicating whether or not we are printing.
        /// </summary>
        public bool PrintMode
        {
            get { return m_PrintMode; }
            set
            {
                // Subscribing only when the value actually changes keeps the handler attached at
                // most once, so repeated sets to true cannot stack duplicate handlers.
                if ( value != m_PrintMode )
                {
                    m_PrintMode = value;
                    // With no table control or grouping control the flag still changes but no
                    // handler is attached, and in that case print-mode text is never overridden.
                    if ( TableControl != null && TableControl.GroupingControl != null )
                    {
                        if ( m_PrintMode )
                        {
                            TableControl.GroupingControl.QueryCellFormattedText +=
                                OnQueryCellFormattedText;
                        }
                        else
                        {
                            TableControl.GroupingControl.QueryCellFormattedText -=
                                OnQueryCellFormattedText;
                        }
                    }
                }
            }
        }

        private Image ErrorImage
        {
            get
            {
                if ( m_ErrorImage == null )
                {
                    m_ErrorImage = new Bitmap( VCIVProperties.Resources.Error_16x16 );
                }
                return m_ErrorImage;
            }
        }

        #endregion

        #region ctor/dtor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="cellModel"></param>
        public ChromatogramCellRenderer( GridControlBase grid,
            GridCellModelBase cellModel )
            : base( grid, cellModel )
        {
            SupportsEditing = false;
            SupportsFocusControl = false;
        }

        #endregion

        #region methods

        /// <summary>
        /// Refreshes the chromatogram cell at the specified source row index.
        /// </summary>
        /// <param name="sourceIndex">The source row index.</param>
        public void RefreshCell( int sourceIndex )
        {
            InjectionQueryResultsControl.RefreshCell( TableControl, string.Empty,
                sourceIndex );
        }

        /// <summary>
        /// Disposes
        /// </summary>
        /// <param name="disposing"></param>
        [SuppressMessage( "Microsoft.Naming",
            "CA1720:IdentifiersShouldNotContainTypeNames" )]
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // Setting PrintMode to false before disposing detaches the handler from the
                // grouping control, so the grid does not keep calling into this disposed renderer.
                PrintMode = false;
                CellModel.ResetTasks();
                CellModel.ResetCache();
                // The error bitmap is created lazily on first use, so it exists only if an error
                // cell was ever drawn.
                if ( m_ErrorImage != null )
                {
                    m_ErrorImage.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Overrides OnDraw to draw the chromatogram bitmap.
        /// </summary>
        /// <param name="g">The Graphics.</param>
        /// <param name="clientRectangle">The client rectangle.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="colIndex">The col index.</param>
        /// <param name="style">The style.</param>
        protected override void OnDraw( Graphics g, Rectangle clientRectangle, int rowIndex,
            int colIndex,
            GridStyleInfo style )
        {
            var resultItem = GetResultItem( rowIndex );
            if ( resultItem != null )
            {
                byte[] data = null;
                string error = null;
                // Without raw data no plot lookup is attempted, and the cell falls through to the
                // text branch.
                var hasRawData = resultItem.HasRawData;
                if ( hasRawData && CellModel.TryGetPlotImageData( resultItem,
                    out data,
                    out error ) && data != null )
                {
                    // Each draw decodes the cached bytes into a new image and disposes it right
                    // away, so only the byte data is kept between paints.
                    using ( var image = ChromatogramPlotCache.GetImageFromData( data ) )
                    {
                        g.DrawImage( image, clientRectangle );
                    }
                }
                else
                {
                    // A 3D-only error is shown as text rather than as the error icon, so it is
                    // excluded here and handled in the text branch below.
                    if ( !string.IsNullOrEmpty( error ) && ! ChromatogramPlotCache.Is3DOnlyError( error ) )
                    {
                        // This centers the icon in the cell, for example a 16-pixel icon in a
                        // 100-pixel-wide cell gives x = X + (50 - 8) = X + 42.
                        var x = clientRectangle.X +
#pragma warning disable 618
                                ( clientRectangle.Width/2 - ErrorImage.Width/2 );
                        var y = clientRectangle.Y +
                                ( clientRectangle.Height/2 - ErrorImage.Height/2 );
#pragma warning restore 618
                        g.DrawImage( ErrorImage, x, y );
                    }
                    else
                    {
                        var stringFormat = new StringFormat();
                        stringFormat.LineAlignment =
                            GridUtil.ConvertToStringAlignment( style.VerticalAlignment );
                        stringFormat.Alignment =
                            GridUtil.ConvertToStringAlignment( style.HorizontalAlignment );
                        stringFormat.HotkeyPrefix = style.HotkeyPrefix;
                        stringFormat.Trimming = style.Trimming;
                        if ( !style.WrapText )
                        {
                            stringFormat.FormatFlags =
                                StringFormatFlags.NoWrap;
                        }
                        // The checks run in order: loading comes before 3D-only, which comes
                        // before the error text, and anything unmatched or a deleted row shows the
                        // "none" text.
                        string text = null;
                        if ( !resultItem.Deleted )
                        {
                            // Raw data that is not yet cached means the plot is still being
                            // produced, so a loading notice is shown instead of "none".
                            if ( hasRawData && !CellModel.IsChromatogramCached( resultItem ) )
                            {
                                text = VCIVProperties.Resources.ChromatogramLoadingText;
                            }
                            else if ( resultItem.Has3DFieldsOnly )
                            {
                                text = VCIVProperties.Resources.Chromatogram3DOnlyText;
                            }
                            else if ( ChromatogramPlotCache.Is3DOnlyError( error ) )
                            {
                                text = error;
                            }
                        }
                        g.DrawString( text ?? VCIVProperties.Resources.ChromatogramNoneText,
                            style.GdipFont,
                            Brushes.Black,
                            clientRectangle,
                            stringFormat );
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the layout to provide an additional one pixel inset for the chromatogram.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="colIndex">The col index.</param>
        /// <param name="style">The style.</param>
        /// <param name="innerBounds">The inner bounds.</param>
        /// <param name="buttonsBounds">The buttons bounds.</param>
        /// <returns></returns>
        protected override Rectangle OnLayout( int rowIndex, int colIndex,
            GridStyleInfo style,
            Rectangle innerBounds, Rectangle[] buttonsBounds )
        {
            var clientRect = base.OnLayout( rowIndex, colIndex, style, innerBounds, buttonsBounds );
            // Shrinking by one pixel on every side keeps the plot off the cell's grid lines, so a
            // 100x40 layout becomes 98x38.
            clientRect.Inflate( -1, -1 );
            return clientRect;
        }

        /// <summary>
        /// In print mode, we need to query the cell's formatted text to determine
        /// whether the chromatogram has been loaded in cache or not (for use by the
        /// GridChromatogramColumn).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnQueryCellFormattedText( object sender, GridCellTextEventArgs e )
        {
            // The event fires for every cell in the grid, so only cells that use this renderer's
            // model are changed.
            if ( e.Style.CellModel == CellModel )
            {
                var resultItem = GetResultItem( e.Style.CellIdentity.RowIndex );
                // Cached cells leave the text unhandled, which lets the print column tell loaded
                // chromatograms apart from those showing "none".
                if ( resultItem != null && ( ! CellModel.IsChromatogramCached( resultItem ) ) )
                {
                    e.Text = VCIVProperties.Resources.ChromatogramNoneText;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Gets the result item associated with the result row at the specified TableControl row index.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <returns></returns>
        private InjectionQueryResultItem GetResultItem( int rowIndex )
        {
            // The row index is a display index and not a source index, and rows with no parent
            // record, such as caption rows, give null.
            var rec = TableControl.Table.DisplayElements[rowIndex].ParentRecord;
            return (rec?.GetData() as InjectionQueryResultItem);
        }

        #region IImageCell

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="colIndex">Index of the col.</param>
        /// <returns></returns>
        public Image GetImage( int rowIndex, int colIndex )
        {
            Image image = null;
            var resultItem = GetResultItem( rowIndex );
            byte[] data;
            string error;
            if ( resultItem != null &&
                 CellModel.TryGetPlotImageData( resultItem, out data, out error ) && data != null )
            {
                // The image is scaled to the column width and to the row height less 4 pixels, for
                // example a 120x50 cell gives a 120x46 bitmap.
                var size = new Size( TableControl.GetColWidth( colIndex ),
                    TableControl.GetRowHeight( rowIndex ) - 4 );
                using ( var image2 = ChromatogramPlotCache.GetImageFromData( data ) )
                {
                    // The new Bitmap is a copy, so the decoded source can be disposed while the
                    // caller owns the returned image.
                    image = new Bitmap( image2, size );
                }
            }
            return image;
        }

        #endregion

        #endregion
    }
}

// Stand-in for the platform's print preview: a previewer over the report pages that runs the
// page and zoom commands, and a control that draws its current page at its zoom factor.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.BatchReporting.Previewing
{
    public interface IInjectionPrintPreviewer
    {
        event EventHandler Changed;
        int CurrentPage { get; }
        int PageCount { get; }
        void GotoPage(int pageNumber);
        MayExecuteResult MayExecute(IChangeCommand command);
        void Execute(IChangeCommand command);
        object QueryStatus(string name, object argument);
        double QueryStatusDouble(string name);
        PrinterSettings PrinterSettings { get; }
        void Print(PrinterSettings printerSettings);
        void DrawPage(Graphics graphics, int pageNumber, Rectangle marginBounds);
        Size PageSize(int pageNumber);
    }

    /// <summary>Runs GotoNextPage, GotoPreviousPage and ChangeZoomFactor (zoom 10 % to 400 %).</summary>
    public class InjectionPrintPreviewer : IInjectionPrintPreviewer
    {
        private readonly IList<ReportPage> m_Pages;
        private readonly IPrintSettings m_PrintSettings;
        private readonly string m_ReportName;
        private double m_ZoomFactor = 1.0;

        public InjectionPrintPreviewer(IList<ReportPage> pages, IPrintSettings printSettings, string reportName)
        {
            m_Pages = pages;
            m_PrintSettings = printSettings;
            m_ReportName = reportName;
            CurrentPage = pages.Count == 0 ? 0 : 1;
        }

        public event EventHandler Changed;
        public int CurrentPage { get; private set; }
        public int PageCount { get { return m_Pages.Count; } }

        public void GotoPage(int pageNumber)
        {
            if (m_Pages.Count == 0) return;
            CurrentPage = Math.Max(1, Math.Min(m_Pages.Count, pageNumber));
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.Name)
            {
                case "GotoNextPage":
                    return CurrentPage < PageCount ? MayExecuteResult.Execute : MayExecuteResult.Disabled;
                case "GotoPreviousPage":
                    return CurrentPage > 1 ? MayExecuteResult.Execute : MayExecuteResult.Disabled;
                case "ChangeZoomFactor":
                    var zoom = command as ChangeCommand<double>;
                    return zoom != null && zoom.NewValue >= 0.1 && zoom.NewValue <= 4.0 ? MayExecuteResult.Execute : MayExecuteResult.Disabled;
                default:
                    return MayExecuteResult.Unknown;
            }
        }

        public void Execute(IChangeCommand command)
        {
            if (MayExecute(command) != MayExecuteResult.Execute)
                throw new InvalidOperationException("The command '" + command.Name + "' cannot be run now.");
            switch (command.Name)
            {
                case "GotoNextPage": GotoPage(CurrentPage + 1); break;
                case "GotoPreviousPage": GotoPage(CurrentPage - 1); break;
                case "ChangeZoomFactor":
                    m_ZoomFactor = ((ChangeCommand<double>)command).NewValue;
                    Changed?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>ZoomFactor (a boxed double), CurrentPage, PageCount; null for anything else.</summary>
        public object QueryStatus(string name, object argument)
        {
            switch (name)
            {
                case "ZoomFactor": return m_ZoomFactor;
                case "CurrentPage": return CurrentPage;
                case "PageCount": return PageCount;
                default: return null;
            }
        }

        public double QueryStatusDouble(string name)
        {
            return Convert.ToDouble(QueryStatus(name, null), CultureInfo.InvariantCulture);
        }

        public PrinterSettings PrinterSettings { get { return m_PrintSettings.ReadPrinterSettings(); } }

        public void Print(PrinterSettings printerSettings)
        {
            ReportPages.Print(m_Pages, printerSettings, m_ReportName);
        }

        public void DrawPage(Graphics graphics, int pageNumber, Rectangle marginBounds)
        {
            m_Pages[pageNumber - 1].Draw(graphics, marginBounds);
        }

        public Size PageSize(int pageNumber) { return m_Pages[pageNumber - 1].PageSize; }
    }

    /// <summary>Shows the previewer's current page on white paper at its zoom factor, scrolling when larger.</summary>
    public class InjectionPrintPreviewControl : ScrollableControl
    {
        private IInjectionPrintPreviewer m_Previewer;

        public InjectionPrintPreviewControl()
        {
            DoubleBuffered = true;
            AutoScroll = true;
            ResizeRedraw = true;
        }

        public void Initialize(IInjectionPrintPreviewer previewer)
        {
            m_Previewer = previewer;
            m_Previewer.Changed += (sender, e) => { UpdateScrollSize(); Invalidate(); };
            UpdateScrollSize();
        }

        private float m_Dpi;

        /// <summary>Screen pixels per 1/100 inch of paper at the previewer's zoom factor.</summary>
        private double Scale
        {
            get
            {
                if (m_Dpi == 0)
                    using (Graphics graphics = CreateGraphics()) m_Dpi = graphics.DpiX;
                return m_Previewer.QueryStatusDouble("ZoomFactor") * m_Dpi / 100.0;
            }
        }

        private void UpdateScrollSize()
        {
            if (m_Previewer == null || m_Previewer.CurrentPage == 0) return;
            Size page = m_Previewer.PageSize(m_Previewer.CurrentPage);
            AutoScrollMinSize = new Size((int)(page.Width * Scale) + 40, (int)(page.Height * Scale) + 40);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_Previewer == null || m_Previewer.CurrentPage == 0) return;
            Size page = m_Previewer.PageSize(m_Previewer.CurrentPage);
            float scale = (float)Scale;
            var paper = new RectangleF(20 + AutoScrollPosition.X, 20 + AutoScrollPosition.Y, page.Width * scale, page.Height * scale);
            e.Graphics.FillRectangle(Brushes.Gray, paper.X + 4, paper.Y + 4, paper.Width, paper.Height);
            e.Graphics.FillRectangle(Brushes.White, paper);
            var state = e.Graphics.Save();
            e.Graphics.TranslateTransform(paper.X, paper.Y);
            e.Graphics.ScaleTransform(scale, scale);
            m_Previewer.DrawPage(e.Graphics, m_Previewer.CurrentPage, new Rectangle(75, 75, page.Width - 150, page.Height - 150));
            e.Graphics.Restore(state);
            e.Graphics.DrawString(string.Format(CultureInfo.CurrentCulture, "Page {0} of {1}", m_Previewer.CurrentPage, m_Previewer.PageCount),
                                  Font, Brushes.White, 4 , 2);
        }
    }
}

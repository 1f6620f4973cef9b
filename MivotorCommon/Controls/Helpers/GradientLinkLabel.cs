using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mivotor.Common.Utilities;

namespace Mivotor.Common.Controls.Helpers
{
    /// <summary>
    /// A label whose text may hold links written as &lt;link id=ID&gt;text&lt;/link&gt;; clicking one
    /// raises LinkClicked with its ID.
    /// </summary>
    public class GradientLinkLabel : LinkLabel
    {
        private static readonly Regex s_Link = new Regex(@"<link id=([^>]*)>(.*?)</link>", RegexOptions.Singleline);
        private string m_MarkupText = string.Empty;

        public Syncfusion.Drawing.BrushInfo BackgroundColor { get; set; }

        /// <summary>The text with its link markup; the label shows it without the markup.</summary>
        public override string Text
        {
            get { return m_MarkupText; }
            set
            {
                m_MarkupText = value ?? string.Empty;
                var shown = new StringBuilder();
                var links = new List<Tuple<int, int, string>>();
                int last = 0;
                foreach (Match match in s_Link.Matches(m_MarkupText))
                {
                    shown.Append(m_MarkupText, last, match.Index - last);
                    links.Add(Tuple.Create(shown.Length, match.Groups[2].Length, match.Groups[1].Value));
                    shown.Append(match.Groups[2].Value);
                    last = match.Index + match.Length;
                }
                shown.Append(m_MarkupText.Substring(last));
                base.Text = shown.ToString();
                Links.Clear();
                foreach (var link in links)
                    Links.Add(link.Item1, link.Item2, link.Item3);
            }
        }

        /// <summary>The text the label shows.</summary>
        public string DisplayText { get { return base.Text; } }

        public new event EventHandler<DataEventArgs<string>> LinkClicked;

        // Without text a link label has no link layout yet (Mono's then fails on the mouse): an empty
        // label ignores the mouse.
        protected override void OnMouseMove(MouseEventArgs e) { if (base.Text.Length > 0) base.OnMouseMove(e); }
        protected override void OnMouseDown(MouseEventArgs e) { if (base.Text.Length > 0) base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { if (base.Text.Length > 0) base.OnMouseUp(e); }
        protected override void OnMouseLeave(EventArgs e) { if (base.Text.Length > 0) base.OnMouseLeave(e); }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            LinkClicked?.Invoke(this, new DataEventArgs<string>(e.Link.LinkData as string));
        }
    }
}

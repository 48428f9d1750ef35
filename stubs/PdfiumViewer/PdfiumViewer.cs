// Stand-in for the PdfiumViewer package, which no registry here serves. It draws no page:
// PdfDocument counts the pages of a PDF (its "/Type /Page" objects) and PdfViewer shows
// "صفحه n از m" with buttons for the next and previous page.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PdfiumViewer
{
    public class PdfDocument
    {
        public int PageCount { get; private set; }

        public static PdfDocument Load(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(ms.ToArray());
            return new PdfDocument { PageCount = Regex.Matches(text, @"/Type\s*/Page(?!s)").Count };
        }
    }

    public class PdfViewer : UserControl
    {
        private readonly Label lblPage = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        private PdfDocument _document;
        private int _page;

        public PdfViewer()
        {
            Button btnPrevious = new Button { Text = "صفحه قبل", Dock = DockStyle.Right, Width = 100 };
            Button btnNext = new Button { Text = "صفحه بعد", Dock = DockStyle.Left, Width = 100 };
            btnPrevious.Click += (s, e) => Page--;
            btnNext.Click += (s, e) => Page++;
            Controls.Add(lblPage);
            Controls.Add(btnPrevious);
            Controls.Add(btnNext);
        }

        public PdfDocument Document
        {
            get { return _document; }
            set { _document = value; Page = 0; }
        }

        /// <summary>
        /// Zero-based number of the page shown.
        /// </summary>
        public int Page
        {
            get { return _page; }
            set
            {
                _page = Math.Max(0, Math.Min(value, _document.PageCount - 1));
                lblPage.Text = "صفحه " + (_page + 1) + " از " + _document.PageCount;
            }
        }
    }
}

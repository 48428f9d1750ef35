using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Hypermedia.Sample.Resources;
using VersOne.Epub;
using Xceed.Wpf.Toolkit;
using MessageBox = System.Windows.MessageBox;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for wEpub.xaml: shows the EPUB file chapter by chapter, in its reading
    /// order.
    /// </summary>
    public partial class wEpub : Window
    {
        private EpubBook _book;
        private int _chapter = 0;
        private System.Windows.Forms.Timer tmrTrial;

        /// <summary>
        /// Reads the whole book from path. For a trial the window closes after review_time
        /// minutes (review_time × clsHelper.BaseMiliSecond), one BaseMiliSecond when it is not set.
        /// </summary>
        public wEpub(string path, BusyIndicator busy, bool isTrial, FileResource file, ProductResource product)
        {
            InitializeComponent();
            Title = product.name;
            _book = EpubReader.ReadBook(path);
            busy.IsBusy = false;
            if (isTrial)
                tmrTrial = clsHelper.StartReview(product, Close, "زمان خواندن بخش نمونه به پایان رسید. خواهشمند است نسبت به خرید این محصول اقدام نمایید");
        }

        /// <summary>
        /// The chapter's HTML goes to the browser as UTF-8 with a byte order mark, so Persian text
        /// is read with the right encoding. Pictures of the book are not shown.
        /// </summary>
        private void showChapter()
        {
            byte[] html = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(_book.ReadingOrder[_chapter].Content)).ToArray();
            wbChapter.NavigateToStream(new MemoryStream(html));
            lbChapter.Content = "فصل " + (_chapter + 1) + " از " + _book.ReadingOrder.Count;
            btnPrevious.IsEnabled = _chapter > 0;
            btnNext.IsEnabled = _chapter < _book.ReadingOrder.Count - 1;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showChapter();
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            _chapter--;
            showChapter();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            _chapter++;
            showChapter();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            tmrTrial?.Stop();
        }
    }
}

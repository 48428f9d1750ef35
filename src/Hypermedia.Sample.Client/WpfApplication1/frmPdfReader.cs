using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Hypermedia.Sample.Resources;
using PdfiumViewer;

namespace WpfApplication1
{
    /// <summary>
    /// The PDF reader. clsHelper.loadPDFs serialises the PDF's bytes into strm before it opens this
    /// form. The reader reopens at the page saved for the product and saves the page on closing.
    /// For a trial it closes after review_time minutes (review_time × clsHelper.BaseMiliSecond),
    /// one BaseMiliSecond when it is not set.
    /// </summary>
    public class frmPdfReader : Form
    {
        public static MemoryStream strm;

        private PdfViewer pdfViewer = new PdfViewer();
        private TrackBar trckMP3 = new TrackBar();
        private Timer tmrTrial;
        private bool started = false;

        public frmPdfReader(bool isTrial, FileResource file, ProductResource product)
        {
            Text = product.name;
            RightToLeft = RightToLeft.Yes;
            WindowState = FormWindowState.Maximized;
            pdfViewer.Dock = DockStyle.Fill;
            pdfViewer.Document = PdfDocument.Load(new MemoryStream((byte[])new BinaryFormatter().Deserialize(strm)));
            int page;
            if (int.TryParse(product.ReadCurrentPageRegistery(), out page))
                pdfViewer.Page = page;
            Controls.Add(pdfViewer);

            // The product's file that points to this one is its audio. It is played only when it is
            // already in Data\, where a zip puts both, because playMP3 reads it from there.
            FileResource audioFile = product.files.FirstOrDefault(f => f.related_file_id == file.id);
            if (audioFile != null && File.Exists("Data\\" + audioFile.id + "." + audioFile.original_extension))
            {
                FlowLayoutPanel pnlAudio = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
                Button btnPlay = new Button { Text = "پخش صدا", AutoSize = true };
                Button btnPause = new Button { Text = "توقف صدا", AutoSize = true, Enabled = false };
                trckMP3.Width = 400;
                trckMP3.TickStyle = TickStyle.None;
                btnPlay.Click += (s, e) =>
                {
                    btnPlay.Enabled = false;
                    btnPause.Enabled = true;
                    // The first click opens the hidden player, which starts at once and moves
                    // trckMP3 in stream bytes; later clicks go on from where it was paused.
                    if (!started)
                    {
                        new clsHelper().playMP3(null, audioFile, isTrial, product, true, trckMP3);
                        trckMP3.Maximum = (int)wMP3player._ms.Length;
                        trckMP3.Scroll += (s2, e2) => clsHelper._wmp3Player.changePosition(trckMP3.Value);
                        started = true;
                    }
                    else
                        clsHelper._wmp3Player.play();
                };
                btnPause.Click += (s, e) =>
                {
                    clsHelper.PauseMP3();
                    btnPlay.Enabled = true;
                    btnPause.Enabled = false;
                };
                pnlAudio.Controls.AddRange(new Control[] { btnPlay, btnPause, trckMP3 });
                Controls.Add(pnlAudio);
            }

            if (isTrial)
                tmrTrial = clsHelper.StartReview(product, Close, "زمان خواندن بخش نمونه به پایان رسید. خواهشمند است نسبت به خرید این محصول اقدام نمایید");
            FormClosing += (s, e) =>
            {
                tmrTrial?.Stop();
                product.WriteCurrentPageRegistery(pdfViewer.Page.ToString());
                if (started)
                    clsHelper.PauseMP3();
            };
        }
    }
}

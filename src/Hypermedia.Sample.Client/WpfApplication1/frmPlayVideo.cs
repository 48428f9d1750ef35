using System;
using System.Net;
using System.Windows.Forms;
using Hypermedia.Sample.Resources;

namespace WpfApplication1
{
    /// <summary>
    /// Plays the video at url in the HTML5 video element of a WebBrowser control. For a trial it
    /// closes after review_time minutes (review_time × clsHelper.BaseMiliSecond), one
    /// BaseMiliSecond when it is not set.
    /// </summary>
    public class frmPlayVideo : Form
    {
        private WebBrowser wbVideo = new WebBrowser();
        private Timer tmrTrial;

        public frmPlayVideo(string url, bool isTrial, FileResource file, ProductResource product)
        {
            Text = product.name;
            RightToLeft = RightToLeft.Yes;
            Size = new System.Drawing.Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            wbVideo.Dock = DockStyle.Fill;
            wbVideo.ScriptErrorsSuppressed = true;
            Controls.Add(wbVideo);
            // The page asks for the newest engine of the control, the first with the video element.
            Load += (s, e) => wbVideo.DocumentText = "<html><head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" /></head>"
                + "<body style=\"margin:0;background:black\"><video src=\"" + WebUtility.HtmlEncode(url) + "\" controls autoplay style=\"width:100%;height:100%\"></video></body></html>";
            if (isTrial)
                tmrTrial = clsHelper.StartReview(product, Close, "زمان مشاهده بخش نمونه به پایان رسید. خواهشمند است نسبت به خرید این محصول اقدام نمایید");
            // Disposing the browser stops the video, since ShowDialog only hides the form.
            FormClosed += (s, e) =>
            {
                tmrTrial?.Stop();
                wbVideo.Dispose();
            };
        }
    }
}

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Hypermedia.Sample.Resources;
using Hypermedia.Sample.Client.Properties;
using Hypermedia.Sample.Data;
using System.Threading;
using Xceed.Wpf.Toolkit;
using Hypermedia.Sample.Client;
using WpfApplication1;
using System.Net.Http;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Net.Http.Headers;
using NAudio.Wave;
using NAudio;
using PdfiumViewer;

namespace Hypermedia.Sample.Client
{
    /// <summary>
    /// Interaction logic for ucRating.xaml
    /// </summary>

    //Rating user control
    public partial class ucRating : UserControl
    {
        ProductResource _product;
        ucProduct _parent;
        bool _isCommentEnabled;
        /// <summary>
        /// Rank is the number of yellow stars shown at start. The rating grid is enabled only when
        /// the product appears in clsHelper.boughtProducts, and with a null product the grid keeps
        /// its XAML default.
        /// </summary>
        public ucRating(int rank, ucProduct parent, bool isCommentEnabled, ProductResource product)
        {
            InitializeComponent();
            this._product = product;
            this._parent = parent;
            this._isCommentEnabled = isCommentEnabled;
            this.Instance = this;
            LoadImages();
            SetImage(rank, System.Windows.Visibility.Visible, System.Windows.Visibility.Hidden);
            this.Score = rank;

            //only when buying the product its possible to give score
            if (_product != null)
            {
                bool bStatus = false;
                // A null bought list counts as not bought, so the grid ends up disabled.
                if (WpfApplication1.clsHelper.boughtProducts != null)
                {
                    foreach (ProductResource boughtProduct in WpfApplication1.clsHelper.boughtProducts)
                    {
                        if (boughtProduct.id.Equals(_product.id))
                        {
                            bStatus = true; //product is bought then its possible to give score for that product
                        }
                    }
                }
                if (bStatus)
                    gdRating.IsEnabled = true; //make it enabled
                else
                    gdRating.IsEnabled = false; // make it disabled
            }
        }

        public ucRating Instance { get; private set; }

        /// <summary>
        /// The parameterless constructor builds no stars and leaves the grid disabled, so this
        /// instance can never be rated.
        /// </summary>
        public ucRating()
        {
            InitializeComponent();
            this.Instance = this;
            this.gdRating.IsEnabled = false;
        }
        /// <summary>
        /// Craetes a star rating user interface
        /// </summary>
        private void LoadImages()
        {
            // The stars are built in two layers: five gray ones in pnlMinus under five yellow ones
            // in pnlPlus. The score is shown by hiding or showing yellow stars over the gray ones.
            for (int i = 1; i <= 5; i++)
            {
                System.Windows.Controls.Image imgGray = new System.Windows.Controls.Image();
                // Gray star names end with the star number, e.g. "imgScore3". GetRating reads only
                // that last character.
                imgGray.Name = "imgScore" + i.ToString();
                imgGray.Stretch = Stretch.UniformToFill;
                imgGray.Height = 25;
                imgGray.Width = 25;
                imgGray.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/empty_star.png"));
                imgGray.MouseEnter += imgScoreMinus_MouseEnter;
                this.pnlMinus.Children.Add(imgGray);

                System.Windows.Controls.Image imgYellow = new System.Windows.Controls.Image();
                // The yellow name repeats the digit, e.g. "imgScore33", so its last character
                // matches the gray twin. A sixth star would read "66" as 6, but a tenth would read
                // "1010" as 0.
                imgYellow.Name = "imgScore" + i.ToString() + i.ToString();
                imgYellow.Stretch = Stretch.UniformToFill;
                imgYellow.Height = 25;
                imgYellow.Width = 25;
                imgYellow.Visibility = System.Windows.Visibility.Hidden;
                imgYellow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/star.png"));
                imgYellow.MouseEnter += imgScorePlus_MouseEnter;
                imgYellow.MouseLeave += imgScorePlus_MouseLeave;
                imgYellow.MouseLeftButtonUp += imgScorePlus_MouseLeftButtonUp;
                this.pnlPlus.Children.Add(imgYellow);
            }
        }
        private void imgScoreMinus_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isCommentEnabled)
            {
                //Applicant will have images upto 5, so it does not matter scoreplus or score minus when its getting the rating number
                GetData(sender, System.Windows.Visibility.Visible, System.Windows.Visibility.Hidden);
            }
        }
        /// <summary>
        /// intCount is static, so it is shared by every rating control. SetImage depends on it
        /// starting at 1 and resets it after each pass.
        /// </summary>
        private static int intCount = 1;
        private int intScore;
        /// <summary>
        /// Score holds the rank given to the constructor, then the last submitted rank, and it is
        /// what the display falls back to when the mouse leaves the grid.
        /// </summary>
        private int Score;
        private void imgScorePlus_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isCommentEnabled)
            {
                //Applicant will have images upto 5, so it does not matter scoreplus or score minus when its getting the rating number
                GetData(sender, System.Windows.Visibility.Visible, System.Windows.Visibility.Hidden);
			}
        }
        
        private void imgScorePlus_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isCommentEnabled)
            {

                // Leaving a yellow star swaps the visibilities, so stars up to the hovered one are
                // hidden and the later ones are shown. gdRating_MouseLeave then redraws the saved
                // Score.
                GetData(sender, System.Windows.Visibility.Hidden, System.Windows.Visibility.Visible);

            }
        }

        private void gdRating_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_isCommentEnabled)
            {
                 // Restores the rank given to the constructor, or the last submitted Score.
                 SetImage(Score, System.Windows.Visibility.Visible, System.Windows.Visibility.Hidden);
            }
        }
        /// <summary>
        /// set the image on the rated number
        /// </summary>
        private void GetData(object sender, System.Windows.Visibility imgYellowVisibility, System.Windows.Visibility imgGrayVisibility)
        {
            // A sender that is not an Image makes Img null, and GetRating then throws.
            GetRating(sender as System.Windows.Controls.Image);
            SetImage(intScore, imgYellowVisibility, imgGrayVisibility);
        }
        /// <summary>
        /// creates colored yellow image upto number of respective rating number
        /// </summary>
        private void SetImage(int intScore, System.Windows.Visibility imgYellowVisibility, System.Windows.Visibility imgGrayVisibility)
        {
            // Children are walked in insertion order, which is star 1 to 5. Example: intScore 3
            // gives stars 1–3 imgYellowVisibility and stars 4–5 imgGrayVisibility.
            foreach (var imgG in this.pnlPlus.Children.OfType<System.Windows.Controls.Image>())
            {
                if (intCount <= intScore)
                {
                    imgG.Visibility = imgYellowVisibility; //Visible
                }
                else
                {
                    imgG.Visibility = imgGrayVisibility; //make gray by visibility
                }
                intCount++;
            }
            intCount = 1;
        }
        private void imgScorePlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isCommentEnabled)
            {
                this.createScoreAsync(sender);
            }
        }
        /// <summary>
        /// its used to rate any body
        /// </summary>
        private async void createScoreAsync(object sender)
        {
            //Applicant will have images upto 5, so it does not matter scoreplus or score minus when its getting the rating number
            string inputMessage = "";
            // Nothing is sent when the comment dialog is cancelled. An empty comment with OK still
            // sends the score.
            if (clsHelper.ShowInputDialog(ref inputMessage) == System.Windows.Forms.DialogResult.OK)
            {
                HypermediaSampleClient sampleClient0 = new HypermediaSampleClient(Base.Baseurl, Sample.Data.User.ReadRegistery());
                // The login check runs before the score is built. It uses its own client, separate
                // from the one that sends the score.
                await sampleClient0.checkLogin(false);

                // The score is read after the dialog closes, from the star that was clicked, so
                // moving the mouse meanwhile does not change it.
                GetRating(sender as System.Windows.Controls.Image);
                this.Score = this.intScore;
                ScoreResource model = new ScoreResource
                {
                    rank = this.Score
                };
                // A comment that is only whitespace is left out of the model instead of being sent
                // blank.
                if (inputMessage.Trim().Length > 0)
                {
                    model.comment = inputMessage;
                }
                // _product is used here without a null check. Rating is only reachable when
                // _isCommentEnabled is set and the grid is enabled.
                model.OwnerProductId = this._product.id;
                HypermediaSampleClient client = new HypermediaSampleClient(Base.Baseurl, Sample.Data.User.ReadRegistery());
                var response = await client.CreateAsync(model, new System.Threading.CancellationToken());
                // A null response shows nothing, so the user gets no feedback when the send
                // returns no result.
                if (response != null)
                {
                    System.Windows.MessageBox.Show("با سپاس بابت نظر دهی");
                }
            }
        }
        /// <summary>
        /// its used to get rated number from names of images
        /// </summary>
        private void GetRating(System.Windows.Controls.Image Img)
        {
            string name = Img.Name;
            // Reads only the final character of the name, which holds 1–5 for the stars built in
            // LoadImages.
            this.intScore = System.Convert.ToInt32(name.Substring(name.Length - 1, 1));
        }
    }
}

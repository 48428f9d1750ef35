/*
 * Plays an MP3 held in memory through NAudio and keeps a position slider, an optional WinForms
 * TrackBar and the Play/Pause/Stop buttons in step with playback. The MemoryStream and the WaveOut
 * device are static, so every open player window shares them. play decodes on a worker task and
 * marshals UI updates through the Dispatcher, while moving the slider seeks the same stream the
 * decoder reads. In trial mode a static timer closes the window after the review time. On close,
 * the slider position is saved through the file resource so a later window can restore it.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for wmp3player.xaml
    /// </summary>
    public partial class wMP3player : System.Windows.Window
    {
        /// <summary>
        /// Its Position is both the decoder's read point and the value mirrored on the slider and
        /// TrackBar, measured in bytes of compressed data.
        /// </summary>
        public static MemoryStream _ms;
        public static NAudio.Wave.WaveOut _waveOut;

        Stream stream;
        Hypermedia.Sample.Resources.FileResource _fileResource;
        internal bool isPDFFile = false;
        TrackBar _trackBarMP3 = null;
        /// <summary>
        /// Static, so the handler added by one trial window stays attached until OnTimedEvent
        /// removes it.
        /// </summary>
        private static System.Timers.Timer aTimer = new System.Timers.Timer();

        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // Detaching first stops this window's handler from firing again on the shared timer
            // when another trial window restarts it.
            aTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimedEvent);
            if (_waveOut != null)
            {
                _waveOut.Stop();
                _waveOut.Dispose();
                _waveOut = null;
            }
            // The timer raises Elapsed on a pool thread, so UI work is marshalled through
            // Dispatcher.Invoke.
            this.Dispatcher.Invoke(new Action(() =>
            {
                btnPlay.Visibility = System.Windows.Visibility.Hidden;
            }));
            aTimer.Stop();
            this.Dispatcher.Invoke(new Action(() =>
            {
                Close();
            }));
            // PDF trials close silently. The message for other files is shown after the window has
            // already closed.
            if (!isPDFFile)
            {
                System.Windows.MessageBox.Show("زمان خواندن بخش نمونه به پایان رسید. خواهشمند است نسبت به خرید این محصول اقدام نمایید");
            }
        }

        public wMP3player(MemoryStream ms, Xceed.Wpf.Toolkit.BusyIndicator busyIndctr, bool isTrial, Hypermedia.Sample.Resources.FileResource fileResource, Hypermedia.Sample.Resources.ProductResource productResource, bool ispdfFile, TrackBar trackBarMP3)
        {
            _trackBarMP3 = trackBarMP3;
            isPDFFile = ispdfFile;
            _fileResource = fileResource;
            InitializeComponent();
            this.Title = _fileResource.name;
            _ms = ms;
            // The slider range is the stream length in bytes, not a duration.
            slPosition.Maximum = _ms.Length;
            // The saved text is the slider value written by Window_Closed. A non-empty value is
            // parsed back into the slider for non-PDF files.
            if (!isPDFFile && _fileResource.ReadCurrentPosition().Length > 0)
            {
                slPosition.Value = double.Parse(_fileResource.ReadCurrentPosition());
            }
            btnPlay.IsEnabled = true;
            btnStop.IsEnabled = false;
            btnPause.IsEnabled = false;
            if (busyIndctr != null)
            {
                busyIndctr.IsBusy = false;
            }
            if (isTrial)
            {
                if (!isPDFFile && productResource != null)
                    {
                    try { System.Windows.MessageBox.Show("زمان بررسی این محصول " + productResource.review_time.ToString() + " دقیقه می باشد. پس از بستن صفحه ی این محصول و یا پایان زمان بررسی، دسترسی به این محصول تنها بعد از خرید ممکن خواهد بود"); }
                    catch (Exception)
                        {
                        System.Windows.MessageBox.Show("زمان بررسی این محصول محدود می باشد");
                        }
                }
                aTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
                // review_time counts units of clsHelper.BaseMiliSecond. A value of 5 gives an
                // interval of 5 × BaseMiliSecond, and zero or a negative value falls back to a
                // single unit.
                if (productResource.review_time <= 0)
                {
                    aTimer.Interval = WpfApplication1.clsHelper.BaseMiliSecond;
                }
                else
                {
                    aTimer.Interval = productResource.review_time * WpfApplication1.clsHelper.BaseMiliSecond;
                }
                aTimer.Enabled = true;
            }
        }
        public wMP3player(Stream stream)
        {
            InitializeComponent();
            this.stream = stream;
            // The range comes from the static _ms set by an earlier player window; the stream
            // passed here is only stored.
            slPosition.Maximum = _ms.Length;
            btnPlay.IsEnabled = true;
            btnStop.IsEnabled = false;
            btnPause.IsEnabled = false;

        }

        public Task<string> play()
        {
            return Task.Run(() =>
                {
                    try
                    {
                        // The chain converts MP3 frames to PCM and aligns reads to whole blocks.
                        // All three readers are disposed when the using block ends, after the
                        // polling loop exits.
                        using (var creader = new NAudio.Wave.Mp3FileReader(_ms))
                        using (var pcmstream = NAudio.Wave.WaveFormatConversionStream.CreatePcmStream(creader))
                        using (var blockalign = new NAudio.Wave.BlockAlignReductionStream(pcmstream))
                        {
                            // A function callback is used because this code runs on a worker
                            // thread with no window message loop. The device of the last play,
                            // paused or stopped, is released first.
                            if (_waveOut != null)
                            {
                                _waveOut.Dispose();
                            }
                            // Each call builds a new device on the current decoder chain and
                            // replaces the shared one.
                            _waveOut = new NAudio.Wave.WaveOut(NAudio.Wave.WaveCallbackInfo.FunctionCallback());
                            _waveOut.Init(blockalign);
                            if (_waveOut.PlaybackState != NAudio.Wave.PlaybackState.Playing)
                            {
                                // Play is disabled and Stop/Pause enabled before the device
                                // starts.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    slPosition.Maximum = _ms.Length;
                                    btnPlay.IsEnabled = false;
                                    btnStop.IsEnabled = true;
                                    btnPause.IsEnabled = true;
                                }));
                                _waveOut.Play();
                                this.Dispatcher.Invoke(new Action(() =>
                                 {
                                     btnPlay.Visibility = System.Windows.Visibility.Collapsed;
                                     btnPause.Visibility = System.Windows.Visibility.Visible;
                                 }));
                            }
                            else
                            {
                                return "Already playing.";
                            }
                            // Polls every 100 ms until the device leaves the Playing state, which
                            // Pause, Stop, the end-of-stream check and window close all cause.
                            while (_waveOut.PlaybackState == NAudio.Wave.PlaybackState.Playing)
                            {
                                Thread.Sleep(100);
                                this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // At the end of the stream, the stream is rewound to 0 and
                                        // the device stopped. This ends the loop and brings back
                                        // the Play button.
                                        if (_ms.Position >= _ms.Length)
                                        { _ms.Position = 0; _waveOut.Stop(); 
                                        this.Dispatcher.Invoke(new Action(() =>
                  {
                      btnPlay.Visibility = System.Windows.Visibility.Visible;
                      btnPause.Visibility = System.Windows.Visibility.Collapsed; 
                  }));
                                        }
                                        slPosition.Value = _ms.Position;
                                        // TrackBar.Value is an int bounded by the TrackBar's
                                        // Minimum and Maximum, so a position outside them throws,
                                        // and the exception is ignored.
                                        try { if (_trackBarMP3 != null) { _trackBarMP3.Value = (int)_ms.Position; } }
                                        catch (Exception) { }
                                    }));
                            }
                            return "Done.";
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure, such as bytes that are not valid MP3, completes the task
                        // with an empty string instead of a faulted task.
                        return "";
                    }
                });
        }
        private void Play_ClickAsync(object sender, System.Windows.RoutedEventArgs e)
        {
            // The task is not awaited, so the handler returns at once while play keeps polling on
            // its worker thread.
            play();

        }

        private void btnPause_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_waveOut != null)
            {
                // Pausing ends the polling loop in play, which disposes the decoder chain. A later
                // Play therefore builds a new chain and device over the shared stream.
                _waveOut.Pause();
                btnPlay.IsEnabled = true;
                btnStop.IsEnabled = true;
                btnPause.IsEnabled = false;
                btnPlay.Visibility = System.Windows.Visibility.Visible;
                btnPause.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void btnStop_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_waveOut != null)
            {
                // The device stays allocated after Stop until the next play or window close
                // disposes it.
                slPosition.Value = 0;
                _waveOut.Stop();
                btnPlay.IsEnabled = true;
                btnStop.IsEnabled = false;
                btnPause.IsEnabled = false;
                btnPlay.Visibility = System.Windows.Visibility.Visible;
                btnPause.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void VolumeSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_waveOut != null)
            {
                // Maps the slider value to NAudio's 0.0–1.0 volume scale; for example, a slider
                // value of 40 gives 0.4.
                _waveOut.Volume = (float)(slVolume.Value / 100);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (_waveOut != null)
            {
                // The position is saved only when a device exists, that is, once play has created
                // one and nothing has released it.
                if (_fileResource != null)
                {
                    _fileResource.WriteCurrentPosition(slPosition.Value.ToString());
                }
                _waveOut.Stop();
                _waveOut.Dispose();
                _waveOut = null;
            }
        }

        private void slPosition_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's fractional part is dropped by the cast to a byte offset.
            changePosition((long)slPosition.Value);
        }

        public void changePosition(long Value)
        {
            if (_ms != null)
            {
                // This seeks the stream the decoder reads, so moving the slider moves the read
                // point of the running playback.
                _ms.Seek(Value, SeekOrigin.Begin);
            }
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            imgPlay.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/play.png"));
            imgStop.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/stop.png"));
            imgPause.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/pause.png"));

            // Playback starts as soon as the window loads, without a click on Play.
            play();
        }
    }
}

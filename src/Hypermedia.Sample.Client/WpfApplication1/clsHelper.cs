/*
 * Opens purchased or trial product files (video, PDF, EPUB, MP3) and provides shared helpers for a
 * WPF storefront client. GetWpfFileAsynch checks ownership against the static boughtProducts and
 * viewedProducts lists. It then streams mp4 files from a token-bearing URL, opens a cached copy
 * from the Data folder, or downloads the file with progress reporting. Stored payloads are Base64
 * text of AES-CBC ciphertext, and decodeFile turns them back into bytes before loadPDFs, wEpub or
 * wMP3player shows them. The static fields are process-wide state shared by every window, so
 * writes from one window are seen by all others.
 */
using Hypermedia.Sample.Client;
using Hypermedia.Sample.Resources;
using Hypermedia.Sample.Data;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using NAudio.Wave;
using File = System.IO.File;

namespace WpfApplication1
{
    /// <summary>
    /// Mixes static shared state with instance helpers; the decoding and file-opening methods are
    /// instance methods, so callers need a clsHelper object for them.
    /// </summary>
    public class clsHelper
    {
        public static string Coupon = "";
        public static Button btnCartCaption = new Button();
        public static UserResource currentUser = new UserResource();

        public static string back_productId;
        public static string back_searchText;
        public static wMP3player _wmp3Player;
        /// <summary>
        /// One minute in milliseconds; StartReview multiplies review_time minutes by it to get the
        /// timer interval.
        /// </summary>
        internal static readonly int BaseMiliSecond = 60000;

        /// <summary>
        /// Stays null until something assigns it; GetWpfFileAsynch treats null as "nothing bought"
        /// and refuses non-trial opens.
        /// </summary>
        public static List<ProductResource> boughtProducts { get; set; }
        /// <summary>
        /// Products already opened in trial mode; for mp4 files a product found here is refused a
        /// second trial view.
        /// </summary>
        public static List<ProductResource> viewedProducts { get; set; }
        public static List<ProductResource> inprogressProducts { get; set; }
        public static OrderResource inprogressOrder = new OrderResource();
        public static List<OrderResource> doneOrders = new List<OrderResource>();

        /// <summary>
        /// Being async void, callers cannot await it or observe its failures, so every error,
        /// including a body that is not valid JSON, ends in a message box here.
        /// </summary>
        public static async void handleJSONErrorAsync(HttpResponseMessage response, wLogin wlogin)
        {
            try
            {
                Stream stream = await response.Content
                        .ReadAsStreamAsync();
                // The body is read fully as UTF-8 text before deserializing, so a body that is not
                // in errorObj's shape yields default fields and only errors != null is checked.
                string responseString = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                errorObj errorObjret = serializer.Deserialize<errorObj>(responseString);

                if (errorObjret.errors != null)
                {
                    foreach (errors e in errorObjret.errors)
                    {
                        // Titles are compared after ToLower, so "NEED_CAPTCHA" and "need_captcha"
                        // take the same branch.
                        if (e.title.ToLower() == "need_captcha")
                        {
                            wlogin.grdTitleCaptcha.Visibility = System.Windows.Visibility.Visible;
                            wlogin.imgCaptcha.Visibility = System.Windows.Visibility.Visible;
                            wlogin.txtInputCaptcha.Visibility = System.Windows.Visibility.Visible;
                            // For a captcha error, detail carries the image address; it is kept on
                            // the login window and also loaded as the image, and a detail that is
                            // not an absolute URI makes new Uri throw into the catch below.
                            wlogin.strCaptchaRand = e.detail;
                            wlogin.imgCaptcha.Source = new BitmapImage(new Uri(e.detail));
                        }
                        else if (e.title.ToLower() == "need_resend")
                        {
                            // ShowDialog blocks this loop until the resend window closes, so any
                            // later errors in the list are shown only afterwards.
                            wForgot wfrgt = new wForgot(wlogin);
                            wfrgt.ShowDialog();
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(e.detail, e.title);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Stored files hold Base64 text of AES ciphertext whose plaintext is itself Base64. For
        /// example, the text in Data\12.pdf is decrypted to a Base64 string, and that string is
        /// decoded into the PDF bytes.
        /// </summary>
        public byte[] decodeFile(string byteGivenFile)
        {
            byte[] messageByte = UTF8Encoding.UTF8.GetBytes(byteGivenFile);
            string key = System.Configuration.ConfigurationManager.AppSettings["AesKey"];
            string iv = System.Configuration.ConfigurationManager.AppSettings["AesIV"];
            
            // When myDecrypt returns null after a cryptographic error,
            // Convert.FromBase64String(null) throws ArgumentNullException, which reaches the
            // caller.
            return Convert.FromBase64String(myDecrypt(byteGivenFile, key, iv));
        }

        /// <summary>
        /// The key and IV are the UTF-8 bytes of the given strings, so the key string must encode
        /// to 16, 24 or 32 bytes and the IV string to 16 bytes. Otherwise setting Key or IV throws
        /// CryptographicException, and the method returns null.
        /// </summary>
        public string myDecrypt(string cipherData, string keyString, string ivString)
        {
            var key = UTF8Encoding.UTF8.GetBytes(keyString);
            var iv = UTF8Encoding.UTF8.GetBytes(ivString);
            try
            {
                // Create an RijndaelManaged object
                // with the specified key and IV.
                RijndaelManaged rijAlg = new RijndaelManaged();

                rijAlg.Key = key;
                rijAlg.IV = iv;
                // Padding is left at the RijndaelManaged default (PKCS7), so the ciphertext must
                // have been produced with CBC and PKCS7 under the same key and IV.
                rijAlg.Mode = CipherMode.CBC;
                // The second using only gives rijAlg a disposal scope; both names refer to the
                // same object.
                using (RijndaelManaged rijndael = rijAlg)
                {
                    // Create a decrytor to perform the stream transform.
                    using (MemoryStream mStream = new MemoryStream(Convert.FromBase64String(cipherData)))
                    {
                        using (CryptoStream cStream = new CryptoStream(mStream, rijndael.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                        {
                            // The decrypted bytes are read as text with StreamReader's default
                            // UTF-8 decoding, which suits a plaintext that is Base64.
                            return new StreamReader(cStream).ReadToEnd();
                        }
                    }
                }
            }
            catch (CryptographicException e)
            {
                // Only CryptographicException is caught here; a cipherData that is not valid
                // Base64 throws FormatException to the caller.
                Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
                return null;
            }
        }

        /// <summary>
        /// Ends every path that reaches the try block by hiding progressBar and clearing
        /// clickedIndicator in the finally block; cancelToken is honoured before starting and
        /// during the download request.
        /// </summary>
        public async void GetWpfFileAsynch(FileResource fileR, BusyIndicator clickedIndicator, bool isTrial, ProductResource prRsc, ProgressBar progressBar, System.Windows.Window w, CancellationToken cancelToken = default(CancellationToken))
        {
            if (cancelToken.IsCancellationRequested)
            {
                cancelToken.ThrowIfCancellationRequested();
            }

            // Purchase is checked by matching id in boughtProducts. Returning here happens before
            // the try block, so the finally does not run and IsBusy has to be cleared by hand on
            // each refusal.
            if (!isTrial)
            {
                if (boughtProducts != null)
                {
                    bool find = false;
                    foreach (ProductResource pr in boughtProducts)
                    {
                        if (prRsc.id == pr.id)
                            find = true;
                    }
                    if (!find)
                    {
                        System.Windows.MessageBox.Show("لطقا ابتدا نسبت به خرید این محصول اقدام نمایید", "توجه");
                        clickedIndicator.IsBusy = false;
                        return;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("لطقا ابتدا نسبت به خرید این محصول اقدام نمایید", "توجه");
                    clickedIndicator.IsBusy = false;
                    return;
                }
            }


            try
            {
                // Video files with a direct_url are never downloaded; they are played from the
                // server URL and require a non-empty jwt_token on currentUser.
                if (fileR.original_extension == "mp4" && fileR.direct_url != null)
                {
                    bool blBought = false;
                    if (clsHelper.currentUser.jwt_token != null)
                    {
                        if (clsHelper.currentUser.jwt_token.Length > 0)
                        {
                            HypermediaSampleClient _clientUpdate = new HypermediaSampleClient(Hypermedia.Sample.Data.Base.Baseurl, Hypermedia.Sample.Data.User.ReadRegistery());
                            // checkLogin runs before boughtProducts is read below; the list is
                            // created empty when still null, so Count is never read on null.
                            await _clientUpdate.checkLogin();
                            if (boughtProducts == null)
                            {
                                boughtProducts = new List<ProductResource>();
                            }
                            if (boughtProducts.Count > 0)
                            {

                                foreach (ProductResource pr in boughtProducts)
                                {
                                    if (pr.id == prRsc.id)
                                    {
                                        blBought = true;
                                    }
                                }
                                if (blBought)
                                {
                                    prRsc.saveThumbnail();
                                    // The token is joined with "&", so direct_url is expected to
                                    // already carry a query string.
                                    string directUrl = fileR.direct_url + "&jwt_token=" + clsHelper.currentUser.jwt_token;
                                    frmPlayVideo frmPlay = new frmPlayVideo(directUrl, isTrial, fileR, prRsc);
                                    frmPlay.ShowDialog();
                                }
                                else
                                {
                                    if (isTrial)
                                    {
                                        if (viewedProducts == null)
                                        {
                                            viewedProducts = new List<ProductResource>();
                                        }
                                        // A trial product already in viewedProducts is refused;
                                        // returning inside try still runs the finally, which
                                        // clears the busy indicator.
                                        if (viewedProducts.Contains(prRsc))
                                        {
                                            System.Windows.MessageBox.Show("امکان بررسی مجدد این فایل وجود ندارد. لطفا ابتدا محصول را خریداری نمایید");
                                            return;
                                        }
                                        else
                                        {
                                            _clientUpdate.checkVideo(fileR, prRsc, isTrial);
                                            viewedProducts.Add(prRsc);
                                        }
                                    }
                                    else
                                    {
                                        System.Windows.MessageBox.Show("لطفا ابتدا محصول را خریداری نمایید");
                                    }
                                }

                            }
                            else
                            {
                                if (viewedProducts == null)
                                {
                                    viewedProducts = new List<ProductResource>();
                                }
                                if (viewedProducts.Contains(prRsc))
                                {
                                    System.Windows.MessageBox.Show("امکان بررسی مجدد این فایل وجود ندارد. لطفا ابتدا محصول را خریداری نمایید");
                                    return;
                                }
                                else
                                {
                                    if (isTrial)
                                    {
                                        _clientUpdate.checkVideo(fileR, prRsc, isTrial);
                                    }
                                }
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("قفل امنیتی یافت نشد");
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("قفل امنیتی یافت نشد");
                    }
                }
                else
                {
                    // For non-video files a trial open is recorded before the file is opened, and
                    // it is recorded again after a successful download.
                    if (isTrial)
                    {
                        if (viewedProducts != null)
                        {
                            viewedProducts.Add(prRsc);
                        }
                        else
                        {
                            viewedProducts = new List<ProductResource>();
                            viewedProducts.Add(prRsc);
                        }
                    }
                    // The cached copy is named id plus original_extension inside Data. For
                    // example, id 12 with original_extension "pdf" gives "Data\12.pdf", and a name
                    // that resolves outside Data throws IOException into the outer catch.
                    string fileNameForCheck = DataFilePath(fileR.id + "." + fileR.original_extension);

                    if (File.Exists(fileNameForCheck))
                    {
                        string result = File.ReadAllBytes(fileNameForCheck).ToString();
                        switch (fileR.original_extension)
                        {
                            case "zip":
                                try
                                {
                                    // For zip files the archive is named by extension while the
                                    // payload inside is read as id.pdf, so the archive is unpacked
                                    // into Data first.
                                    string zipFileName = DataFilePath(fileR.id + "." + fileR.extension);
                                    try
                                    {
                                        // Extraction errors, such as entries that already exist
                                        // from an earlier unpack, are swallowed so the earlier
                                        // extracted file is still used.
                                        ZipFile.ExtractToDirectory(zipFileName, "Data\\");
                                    }
                                    catch { }
                                    byte[] pdfZipBytes = decodeFile(File.ReadAllText(DataFilePath(fileR.id + ".pdf")));
                                    loadPDFs(pdfZipBytes, clickedIndicator, isTrial, fileR, prRsc);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.Forms.MessageBox.Show(ex.Message);
                                }
                                break;
                            case "pdf":

                                // Cached PDFs are stored as encrypted text, so they are read as
                                // text and decoded rather than used as raw bytes.
                                result = File.ReadAllText(fileNameForCheck);
                                byte[] pdfbytes = decodeFile(result);
                                loadPDFs(pdfbytes, clickedIndicator, isTrial, fileR, prRsc);
                                break;
                            case "epub":
                                // EPUB files are handed over as a path to the plain file on disk;
                                // no decoding is applied.
                                wEpub epubReader = new wEpub(fileNameForCheck, clickedIndicator, isTrial, fileR, prRsc);
                                epubReader.ShowDialog();
                                break;
                            case "mp3":
                                // playMP3 reads and decodes the same cached file itself, replacing
                                // any player already open.
                                playMP3(clickedIndicator, fileR, isTrial, prRsc, false,null);
                                break;
                        }
                    }
                    else
                    {
                        HypermediaSampleClient _clientUpdate = new HypermediaSampleClient(Hypermedia.Sample.Data.Base.Baseurl, Hypermedia.Sample.Data.User.ReadRegistery());
                        await _clientUpdate.checkLogin();
                        // ProgressMessageHandler wraps the default handler so that HttpClient
                        // reports download progress through HttpReceiveProgress.
                        var httpClientHandler = new HttpClientHandler();
                        var progressHandler = new ProgressMessageHandler(httpClientHandler);
                        progressHandler.HttpSendProgress += (sender, e) =>
                        {
                        };
                        progressHandler.HttpReceiveProgress += (sender, e) =>
                        {
                            // Progress events are raised off the UI thread, so the progress bar
                            // owned by window w is updated through its Dispatcher.
                            w.Dispatcher.Invoke(new Func<Task>(async () =>
                            {
                                progressBar.Maximum = (double)e.TotalBytes;
                                progressBar.Value = e.BytesTransferred;
                            }));
                        };
                        progressBar.Visibility = System.Windows.Visibility.Visible;
                        // The two-hour timeout allows large files; when it or cancelToken expires,
                        // TaskCanceledException is raised and caught below.
                        using var client = new HttpClient(progressHandler)
                        {
                            DefaultRequestHeaders =
                                    {
                                        Authorization = new AuthenticationHeaderValue("Bearer", User.token),
                                        Accept = { new MediaTypeWithQualityHeaderValue("application/json") }
                                    },
                            Timeout = TimeSpan.FromMinutes(120)
                        };

                        using HttpResponseMessage responseR = await client.GetAsync(fileR.url, cancelToken);
                        HttpContent content = responseR.Content;

                        if (responseR.IsSuccessStatusCode)
                        {

                            prRsc.saveThumbnail();

                            if (isTrial)
                            {
                                if (viewedProducts != null)
                                {
                                    viewedProducts.Add(prRsc);
                                }
                                else
                                {
                                    viewedProducts = new List<ProductResource>();
                                    viewedProducts.Add(prRsc);
                                }
                            }

                            // The download is saved under id plus extension (the container), and
                            // its content is expected under id plus original_extension. For
                            // example, "Data\12.zip" holds "12.pdf".
                            string saveTempFileName = DataFilePath(fileR.id + "." + fileR.extension);
                            string saveFileName = DataFilePath(fileR.id + "." + fileR.original_extension);
                            string result;
                            switch (fileR.original_extension)
                            {
                                case "zip":
                                    // The archive is saved under the original_extension name and
                                    // unpacked only when id.pdf is not already present.
                                    byte[] result_Zip = await content.ReadAsByteArrayAsync();
                                    try
                                    {
                                        File.WriteAllBytes(saveFileName, result_Zip);
                                        string pdfFileName = DataFilePath(fileR.id + ".pdf");
                                        if (!File.Exists(pdfFileName))
                                        {
                                            ZipFile.ExtractToDirectory(saveFileName, "Data\\");
                                        }
                                        byte[] temp = null;
                                        if (File.Exists(pdfFileName))
                                        {
                                            temp = File.ReadAllBytes(pdfFileName);
                                        }
                                        byte[] pdfzipbytes = decodeFile(Encoding.UTF8.GetString(temp));
                                        loadPDFs(pdfzipbytes, clickedIndicator, isTrial, fileR, prRsc);
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                    break;

                                case "epub":
                                    byte[] mybyte = await content.ReadAsByteArrayAsync();
                                    if (mybyte.Length > 0)
                                    {
                                        // For a trial, createFile still writes this file because
                                        // the name ends in "epub", so the reader can always open
                                        // it from disk.
                                        createFile(mybyte, saveFileName, isTrial);

                                        if (File.Exists(saveFileName))
                                        {
                                            wEpub epubReader = new wEpub(saveFileName, clickedIndicator, isTrial, fileR, prRsc);
                                            epubReader.ShowDialog();
                                        }
                                    }
                                    break;
                                case "pdf":
                                    byte[] mybytepdf = await content.ReadAsByteArrayAsync();
                                    // Writes the download, extracts it when needed, and returns
                                    // the encrypted text of the content file; an empty result
                                    // means no content file was found or writing failed.
                                    result = extractPDF(mybytepdf, saveFileName, saveTempFileName, fileR);
                                    if (result.Length > 0)
                                    {
                                        byte[] mybyteabytes = decodeFile(result);
                                        loadPDFs(mybyteabytes, clickedIndicator, isTrial, fileR, prRsc);
                                    }
                                    else
                                    {
                                        System.Windows.Forms.MessageBox.Show("فایلی جهت نمایش یافت نشد");
                                    }
                                    break;
                                case "mp3":
                                    byte[] mybytemp3 = await content.ReadAsByteArrayAsync();
                                    // MP3 downloads follow the same container path as PDFs; the
                                    // decoded audio is played from memory in a modal player.
                                    result = extractPDF(mybytemp3, saveFileName, saveTempFileName, fileR);
                                    if (result.Length > 0)
                                    {
                                        byte[] mp3bytes = decodeFile(result);
                                        wMP3player mp3Player = new wMP3player(new MemoryStream(mp3bytes), clickedIndicator, isTrial, fileR, prRsc,false,null);
                                        mp3Player.ShowDialog();
                                    }
                                    else
                                    {
                                        System.Windows.Forms.MessageBox.Show("فایلی جهت نمایش یافت نشد");
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Error bodies on failed responses are passed to
                            // Base.handleJSONErrorAsync, which is not awaited here, so the finally
                            // runs right away.
                            Base.handleJSONErrorAsync(responseR);
                        }
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException e)
            {
                // Raised by cancelToken or by the HttpClient timeout; both show the same notice.
                System.Windows.Forms.MessageBox.Show("عملیات ناتمام");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Errors while hiding the progress bar are ignored so that IsBusy is still
                // cleared.
                try
                {
                    if(progressBar !=null)
                        progressBar.Visibility = System.Windows.Visibility.Hidden;
                }
                catch { }
                clickedIndicator.IsBusy = false;
            }
        }

        /// <summary>
        /// Used for both PDF and MP3 downloads. It writes the bytes to saveTempFileName, unpacks
        /// them into Data only when saveFileName is missing, and returns saveFileName's text.
        /// Because of this, an already extracted file is reused rather than replaced. Any exception
        /// is shown and leaves the result empty.
        /// </summary>
        private string extractPDF(byte[] rsltByte, string saveFileName, string saveTempFileName, FileResource fileR)
        {
            string result = "";
            try
            {
                File.WriteAllBytes(saveTempFileName, rsltByte);

                if (!File.Exists(saveFileName))
                {
                    ZipFile.ExtractToDirectory(saveTempFileName, "Data\\");
                }

                if (File.Exists(saveFileName))
                {
                    result = File.ReadAllText(saveFileName);
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Resolves fileName against the full path of the Data folder and throws IOException when
        /// the result leaves it. For example, "12.pdf" returns "Data\12.pdf", while "..\x.pdf"
        /// throws. The trailing separator on baseDir stops a sibling folder such as "DataX" from
        /// passing the prefix test. The returned path stays relative, so it depends on the current
        /// directory.
        /// </summary>
        private static string DataFilePath(string fileName)
        {
            string baseDir = Path.GetFullPath("Data\\");
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Invalid file name: " + fileName);
            return "Data\\" + fileName;
        }

        /// <summary>
        /// Keeps a single shared player: any previous _wmp3Player is closed before the new one is
        /// shown non-modally, and current_mp3_file records which file it plays.
        /// </summary>
        public void playMP3(BusyIndicator clickedIndicator, FileResource fileR, bool isTrial, ProductResource productResource, bool isPdf, System.Windows.Forms.TrackBar trckMP3)
        {
            byte[] mybyteabytes = decodeFile(File.ReadAllText(DataFilePath(fileR.id + "." + fileR.original_extension)));
            MemoryStream ms = new MemoryStream(mybyteabytes);
            if(_wmp3Player != null)
            {
                _wmp3Player.Close();
            }
            _wmp3Player = new wMP3player(ms, clickedIndicator, isTrial, fileR, productResource,isPdf,trckMP3);
            _wmp3Player.Show();
            current_mp3_file = fileR;
            // When isPdf is set, the player is shown and then hidden at once, so it keeps playing
            // without a visible window.
            if (isPdf)
                _wmp3Player.Hide();
        }

        public static FileResource current_mp3_file = null;

        /// <summary>
        /// Starts a trial reader's review: tells how long it lasts, then closes the reader after
        /// review_time minutes (review_time × BaseMiliSecond), one BaseMiliSecond when it is not
        /// set. The reader stops the returned timer when it closes.
        /// </summary>
        public static System.Windows.Forms.Timer StartReview(ProductResource product, Action close, string endMessage)
        {
            System.Windows.MessageBox.Show("زمان بررسی این محصول " + product.review_time.ToString() + " دقیقه می باشد. پس از بستن صفحه ی این محصول و یا پایان زمان بررسی، دسترسی به این محصول تنها بعد از خرید ممکن خواهد بود");
            // Math.Max turns a review_time of 0 or less into one minute; review_time 5 gives 5 ×
            // 60000 = 300000 ms.
            var timer = new System.Windows.Forms.Timer { Interval = Math.Max(1, product.review_time) * BaseMiliSecond };
            timer.Tick += (s, e) =>
            {
                // The timer is stopped before close runs, so the tick fires only once.
                timer.Stop();
                close();
                System.Windows.MessageBox.Show(endMessage);
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Acts on the static _waveOut of wMP3player, so it pauses whichever player owns it and
        /// does nothing when none exists.
        /// </summary>
        public static void PauseMP3()
        {
            if (wMP3player._waveOut != null)
                wMP3player._waveOut.Pause();
        }

        /// <summary>
        /// Non-trial files are always written, creating the folder first. For a trial, only names
        /// whose last four characters are exactly "epub" (case-sensitive) are written. A name
        /// shorter than four characters makes Substring throw, which is reported in the message
        /// box.
        /// </summary>
        private void createFile(byte[] byteResult, string saveFileName, bool isTrial)
        {
            try
            {
                if (isTrial == false)
                {
                    FileInfo fi = new FileInfo(saveFileName);
                    fi.Directory.Create();
                    File.WriteAllBytes(fi.FullName, byteResult);
                }
                else
                {
                    if (saveFileName.Substring(saveFileName.Length - 4, 4).Equals("epub"))
                    {
                        FileInfo fi = new FileInfo(saveFileName);
                        fi.Directory.Create();
                        File.WriteAllBytes(fi.FullName, byteResult);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Text counterpart of the byte overload, with the same trial rule and the same error
        /// reporting through a message box.
        /// </summary>
        private void createFile(string result, string saveFileName, bool isTrial)
        {
            try
            {
                if (isTrial == false)
                {
                    FileInfo fi = new FileInfo(saveFileName);
                    fi.Directory.Create();
                    File.WriteAllText(fi.FullName, result);
                }
                else
                {
                    if (saveFileName.Substring(saveFileName.Length - 4, 4).Equals("epub"))
                    {
                        FileInfo fi = new FileInfo(saveFileName);
                        fi.Directory.Create();
                        File.WriteAllText(fi.FullName, result);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. Any failure, including a null array, is
        /// logged to the console and returns false instead of throwing.
        /// </summary>
        public bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception caught in process: {0}", ex);
                return false;
            }
        }

        public void loadPDFs(byte[] bytes, BusyIndicator bsyIndc, bool isTrial, FileResource file, ProductResource prRsc)
        {


            // The byte array is wrapped with BinaryFormatter rather than passed raw, so
            // frmPdfReader.strm holds the serialized form of the array.
            System.Runtime.Serialization.IFormatter format = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            format.Serialize(stream, bytes);
            // The stream is rewound so whoever reads strm starts at the serialized data rather
            // than at its end.
            stream.Position = 0;
            // strm is a static field and is assigned before the reader is constructed and shown.
            frmPdfReader.strm = stream;
            frmPdfReader pdfReader = new frmPdfReader(isTrial, file, prRsc);
            // The busy indicator is cleared before ShowDialog because ShowDialog blocks until the
            // reader closes.
            bsyIndc.IsBusy = false;
            pdfReader.ShowDialog();
        }

        /// <summary>
        /// Shows a modal 200×200 right-to-left comment box seeded with input. On OK the typed text
        /// is written back through input; on any other result input becomes empty. The DialogResult
        /// is returned either way.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowInputDialog(ref string input)
        {
            System.Drawing.Size size = new System.Drawing.Size(200, 200);
            using System.Drawing.Font font = new System.Drawing.Font("B Nazanin", 14f);
            using System.Windows.Forms.Form inputBox = new System.Windows.Forms.Form();
            inputBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            inputBox.Font = font;
            inputBox.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            inputBox.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            inputBox.ClientSize = size;
            inputBox.Text = "";

            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Size = new System.Drawing.Size(size.Width - 10, 23);
            label.Location = new System.Drawing.Point(5, 5);
            label.Text = "لطفا نظر خود را وارد نمایید:";
            inputBox.Controls.Add(label);

            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox
            {
                Font = font,
                Size = new System.Drawing.Size(size.Width - 10, 50),
                Location = new System.Drawing.Point(5, 40),
                Text = input
            };
            inputBox.Controls.Add(textBox);

            // Typing is capped through KeyPress rather than MaxLength, so the user is told when
            // the limit is hit.
            textBox.KeyPress += txtbox_textChange;

            System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(78, 23);
            okButton.Text = "ثبت نظر";
            okButton.Location = new System.Drawing.Point(5, 80);
            inputBox.Controls.Add(okButton);

            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(78, 23);
            cancelButton.Text = "انصراف";
            cancelButton.Location = new System.Drawing.Point(size.Width - cancelButton.Width - 5, 80);
            inputBox.Controls.Add(cancelButton);

            // AcceptButton lets Enter confirm; both buttons close the form through their
            // DialogResult values.
            inputBox.AcceptButton = okButton;

            System.Windows.Forms.DialogResult result = inputBox.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                input = textBox.Text;
                return result;
            }
            else
            {
                input = "";
                return result;
            }
        }

        private static void txtbox_textChange(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {

            // Once the text reaches 96 characters, every further key press is dropped except
            // Backspace (8) and Escape (27), so the user can still delete or cancel.
            if (((System.Windows.Forms.TextBox)sender).Text.Length >= 96)
            {
                if (e.KeyChar != (char)8 && e.KeyChar != (char)27)
                {
                    e.Handled = true;
                    System.Windows.MessageBox.Show("امکان ثبت نظری طولانی تر وجود ندارد", "");
                }
            }
        }

        /// <summary>
        /// Runs the lookup inside Dispatcher.Invoke and awaits the Task it returns, so the whole UI
        /// update finishes before this method completes. A value that is not an integer makes
        /// int.Parse throw FormatException, which is shown as a message.
        /// </summary>
        public static async Task btnMoreClickedAsync(string value, System.Windows.Window w, ListBox lstBxMain, Grid _LayoutRoot)
        {
            HypermediaSampleClient _client = new HypermediaSampleClient(Base.Baseurl, "");
            await w.Dispatcher.Invoke(new Func<Task>(async () =>
            {
                try
                {
                    ProductResource pr = await _client.GetProductByIdAsync(int.Parse(value), lstBxMain, new BusyIndicator());
                    if (pr != null)
                    {
                        List<ProductResource> prLst = new List<ProductResource>();
                        prLst.Add(pr);
                        // The layout root is cleared and given a single auto-height row holding
                        // one product container for the found product.
                        _LayoutRoot.Children.Clear();
                        ucProductsContainer uc = new ucProductsContainer(new KeyValuePair<string, string>("", ""), prLst, _LayoutRoot, false, new CategoryResource(), false, null);
                        RowDefinition rdNewRow = new RowDefinition();
                        rdNewRow.Height = System.Windows.GridLength.Auto;
                        _LayoutRoot.RowDefinitions.Add(rdNewRow);
                        _LayoutRoot.Children.Add(uc);
                        uc.SetValue(System.Windows.Controls.Grid.RowProperty, 0);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("محصول یافت نشد");
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }));
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first Window found, or
        /// null when the root is reached without one.
        /// </summary>
        public static Window GetParentWindow(DependencyObject child)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            if (parent == null) return null;

            Window parentWindow = parent as Window;
            if (parentWindow != null)
            {
                return parentWindow;
            }
            else
            {
                return GetParentWindow(parent);
            }
        }
    }
}

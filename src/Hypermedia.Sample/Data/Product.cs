using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Hypermedia.Sample.Data
{
    public class Product : Entity
    {
        public string body { get; set; }
        public string isbn { get; set; }
        public string name { get; set; }

        public Single price { get; set; } // قیمت
        public Single old_price { get; set; } // قیمت اولیه
        public int review_time { get; set; }

        public Single priced { get; set; } // قیمت
        public Single old_priced { get; set; } // قیمت
        
        public int release_date { get; set; }
        public string cat_key { get; set; } // دسته بندی

        public string cat_type { get; set; } // اصلی فرعی

        public string detail { get; set; }

        public string description { get; set; }

        public string thumbnail_url { get; set; }

        public string authors_string { get; set; } // نویسندگان

        public string translators_string {get;set;} // مترجمان

        public string cat_ids { get; set; }

        public Single rank { get; set; } 

        public string url { get; set; } // آدرس فایل جهت دانلود

        public string file_type { get; set; } // نوع فایل جزوه، پارتیتور  نسخه چاپی

        public int scores_count { get; set; } //  تعداد رای

        public bool WriteCurrentPageRegistery(string pageNumber)
        {
            try
            {
                // Each product's last page is stored under its id as the value name, so products
                // sharing an id overwrite each other. Writing under HKEY_LOCAL_MACHINE needs
                // administrator rights; failure shows a message and returns false.
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\GalrerelCurrentPage", id, pageNumber);
                return true;
            }
            catch (Exception e) { MessageBox.Show("Writing currentPage Galrerel" + e.Message); return false; }
            
        }

        public string ReadCurrentPageRegistery()
        {
            try
            {
                // A missing key or value yields the "NULL" default, which maps to an empty string,
                // as does any read error.
                string s = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\GalrerelCurrentPage", id, "NULL").ToString();
                if (s != "NULL")
                    return s;
                else
                    return "";
            }
            catch (Exception)
            {
                return "";
            }
            
        }

        public async void saveThumbnail() {
            try
            {
                 // Empty or null URLs are skipped; download and write errors are swallowed, so no
                 // file appears and nothing is reported. The whole image is fetched before it is
                 // encoded, without holding up the caller.
                 if (this.thumbnail_url != null && this.thumbnail_url.Length > 0)
                {
                    BitmapImage image = new BitmapImage();
                    using (var httpClient = new HttpClient())
                    {
                        image.BeginInit();
                        image.StreamSource = new MemoryStream(await httpClient.GetByteArrayAsync(new Uri(this.thumbnail_url)));
                        image.EndInit();
                    }
                    // Relative to the current working directory; the client's start creates the
                    // Data folder.
                    string filePath = "Data\\" + id + ".jpg";
                    Save(image, filePath);
                }
            }
            catch (Exception)
            {
            }
           
        }

        public void Save(BitmapImage image, string filePath)
        {
            // The bytes are PNG even though the file name ends in ".jpg".
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            // FileMode.Create overwrites an existing cover for the same id.
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                encoder.Save(fs);
            }
        }

    }

}

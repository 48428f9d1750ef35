using System.Configuration;
using System.IO;
using System.Windows;
using Hypermedia.Sample.Data;

namespace WpfApplication1
{
    /// <summary>
    /// Reads the server address from App.config, creates the Data folder and opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // An empty setting keeps the shop's own address from Base.
            string baseUrl = ConfigurationManager.AppSettings["BaseUrl"];
            if (!string.IsNullOrEmpty(baseUrl))
            {
                Base.Baseurl = baseUrl;
            }
            // Every download is written to Data in the working folder.
            Directory.CreateDirectory("Data");
            new MainWindow().Show();
        }
    }
}

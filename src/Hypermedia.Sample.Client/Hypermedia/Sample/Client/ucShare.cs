/*
 * Opens sharing for Telegram and WhatsApp. The constructor stores one string for each, and each
 * button passes its string to Process.Start, so each string must be something the shell can start.
 */
using Hypermedia.Sample.Client.Properties;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using WpfApplication1;
using System.Net.Http;

namespace Hypermedia.Sample.Client
{
    /// <summary>
    /// Interaction logic for ucShare.xaml
    /// </summary>
    public partial class ucShare : UserControl
    {
        string _whatsappText = null;
        string _telegramText = null;

        /// <summary>
        /// The first argument is the Telegram string and the second the WhatsApp one, the reverse
        /// of the field order.
        /// </summary>
        public ucShare(string tlgrmTxt, string wtsapTxt)
        {
            InitializeComponent();
            this._whatsappText = wtsapTxt;
            this._telegramText = tlgrmTxt;
        }
        private void btnShareTelegram_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(_telegramText);
        }

        private void btnShareWhatsApp_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(_whatsappText);
        }
    }
}

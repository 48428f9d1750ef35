using System.Windows;
using Hypermedia.Sample.Data;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for wForgot.xaml: password recovery in four steps, one tab of tbMain
    /// each. User.ForgetStep1..3 move on to the next tab; step 4 closes this window and wlogin.
    /// </summary>
    public partial class wForgot : Window
    {
        private wLogin _wlogin;

        public wForgot(wLogin wlogin)
        {
            InitializeComponent();
            _wlogin = wlogin;
        }

        private async void btnStep1_Click(object sender, RoutedEventArgs e)
        {
            await new User().ForgetStep1(txtUser.Text, rbMobile, rbEmail, tbMain);
        }

        /// <summary>
        /// The key names where the code goes: "mobile" or "email".
        /// </summary>
        private async void btnStep2_Click(object sender, RoutedEventArgs e)
        {
            await new User().ForgetStep2(txtUser.Text, rbEmail.IsChecked == true ? "email" : "mobile", tbMain);
        }

        private async void btnStep3_Click(object sender, RoutedEventArgs e)
        {
            await new User().ForgetStep3(txtUser.Text, txtCode.Text, tbMain);
        }

        private async void btnStep4_Click(object sender, RoutedEventArgs e)
        {
            await new User().ForgetStep4(txtUser.Text, txtCode.Text, txtPass.Password, tbMain, _wlogin, this);
        }
    }
}

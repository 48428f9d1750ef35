using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Windows;
using Hypermedia.Sample.Client;
using Hypermedia.Sample.Data;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for wLogin.xaml: sign-in, registration and activation with the SMS code,
    /// one tab each in tbMain, and the way to wForgot.
    /// </summary>
    public partial class wLogin : Window
    {
        /// <summary>
        /// Set by clsHelper.handleJSONErrorAsync when the server asks for a captcha. While it is
        /// set, the sign-in sends it back with the typed answer.
        /// </summary>
        public string strCaptchaRand;

        public wLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On success the token is stored and saved, the user is loaded and the window closes.
        /// </summary>
        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            var httpClient = new HttpClient();
            try
            {
                var values = new Dictionary<string, string>
                        {
                            { "username", txtUser.Text},
                            { "password", txtPass.Password},
                        };
                if (strCaptchaRand != null)
                {
                    values.Add("captcha", txtInputCaptcha.Text);
                    values.Add("captcha_rand", strCaptchaRand);
                }

                var response = await httpClient.PostAsync(Base.Baseurl + "v1/users/login", new FormUrlEncodedContent(values));
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                    dynamic result = new JavaScriptSerializer().Deserialize<dynamic>(contents);
                    User.token = result["token"];
                    User.WriteRegistery();
                    await new HypermediaSampleClient(Base.Baseurl, User.token).checkLogin(false);
                    Close();
                }
                else
                    clsHelper.handleJSONErrorAsync(response, this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// User.Create turns to the activation tab on success; the user name is carried there.
        /// </summary>
        private async void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            await new User().Create(txtRegUser.Text, txtRegPass.Password, txtRegName.Text, txtRegEmail.Text, txtRegMobile.Text, this, imgWait);
            txtActivateUser.Text = txtRegUser.Text;
        }

        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            await new User().Activate(txtActivateUser.Text, txtCode.Text, this);
        }

        private void btnForgot_Click(object sender, RoutedEventArgs e)
        {
            new wForgot(this).ShowDialog();
        }
    }
}

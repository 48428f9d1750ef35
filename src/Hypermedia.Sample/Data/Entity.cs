/*
 * Implements the user account's server calls and how its bearer token is kept. Each call builds
 * its own HttpClient and posts form-encoded fields to a path under Base.Baseurl. A non-success
 * status is passed to Base.handleJSONErrorAsync, and a thrown exception is shown in a MessageBox
 * and swallowed. The password-reset steps must run in order: ForgetStep1 to ForgetStep4 move the
 * caller's TabControl to tabs 1, 2 and 3, then close the windows. ForgetStep4 and Activate store
 * the returned token in the static token and in the registry, and sendGift sends that token as a
 * Bearer credential.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Hypermedia.Sample.Resources;

namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Common base for the data classes; it adds only the string id required by IEntityWithId.
    /// </summary>
    public abstract class Entity : IEntityWithId
    {
        public string id { get; set; }
    }

    public class User : Entity
    {
        public string name { get; set; }
        public string mobile { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string meta_string { get; set; }
        public string jwt_token { get; set; }
        public string ref_code { get; set; }
        public string ref_by { get; set; }
        public static IReadOnlyList<object> oflineMyProducts;
        /// <summary>
        /// Static, so one token is shared by every User instance. ForgetStep4 and Activate set it,
        /// WriteRegistery persists it, and sendGift reads it for authorization.
        /// </summary>
        public static String token { get; set; }

        /// <summary>
        /// Returns true only for a success status; the response body is not examined. It returns
        /// false for an error status, after the response goes to the error handler, and for any
        /// exception, after its message is shown.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> sendGift(ProductResource product, String mobile)
        {
            
            using var httpClient = new HttpClient();
            try
            {
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", User.token);
                var values = new Dictionary<string, string>
                        {
                            { "mobile", mobile},
                            { "product_id", product.id},
                        };

                var content = new FormUrlEncodedContent(values);
                // The path has no leading slash, so the address is well formed only when
                // Base.Baseurl ends with one.
                var userregurl = Base.Baseurl + "v1/send_gift";
                using var response = await httpClient.PostAsync(userregurl, content);
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                    return true;
                }
                Base.handleJSONErrorAsync(response);
                return false;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return false;
            }
        }
        /// <summary>
        /// Starts the reset for strEmail. It copies the server's "mobile" and "email" values into
        /// the two radio buttons' Content, then moves tbMain to tab 1.
        /// </summary>
        public async System.Threading.Tasks.Task ForgetStep1(String strEmail,RadioButton rbMobile,RadioButton rbEmail,TabControl tbMain)
        {
            using var httpClient = new HttpClient();

            try
            {
                var values = new Dictionary<string, string>
                        {
                            { "username", strEmail},
                        };

                var content = new FormUrlEncodedContent(values);
                var userregurl = Base.Baseurl + "v1/forgotpass/step1";
                using var response = await httpClient.PostAsync(userregurl, content);
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    dynamic result = serializer.Deserialize<dynamic>(contents);
                    // JavaScriptSerializer turns a JSON object into a dictionary, whose indexer
                    // throws on a missing key. With no "mobile" key the outer catch shows the
                    // error and the tab does not change.
                    if (result["mobile"] != null)
                        rbMobile.Content = result["mobile"];
                    // A missing "email" key is swallowed here, so a reply with only "mobile" still
                    // moves on to tab 1.
                    try
                    {
                        if (result["email"] != null)
                            rbEmail.Content = result["email"];
                    }
                    catch (Exception exception) { }
                    tbMain.SelectedIndex = 1;
                    return;
                }
                else
                    Base.handleJSONErrorAsync(response);
            }
            catch (HttpRequestException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
        /// <summary>
        /// Sends the username together with the key, which is the value the caller takes from the
        /// chosen contact option. A success shows a notice and moves tbMain to tab 2.
        /// </summary>
        public async System.Threading.Tasks.Task ForgetStep2(String strUser,String key, TabControl tbMain)
        {
            using var httpClient = new HttpClient();

            try
            {
                var values = new Dictionary<string, string>
                        {
                            { "username", strUser},
                            { "key", key},
                        };

                var content = new FormUrlEncodedContent(values);
                var userregurl = Base.Baseurl + "v1/forgotpass/step2";
                using var response = await httpClient.PostAsync(userregurl, content);
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // The result is discarded, but parsing still throws on a body that is not
                    // JSON. That exception sends control to the catch, so the tab stays where it
                    // is.
                    serializer.Deserialize<dynamic>(contents);
                        MessageBox.Show("کد فعاسازی ارسال گردید");
                        tbMain.SelectedIndex= 2;
                        return;
                }
                else
                    Base.handleJSONErrorAsync(response);
            }
            catch (HttpRequestException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
        /// <summary>
        /// Checks the SMS code. tbMain moves to tab 3 only when the reply has "allowed" set to
        /// true.
        /// </summary>
        public async System.Threading.Tasks.Task ForgetStep3(String strUser, String code, TabControl tbMain)
        {
            using var httpClient = new HttpClient();

            try
            {
                var values = new Dictionary<string, string>
                        {
                            { "username", strUser},
                            { "sms_token", code},
                        };

                var content = new FormUrlEncodedContent(values);
                var userregurl = Base.Baseurl + "v1/forgotpass/step3";
                using var response = await httpClient.PostAsync(userregurl, content);
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    dynamic result = serializer.Deserialize<dynamic>(contents);
                    // A missing "allowed" key throws and is reported. If the value is null or
                    // false, the method returns without a message and the tab does not change.
                    if (result["allowed"] !=null)
                    {
                        if(result["allowed"])
                        {
                            tbMain.SelectedIndex = 3;
                            return;
                        }
                    }
                }
                else
                    Base.handleJSONErrorAsync(response);
            }
            catch (HttpRequestException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
        /// <summary>
        /// Last reset step: sends the username, the SMS code and the new password. On success the
        /// returned token logs the user in.
        /// </summary>
        public async System.Threading.Tasks.Task ForgetStep4(String strUser,String code,String strPass, TabControl tbMain,Window wLogin,Window wForgot)
        {
            using var httpClient = new HttpClient();

            try
            {
                var values = new Dictionary<string, string>
                        {
                            { "username", strUser},
                            { "sms_token", code},
                            { "password", strPass}
                        };

                var content = new FormUrlEncodedContent(values);
                var userregurl = Base.Baseurl + "v1/forgotpass/step4";
                using var response = await httpClient.PostAsync(userregurl, content);
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                    var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    dynamic result = serializer.Deserialize<dynamic>(contents);
                    // With no "token" key the indexer throws and the catch reports it. A null
                    // token leaves both windows open with no message.
                    if (result["token"] != null)
                    {
                        token = result["token"];
                        // The return value is ignored. If the registry write fails, it shows its
                        // own message, but the token stays in memory and both windows still close.
                        WriteRegistery();
                        wLogin.Close();
                        wForgot.Close();
                        return;
                    }
                }
                else
                    Base.handleJSONErrorAsync(response);
            }
            catch (HttpRequestException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
        /// <summary>
        /// Registers the account: posts its fields to v1/users/register while the wait image is
        /// shown, and hides it again afterwards. On success it tells that the SMS code was sent and
        /// turns wlogin's tbMain to its activation tab (index 2); errors go to
        /// Base.handleJSONErrorAsync.
        /// </summary>
        public async System.Threading.Tasks.Task Create(String strUser,String strPass,String strName,String strEmail 
            ,String strMobile ,Window wlogin,System.Windows.Controls.Image imgWait)
        {
            imgWait.Visibility = Visibility.Visible;
            using var httpClient = new HttpClient();

            try
            {
                var values = new Dictionary<string, string>
                        {
                            { "username", strUser},
                            { "password", strPass},
                            { "name", strName},
                            { "email", strEmail},
                            { "mobile", strMobile},
                        };

                var content = new FormUrlEncodedContent(values);
                var userregurl = Base.Baseurl + "v1/users/register";
                // Awaited rather than read through Result, so the wait image is drawn meanwhile.
                using var response = await httpClient.PostAsync(userregurl, content);
                if (response.IsSuccessStatusCode)
                {
                    // The notice appears before the tab lookup. If wlogin has no element named
                    // tbMain, FindName yields null and the cast's failure is caught by the general
                    // handler.
                    MessageBox.Show("کد فعالسازی ارسال گردید");
                    ((TabControl)wlogin.FindName("tbMain")).SelectedIndex = 2;
                }
                else
                    Base.handleJSONErrorAsync(response);
            }
            catch (HttpRequestException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            imgWait.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Stores the given string as the MyProducts value. Registry.SetValue creates the key if it
        /// is missing. Writing under HKEY_LOCAL_MACHINE normally needs elevated rights, and any
        /// failure here returns false without a message.
        /// </summary>
        public static bool WriteOflineRegistery(String Products)
        {
            try
            {
                Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galrerel", "MyProducts", Products);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Registry.GetValue returns null when the key is missing and the supplied default when
        /// only the value is missing. So a missing key gives "", while a missing value gives the
        /// literal text "NULL", not an empty string.
        /// </summary>
        public static String ReadOflineRegistery()
        {
            try
            {
                String strReturn = "";
                if (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galrerel", "MyProducts", "NULL") != null)
                {
                    // Reads the value a second time instead of reusing the result of the check
                    // above.
                    strReturn = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galrerel", "MyProducts", "NULL").ToString();
                }
                return strReturn;
            }
            catch (Exception ex)
            {
                return "";
            }

        }


        /// <summary>
        /// Persists the static token as the Token value. A null token makes Registry.SetValue
        /// throw, so the method shows its message and returns false.
        /// </summary>
        public static bool WriteRegistery()
        {
            try
            {
                Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galrerel", "Token", token);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Writing registry Galrerel");
                return false;
            }
        }
        /// <summary>
        /// Same rules as ReadOflineRegistery: "" when the key is missing, "NULL" when the Token
        /// value is missing, and "" after an exception, which also shows a message.
        /// </summary>
        public static String ReadRegistery()
        {
            try
            {
                String strReturn = "";
                if (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galrerel", "Token", "NULL") != null)
                {
                    strReturn = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galrerel", "Token", "NULL").ToString();
                }
                return strReturn;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Reading registry Galrerel");
                return "";
            }

        }
        /// <summary>
        /// Verifies a new account with the SMS code sent by Create, posting it along with the
        /// username.
        /// </summary>
        public async System.Threading.Tasks.Task Activate(String strEmail,String strCode,Window wlogin)
        {
            using var httpClient = new HttpClient();

            try
            {
                var values = new Dictionary<string, string>
                        {
                            { "sms_token", strCode},
                            { "username", strEmail},
                        };

                var content = new FormUrlEncodedContent(values);
                var userregurl = Base.Baseurl + "v1/users/verify";
                using var response = await httpClient.PostAsync(userregurl, content);
                if (response.IsSuccessStatusCode)
                {
                    var contents = await response.Content.ReadAsStringAsync();
                     var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                     // A JSON object comes back as a dictionary, which is what makes ContainsKey
                     // below valid. An array or scalar body fails at that call and is reported by
                     // the general catch.
                     dynamic result = serializer.Deserialize<dynamic>(contents);
                    // On success the token is stored and the login window closes. Without a token
                    // the window stays open and says so.
                    if(result.ContainsKey("token") && result["token"]!=null)
                    {
                        token = result["token"];
                        WriteRegistery();
                        wlogin.Close();
                    }
                    else
                    {
                        MessageBox.Show("قفل یافت نشد");
                    }
                }
                else
                    Base.handleJSONErrorAsync(response);
            }
            catch (HttpRequestException exception)
            {
                MessageBox.Show(exception.Message);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
    }
}

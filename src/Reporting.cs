/*
 * Sends error reports and registration requests as JSON POSTs to a web API, using user settings
 * for the ID and the opt-in. Report sends nothing until Register has stored a UserID, while
 * reporting is switched off, or when the text repeats the previous report. Register asks the API
 * for an ID when none is saved and stores the one it gets back.
 */
using LaunchPadForOBS_5.Properties;
using System;
using System.IO;
using System.Net;

namespace LaunchPadForOBS_5
{
    static class Reporting
    {
        /// <summary>
        /// Only repeats in a row are suppressed. For reports A, A, B, A, the first A is sent, the
        /// second is skipped, then B and A are sent.
        /// </summary>
        private static string lastError = "";
        public static event EventHandler<string> ExceptionThrown;
        public static void Report(string Text)
        {
            try
            {
                // Do not continue if a UserID is not set or we do not want to report errors
                if (string.IsNullOrEmpty(Settings.Default.UserID) || !Settings.Default.ReportErorrs || lastError == Text) return;
                // This is set before the request, so a failed send still blocks the same text next
                // time.
                lastError = Text;
                //Reporting anonymously by replacing the username
                Text = Text.Replace(Environment.UserName, "[Username]");

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://api.pelvivio.de/api.php");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // The anonymous object serializes to the keys Mode, UserID, Text and App.
                    string text = Newtonsoft.Json.JsonConvert.SerializeObject(new { Mode = "Error", UserID = Settings.Default.UserID, Text = Text, App = "Launchpad" });
                    streamWriter.Write(text);
                }
                // The response body is read and thrown away. An HTTP error status makes
                // GetResponse throw, so the event below is skipped.
                using (StreamReader streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
                {
                    streamReader.ReadToEnd();
                }
                // Raised only after a completed post, and it carries the text with the username
                // already replaced.
                ExceptionThrown.Invoke(null, Text);
            }
            catch (Exception) { }
        }

        public static void Register()
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create("http://api.pelvivio.de/api.php");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // Includes the saved UserID when there is one, so the server can see an
                    // existing registration.
                    string text = string.IsNullOrEmpty(Settings.Default.UserID) ? "{\"Mode\":\"Register\"}" : "{\"Mode\":\"Register\",\"UserID\":\"" + Settings.Default.UserID + "\"}";
                    streamWriter.Write(text);
                }
                using (StreamReader streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
                {
                    var response = streamReader.ReadToEnd();
                    dynamic results = Newtonsoft.Json.JsonConvert.DeserializeObject(response);
                    // The returned ID is stored and saved only when no local ID exists yet, so an
                    // existing ID is never overwritten.
                    if (string.IsNullOrEmpty(Settings.Default.UserID) && !string.IsNullOrEmpty(results.UserID.ToString()))
                    {
                        Settings.Default.UserID = results.UserID;
                        Settings.Default.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}

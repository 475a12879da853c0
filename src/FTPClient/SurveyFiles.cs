/*
 * Moves survey CSV files between the Surveys folder under the startup path and an FTP server. The
 * upload sends each .csv in an active interface's subfolder to a folder of the same name on the
 * server, then renames it to .done. The download lists GuestRevu/<venue>/ on the server and
 * fetches each .csv that has no local .done twin. Both methods take passive mode from
 * SdlCache.Interfaces and build URLs by appending to FtpAddress, so that address needs a trailing
 * slash.
 */
using System.IO;
using System.Net;
using System.Windows.Forms;
using SdlUtils;

namespace FTPClient
{
    public class FTPClient
    {
        public static void UploadSurveyFiles(bool guestRevuActive, bool guestRevuManual, bool majesticActive, bool eGuestSurvActive,
            bool revinateActive, bool everlyticActive, bool torqueActive)
        {
            string[] names = { "GuestRevu", "Majestic", "eGuestSurv", "Revinate", "Everlytic", "Torque" };
            // The two arrays pair up by index, so a new interface needs an entry at the same
            // position in both. GuestRevu uploads only when it is active and not manual.
            bool[] active = { guestRevuActive && !guestRevuManual, majesticActive, eGuestSurvActive, revinateActive, everlyticActive, torqueActive };
            MyWebClient client = new MyWebClient { UsePassive = SdlCache.Interfaces.FtpUsePassive };
            for (int i = 0; i < names.Length; i++)
            {
                string dir = Path.Combine(Application.StartupPath + "\\Surveys", names[i]);
                if (!active[i] || !Directory.Exists(dir)) { continue; }
                foreach (string file in Directory.GetFiles(dir, "*.csv"))
                {
                    client.UploadFile(SdlCache.Interfaces.FtpAddress + names[i] + "/" + Path.GetFileName(file), file);
                    // The rename comes only after UploadFile returns, so a sent file is not sent
                    // again on the next run. If the upload throws, the file stays .csv and the
                    // remaining files are not tried.
                    File.Move(file, file.Replace(".csv", ".done"));
                }
            }
        }

        public static void DownloadIntelliMetrixxSurveyFiles(int venueID, bool guestRevuActive)
        {
            // Returns without contacting the server when GuestRevu is off.
            if (!guestRevuActive) { return; }
            string folder = Application.StartupPath + "\\Surveys";
            string address = SdlCache.Interfaces.FtpAddress + "GuestRevu/" + venueID + "/";
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.UsePassive = SdlCache.Interfaces.FtpUsePassive;
            // Creates the target folder so DownloadFile has somewhere to write; this does nothing
            // when the folder already exists.
            Directory.CreateDirectory(folder);
            MyWebClient client = new MyWebClient { UsePassive = request.UsePassive };
            using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
            {
                // The ListDirectory response gives one name per line, and ReadLine returns null at
                // the end.
                for (string name = reader.ReadLine(); name != null; name = reader.ReadLine())
                {
                    string file = Path.Combine(folder, name);
                    // A local .done file with the same base name marks a file as already handled,
                    // so only new results are fetched.
                    if (name.EndsWith(".csv") && !File.Exists(file.Replace(".csv", ".done")))
                    {
                        client.DownloadFile(address + name, file);
                    }
                }
            }
        }
    }
}

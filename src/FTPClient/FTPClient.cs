/*
 * Provides an FTP web client with a switchable passive mode, and a survey sync routine. The sync
 * routine first uploads survey files for whichever survey interfaces the cache marks active. When
 * GuestRevu is active, it then downloads that provider's survey files into the Surveys folder
 * under the startup path. Each CSV row there is parsed into a survey record and stored, and each
 * fully read file is renamed to .done.
 */
using System;
using System.IO;
using System.Net;
using SdlUtils;
using SBase;
using Tamir.SharpSsh;
using System.Windows.Forms;
using System.Threading;

using Everlytic;

using DatabaseHandlers;

namespace FTPClient
{
    /// <summary>
    /// WebClient whose requests carry the passive-mode flag; the cast in GetWebRequest means only
    /// ftp addresses can be used with it.
    /// </summary>
    public class MyWebClient : WebClient
    {
        /// <summary>
        /// Holds the most recent request built by GetWebRequest.
        /// </summary>
        private FtpWebRequest req;

        /// <summary>
        /// Defaults to false, so requests use active mode unless UsePassive is set before a
        /// transfer starts.
        /// </summary>
        private bool mUsePassive;
        public bool UsePassive
        {
            get { return mUsePassive; }
            set
            {
                mUsePassive = value;
            }
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            req = (FtpWebRequest)base.GetWebRequest(address);
            // Applied on every request because WebClient builds a fresh request per operation.
            req.UsePassive = mUsePassive;
            return req;
        }
    }

    public class SyncSurveys
    {
        public static bool Sync()
        {
            try
            {
                // On these machines the sync is skipped but still reported as successful.
                if (SdlCache.IsSymDSSlave()) { return true; }
                if (SdlCache.IsLordaliaPC()) { return true; }

                if (SdlCache.Interfaces.GuestRevuActive || SdlCache.Interfaces.MajesticActive 
                    || SdlCache.Interfaces.eGuestSurvActive || SdlCache.Interfaces.RevinateActive || SdlCache.Interfaces.EverlyticActive
                    || SdlCache.Interfaces.TorqueActive)
                {
                    // Errors in upload, download or parsing are logged here, and Sync still
                    // returns true.
                    try
                    {
                        FTPClient.UploadSurveyFiles(SdlCache.Interfaces.GuestRevuActive, SdlCache.Interfaces.GuestRevuManual, 
                            SdlCache.Interfaces.MajesticActive, SdlCache.Interfaces.eGuestSurvActive, SdlCache.Interfaces.RevinateActive,
                            SdlCache.Interfaces.EverlyticActive, SdlCache.Interfaces.TorqueActive);
                        if (SdlCache.Interfaces.GuestRevuActive)
                        {
                            FTPClient.DownloadIntelliMetrixxSurveyFiles(SdlCache.ActiveVenue.VenueID, SdlCache.Interfaces.GuestRevuActive);
                            DirectoryInfo dir = new DirectoryInfo(Application.StartupPath + "\\Surveys");
                            // Only files still named .csv are read, so renamed .done files are not
                            // imported again.
                            foreach (FileInfo fileInfo in dir.GetFiles("*.csv"))
                            {
                                try
                                {
                                    using (StreamReader reader = new StreamReader(fileInfo.FullName))
                                    {
                                        string line = reader.ReadLine();
                                        // Reading stops at end of file or at the first blank line;
                                        // rows after a blank line are ignored.
                                        while ((line != null) && (line.Trim() != ""))
                                        {
                                            string[] splitline = line.Split(',');
                                            Structs.Survey survey = new Structs.Survey();
                                            // The key's underscore parts 0, 2 and 4 become venue,
                                            // contact and reservation; for "12_a_345_b_678" they
                                            // give 12, 345 and 678.
                                            string[] splitSurveyKey = splitline[0].Split('_');
                                            survey.VenueID = Convert.ToInt32(splitSurveyKey[0]);
                                            survey.ContactID = Convert.ToInt32(splitSurveyKey[2]);
                                            survey.ReservationID = Convert.ToInt32(splitSurveyKey[4]);
                                            survey.Link = splitline[1];
                                            survey.CompletedDate = DateTime.ParseExact(splitline[2], "yyyyMMddHHmmss", null);
                                            // An empty result column is stored as -1 instead of
                                            // failing conversion.
                                            survey.Result1 = Convert.ToInt32(string.IsNullOrEmpty(splitline[3]) ? "-1" : splitline[3]);
                                            survey.Result2 = Convert.ToInt32(string.IsNullOrEmpty(splitline[4]) ? "-1" : splitline[4]);
                                            survey.Result3 = Convert.ToInt32(string.IsNullOrEmpty(splitline[5]) ? "-1" : splitline[5]);
                                            survey.Source = "GuestRevu";
                                            SdlContact.AddSurvey(survey);
                                            line = reader.ReadLine();
                                        }
                                    }
                                    // The rename happens only after every row converts, so a
                                    // failing file stays .csv and is read again on the next sync.
                                    // Rows before the failure were already passed to AddSurvey by
                                    // then.
                                    File.Move(fileInfo.FullName, fileInfo.FullName.Replace(".csv", ".done"));
                                }
                                catch (Exception ex)
                                {
                                    Utils.WriteLog(fileInfo.FullName, Utils.LogType.Errors);
                                    Utils.WriteLog(ex, Utils.LogType.Errors);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteLog(ex, Utils.LogType.Errors);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ErrorsAndExceptions);
            }
            try
            {
                // Aborting raises ThreadAbortException, and the catch below cancels it with
                // ResetAbort, so execution reaches return false. On runtimes that do not support
                // Abort, the resulting exception is logged instead.
                Thread.CurrentThread.Abort();
            }
            catch (ThreadAbortException)
            { Thread.ResetAbort(); }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ErrorsAndExceptions);
            }
            return false;
        } // public static bool Sync()
    }
}

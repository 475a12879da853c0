/*
 * Tests SyncSurveys.Sync end to end against a real FTP server. The FtpServer fixture starts
 * pyftpdlib once for the test class, points SdlCache at it with venue 12, and collects the
 * server's stderr log. The theory runs in passive and then in active mode. Each run stages a
 * Majestic CSV to upload and a GuestRevu result file to download. It expects nothing to be
 * uploaded while the PC is a SymDS slave, then expects the upload and .done rename and two
 * imported surveys. The log must not show the other mode's FTP command.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DatabaseHandlers;
using SBase;
using SdlUtils;
using Xunit;

namespace FTPClient.Tests
{
    public class FtpServer : IDisposable
    {
        public static string Log = "";
        private readonly Process server;

        public FtpServer()
        {
            Directory.CreateDirectory("/tmp/ftproot/Majestic");
            Directory.CreateDirectory("/tmp/ftproot/GuestRevu/12");
            // The -w flag allows writes so uploads succeed. The -D flag turns on debug logging to
            // stderr, which records the PORT or PASV commands the test checks.
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 2121 -w -D -d /tmp/ftproot")
                { UseShellExecute = false, RedirectStandardError = true });
            server.ErrorDataReceived += (sender, e) => Log += e.Data + "\n";
            server.BeginErrorReadLine();
            SdlCache.Interfaces.FtpAddress = "ftp://127.0.0.1:2121/";
            SdlCache.ActiveVenue.VenueID = 12;
            // Waits up to 10 seconds for the startup line so tests do not connect before the
            // server listens. It goes on even if that line never appears.
            SpinWait.SpinUntil(() => Log.Contains(">>> starting"), 10000);
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    public class SyncSurveysTests : IClassFixture<FtpServer>
    {
        [Theory]
        [InlineData(true, "PORT")]
        [InlineData(false, "PASV")]
        public void SyncUploadsAndImportsSurveysInEitherModeButNotOnSymDSSlave(bool passive, string otherMode)
        {
            // Keeps the current log length so the final check sees only this run's commands.
            int start = FtpServer.Log.Length;
            string surveys = Application.StartupPath + "\\Surveys";
            // Starts from an empty Surveys folder and survey list so a .done file left by the
            // other run does not block the download.
            if (Directory.Exists(surveys)) { Directory.Delete(surveys, true); }
            SdlContact.Surveys.Clear();
            Directory.CreateDirectory(surveys + "/Majestic");
            File.WriteAllText(surveys + "/Majestic/guests.csv", "majestic");
            File.Delete("/tmp/ftproot/Majestic/guests.csv");
            // The assertion below expects the first row to become venue 12, contact 34 and
            // reservation 56. The 14-digit field becomes CompletedDate, and the empty second
            // result becomes -1.
            File.WriteAllText("/tmp/ftproot/GuestRevu/12/results.csv", "12_c_34_r_56,link,20261201093000,9,,7\n12_c_35_r_57,,20261202100000,1,2,3\n");
            SdlCache.Interfaces.MajesticActive = SdlCache.Interfaces.GuestRevuActive = SdlCache.SymDSSlave = true;
            SdlCache.Interfaces.FtpUsePassive = passive;
            // Sync still returns true on a SymDS slave, but the file must remain .csv, meaning
            // nothing was uploaded.
            Assert.True(SyncSurveys.Sync());
            Assert.True(File.Exists(surveys + "/Majestic/guests.csv"));
            SdlCache.SymDSSlave = false;
            // Running Sync twice checks that a second run adds no duplicates. The count must stay
            // at 2 because results.csv now has a results.done twin.
            Assert.True(SyncSurveys.Sync() && SyncSurveys.Sync());
            Assert.Equal("majestic", File.ReadAllText("/tmp/ftproot/Majestic/guests.csv"));
            Assert.True(File.Exists(surveys + "/Majestic/guests.done"));
            Assert.Equal(2, SdlContact.Surveys.Count);
            Structs.Survey survey = SdlContact.Surveys[0];
            Assert.Equal(new object[] { 12, 34, 56, "link", new DateTime(2026, 12, 1, 9, 30, 0), 9, -1, 7 }, new object[] { survey.VenueID,
                survey.ContactID, survey.ReservationID, survey.Link, survey.CompletedDate, survey.Result1, survey.Result2, survey.Result3 });
            Assert.True(File.Exists(surveys + "/results.done"));
            // Passive mode must never send PORT, and active mode must never send PASV.
            Assert.DoesNotContain(otherMode, FtpServer.Log.Substring(start));
        }
    }
}

/*
 * Runs one survey sync from the command line. It takes the FTP address from the first argument and
 * the venue number from the second, then turns on passive FTP and the GuestRevu and Majestic
 * interfaces. It prints what Sync returns, then one line for each survey held in
 * SdlContact.Surveys.
 */
using System;
using DatabaseHandlers;
using SBase;
using SdlUtils;

namespace FTPClient
{
    public class Program
    {
        public static void Main(string[] args)
        {
            SdlCache.Interfaces.FtpAddress = args[0];
            // Convert.ToInt32 throws if the second argument is not a number, and a missing
            // argument throws before any sync starts.
            SdlCache.ActiveVenue.VenueID = Convert.ToInt32(args[1]);
            SdlCache.Interfaces.FtpUsePassive = SdlCache.Interfaces.GuestRevuActive = SdlCache.Interfaces.MajesticActive = true;
            Console.WriteLine("Sync: " + SyncSurveys.Sync());
            foreach (Structs.Survey survey in SdlContact.Surveys)
            {
                Console.WriteLine("{0} {1} {2} {3:yyyy-MM-dd HH:mm} {4} {5} {6} {7}", survey.VenueID, survey.ContactID,
                    survey.ReservationID, survey.CompletedDate, survey.Result1, survey.Result2, survey.Result3, survey.Link);
            }
        }
    }
}

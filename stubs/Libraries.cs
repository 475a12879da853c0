// Stand-ins for the hotel program's own libraries that FTPClient uses (SdlUtils, SBase, DatabaseHandlers, Everlytic)
// and for SharpSSH. Surveys are kept in memory, not in the database.
using System;
using System.Collections.Generic;
using SBase;

namespace SdlUtils
{
    public static class SdlCache
    {
        public static bool SymDSSlave, LordaliaPC;

        public static bool IsSymDSSlave() { return SymDSSlave; }
        public static bool IsLordaliaPC() { return LordaliaPC; }

        public static class Interfaces
        {
            public static bool GuestRevuActive, GuestRevuManual, MajesticActive, eGuestSurvActive, RevinateActive, EverlyticActive, TorqueActive;
            public static string FtpAddress;
            public static bool FtpUsePassive;
        }

        public static class ActiveVenue
        {
            public static int VenueID;
        }
    }

    public static class Utils
    {
        public enum LogType { Errors, ErrorsAndExceptions }

        public static void WriteLog(object text, LogType logType)
        {
            Console.Error.WriteLine(logType + ": " + text);
        }
    }
}

namespace SBase
{
    public class Structs
    {
        public struct Survey
        {
            public int VenueID, ContactID, ReservationID, Result1, Result2, Result3;
            public string Link, Source;
            public DateTime CompletedDate;
        }
    }
}

namespace DatabaseHandlers
{
    public static class SdlContact
    {
        public static List<Structs.Survey> Surveys = new List<Structs.Survey>();

        public static void AddSurvey(Structs.Survey survey)
        {
            Surveys.Add(survey);
        }
    }
}

namespace Everlytic { }
namespace Tamir.SharpSsh { }

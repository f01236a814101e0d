/*
 * Holds the calendar field names as static strings, alongside the names inherited from
 * CommonItemLiterals. Every field is set once in the static constructor. The runtime runs that
 * constructor before the first read of any of these fields, so callers can use the names as
 * ready-made text instead of repeating the literals.
 */
namespace Split_NSF
{
    /// <summary>
    /// Inheriting from CommonItemLiterals lets code reach any static names declared there through
    /// this type as well.
    /// </summary>
    class CommonCalLiterals : CommonItemLiterals
    {
        /// <summary>
        /// These fields are static but neither const nor readonly, and they hold their text only
        /// once the static constructor has run.
        /// </summary>
        internal static string Task;
        internal static string DueDate;
        internal static string Importance;
        internal static string AltChair;
        internal static string Chair;
        internal static string Owner;
        internal static string CopyTo;
        internal static string BlindCopyTo;
        internal static string OrgConfidential;
        internal static string PublicAccess;
        internal static string BusyPriority;
        internal static string AltFYINames;
        internal static string FYIAttendees;
        internal static string INetFYINames;
        /// <summary>
        /// Each attendee group has Alt, INet and tmp variants. The optional group has only those
        /// three here, with no plain field like FYIAttendees or RequiredAttendees.
        /// </summary>
        internal static string tmpFYIAttendees;
        internal static string RequiredAttendees;
        internal static string AltRequiredNames;
        internal static string INetRequiredNames;
        internal static string tmpRequiredAttendees;
        internal static string AltOptionalNames;
        internal static string INetOptionalNames;
        internal static string tmpOptionalAttendees;
        internal static string Location;
        internal static string Alarm;
        internal static string AlarmOffset;
        internal static string AlarmUnit;
        internal static string Repeats;
        internal static string OrgRepeats;
        internal static string RepeatForUnit;
        internal static string RepeatUnit;
        internal static string RepeatInterval;
        internal static string RepeatHow;
        internal static string RepeatHow_U;
        internal static string RepeatHow_F;
        internal static string RepeatsType_W;
        internal static string RepeatStartDate;
        internal static string RepeatEndDates;
        internal static string RepeatUntil;
        internal static string RepeatFor;
        internal static string RepeatAdjust;
        internal static string RepeatWeekends;
        internal static string AppointmentType;

        /// <summary>
        /// Runs at most once per application domain, before the first access to any static member
        /// of this class, so later reads see these values unless some code reassigns them.
        /// </summary>
        static CommonCalLiterals()
        {
            Task = "Task";
            DueDate = "DueDate";
            Importance = "Importance";
            AltChair = "AltChair";
            Chair = "Chair";
            Owner = "Owner";
            CopyTo = "CopyTo";
            BlindCopyTo = "BlindCopyTo";
            OrgConfidential = "OrgConfidential";
            // The leading dollar sign is part of the name, as with BusyPriority and the three
            // alarm names. Lookups match the text exactly, so dropping the sign would name a
            // different item.
            PublicAccess = "$PublicAccess";
            BusyPriority = "$BusyPriority";
            AltFYINames = "AltFYINames";
            FYIAttendees = "FYIAttendees";
            INetFYINames = "INetFYINames";
            tmpFYIAttendees = "tmpFYIAttendees";
            RequiredAttendees = "RequiredAttendees";
            AltRequiredNames = "AltRequiredNames";
            INetRequiredNames = "INetRequiredNames";
            tmpRequiredAttendees = "tmpRequiredAttendees";
            AltOptionalNames = "AltOptionalNames";
            INetOptionalNames = "INetOptionalNames";
            tmpOptionalAttendees = "tmpOptionalAttendees";
            Location = "Location";
            Alarm = "$Alarm";
            AlarmOffset = "$AlarmOffset";
            AlarmUnit = "$AlarmUnit";
            Repeats = "Repeats";
            OrgRepeats = "OrgRepeats";
            RepeatForUnit = "RepeatForUnit";
            RepeatUnit = "RepeatUnit";
            RepeatInterval = "RepeatInterval";
            RepeatHow = "RepeatHow";
            // These three are single letters, unlike the full names around them.
            RepeatHow_U = "U";
            RepeatHow_F = "F";
            RepeatsType_W = "W";
            RepeatStartDate = "RepeatStartDate";
            RepeatEndDates = "RepeatEndDates";
            RepeatUntil = "RepeatUntil";
            RepeatFor = "RepeatFor";
            RepeatAdjust = "RepeatAdjust";
            RepeatWeekends = "RepeatWeekends";
            AppointmentType = "AppointmentType";
        }

    }
}

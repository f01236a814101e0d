using log4net;

namespace Split_NSF
{
    /// <summary>
    /// The program's log, configured from App.config, and its edition.
    /// </summary>
    internal static class Message
    {
        internal static readonly ILog objLogFile = LogManager.GetLogger(typeof(Message));

        /// <summary>
        /// Nothing licenses this build, so it runs as the demo edition, which copies only the
        /// first documents of each folder.
        /// </summary>
        internal static readonly bool IsDemoVersion = true;
    }
}

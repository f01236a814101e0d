/*
 * Bundles a destination NSF path, a source NSF path and a selected size, all set once by the
 * constructor, into one object.
 */
using Domino;
namespace Split_NSF
{
   internal class ThreadDataFol
    {
        internal string m_destNSFPath;
        internal string m_srcNSFPath;

        internal long m_selSize;
        public ThreadDataFol(string f_destNSFPath, string p_srcNSFPath, long f_selSize)
        {
            m_destNSFPath = f_destNSFPath;
            m_srcNSFPath = p_srcNSFPath;
            m_selSize = f_selSize;
        }
    }
}

/*
 * Keeps one shared destination path, which is an empty string until other code assigns it.
 */
using System;
using System.Windows.Forms;

using Control = System.Windows.Forms.Control;

namespace Split_NSF
{
    internal static class MessageClass
    {
        internal static String DestinationPath;
        static MessageClass()
        {
            MessageClass.DestinationPath = "";
        }
    }

}

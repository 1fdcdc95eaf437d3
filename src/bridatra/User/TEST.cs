/*
 * Holds a static parameterless method that returns at once and does nothing.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Data.SQLite;

namespace bridatra.User
{
    class TEST
    {

        
        public static void TestThread()
        {

        }

        
    }
}

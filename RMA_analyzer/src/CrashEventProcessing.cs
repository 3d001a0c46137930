/*
 * Appends a crash message to Crash_log.txt in the program's folder, stamped with the local time in
 * a culture-independent format, and drops any failure to write so reporting one error never raises
 * another.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace RMA_analyzer
{
    public class CrashEventProcessing
    {
        public static void Crash_log_Write(string crash_msg)
        {
            try
            {
                File.AppendAllText(Application.StartupPath + "\\Crash_log.txt",
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + crash_msg + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}

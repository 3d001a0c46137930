/*
 * Reads hex frames from standard input, one per line, and for each prints and logs the frame with
 * its CRC16-CCITT as four hex digits and its byte checksum as two, until an empty line or end of
 * input. A frame that fails to convert prints only the exception message, sends the full exception
 * to the crash log, and the loop goes on to the next line.
 */
using System;
using System.Windows.Forms;

namespace RMA_analyzer
{
    static class Program
    {
        static void Main()
        {
            // The last argument 1 turns the log on; the tests show that 2 writes nothing and makes
            // no Log folder.
            system_log log = new system_log(Application.StartupPath, "RMA_analyzer", ".csv", 1);
            crc_calculating crc = new crc_calculating();
            bms_covert covert = new bms_covert();
            string frame;

            // one hex frame a line, until an empty line or the end of input
            while (!string.IsNullOrEmpty(frame = Console.ReadLine()))
            {
                try
                {
                    byte[] data = covert.HexStringToByteArray(frame);
                    string line = frame + "," + crc.CRC16_CCITT_Calc(data, data.Length).ToString("X4") + "," + crc.checksum(data, 0, data.Length).ToString("X2");

                    Console.WriteLine(line);
                    log.write_csv(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    CrashEventProcessing.Crash_log_Write(ex.ToString());
                }
            }

            log.close();
        }
    }
}

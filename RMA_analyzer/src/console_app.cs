/*
 * Provides helpers for the analyzer: a timestamped text log that can be switched off, a CRC-16 and
 * an 8-bit additive checksum over byte buffers, conversions from ADC counts to millivolts and
 * milliamps, and hex-string parsing. The logger opens its file once in the constructor and keeps
 * the writer in a field. write and write_csv append lines only while running is true, and close
 * releases the writer. Any logger exception clears running and passes the exception text to
 * CrashEventProcessing.Crash_log_Write, so later writes do nothing.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Http;

namespace RMA_analyzer
{
    public class system_log
    {
        private const string LogFolderName    = "Log";
        private const string Log_Header = "LOG";
        private string LogPath = null;
        private string LogFilePath = null;
        private StreamWriter sw;

        /// <summary>
        /// Only the value 1 enables logging; any other value makes the constructor, both writers
        /// and close do nothing.
        /// </summary>
        private Byte Log_enabled = 0;

        /// <summary>
        /// Set once the file is open and cleared on the first exception; nothing sets it again, so
        /// a logger that failed stays silent until a new instance is made.
        /// </summary>
        public bool running = false;
        public system_log(string log_path, string log_filename, string log_file_extension, byte log_enabled)
        {
            this.Log_enabled = log_enabled;

            if(Log_enabled  == 1)
            {
                try
                {
                    DateTime st1 = DateTime.Now;

                    LogPath = log_path + "\\" + LogFolderName;

                    if (!Directory.Exists(LogPath))
                    {
                        Directory.CreateDirectory(LogPath);
                    }

                    // The name is LOG_<log_filename>_yyyyMMddHHmmss plus the extension, all taken
                    // from the single st1 reading so the parts agree. The extension is appended as
                    // given, so it must carry its own dot. Two loggers with the same name created
                    // in the same second get the same path.
                    LogFilePath = LogPath + "\\" + Log_Header + "_" + log_filename + "_" + st1.Year.ToString("D4") + st1.Month.ToString("D2") + st1.Day.ToString("D2")

                                        + st1.Hour.ToString("D2") + st1.Minute.ToString("D2") + st1.Second.ToString("D2") + log_file_extension;


                    // StreamWriter(path) creates or overwrites the file and holds it open until
                    // close.
                    sw = new StreamWriter(LogFilePath);

                    running = true;

                }   
                catch (Exception ex)
                {
                    running = false;

                    CrashEventProcessing.Crash_log_Write(ex.ToString());
                }
            }

        }

        public void write(string log_string)
        {
            if (Log_enabled == 1)
            {
                try
                {
                    if (running)
                    {
                        DateTime st1 = DateTime.Now;

                        string t = st1.Year.ToString("D4") + "/" + st1.Month.ToString("D2") + "/" + st1.Day.ToString("D2")
                                        + " " + st1.Hour.ToString("D2") + ":" + st1.Minute.ToString("D2") + ":" + st1.Second.ToString("D2");


                        sw.WriteLine(t + " " + log_string);

                        // Flushing after every line keeps the file current even if the program
                        // ends without calling close.
                        sw.Flush();
                    }
               

                }
                catch (Exception ex)
                {

                    running = false;
                    CrashEventProcessing.Crash_log_Write(ex.ToString());
                }
            }
        }

        public void write_csv(string csv_log_string)
        {
            if (Log_enabled == 1)
            {

                try
                {
                    if (running)
                    {
                        DateTime st1 = DateTime.Now;


                        string t = st1.Year.ToString("D4") + "/" + st1.Month.ToString("D2") + "/" + st1.Day.ToString("D2")
                                        + " " + st1.Hour.ToString("D2") + ":" + st1.Minute.ToString("D2") + ":" + st1.Second.ToString("D2");

                        // Same timestamp as write, but joined with a comma so the line stays a CSV
                        // row whose first column is the time.
                        sw.WriteLine(t + "," + csv_log_string);

                        sw.Flush();
                    }
                }
                catch (Exception ex)
                {
                
                    running = false;
                    CrashEventProcessing.Crash_log_Write(ex.ToString());
                }
            }
        }   

        public void close()
        {
            if (Log_enabled == 1)
            {

                try
                {
                    if (running)
                    {
                        sw.Flush();

                        sw.Close();

                        sw.Dispose();
                    }
                    else if (sw != null)
                    {
                        // a failed write left the file open
                        sw.Dispose();
                    }


                    // Cleared on every path, so a repeated close skips the flush and close steps.
                    running = false;
                }
                catch (Exception ex)
                {
                    running = false;

                    CrashEventProcessing.Crash_log_Write(ex.ToString());
                }
            }

        }

       
       
    }

    public class crc_calculating
    {
        /// <summary>
        /// Bitwise CRC-16 with polynomial 0x1021, initial value 0xFFFF, most significant bit first
        /// and no final XOR. Only the first data_len bytes are read, and a data_len of 0 returns
        /// 0xFFFF.
        /// </summary>
        public ushort CRC16_CCITT_Calc(byte[] data, int data_len)
        {
            const ushort poly = 0x1021;
            ushort crc = 0xFFFF;

            for (int i = 0; i < data_len; i++)
            {
                crc ^= (ushort)(data[i] << 8);

                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x8000) != 0)
                    {
                        // The ushort cast drops the bit shifted out of position 15 before the
                        // polynomial is folded in.
                        crc = (ushort)((crc << 1) ^ poly);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                }
            }


            return crc;
        }

        public byte checksum(byte[] buf, int start_offset, int buf_size)
        {

            byte checksum = 0;

            // buf_size is the end index, not a count: start_offset 2 and buf_size 5 sum buf[2],
            // buf[3] and buf[4]. The byte sum wraps modulo 256, so adding 200 and 100 gives 44.
            for (int i = start_offset; i < buf_size; i++)
            {
                checksum += buf[i];
            }

            return checksum;
        }
    }

    public class bms_covert
    {
        public const byte bms_sample_rate = 10;

        public UInt32 ADCvoltageToVoltage_mv(UInt32 voltage_adc)
        {
            // Maps 0..4095 counts to 0..5000 mV with integer division: 2048 gives 10,240,000 /
            // 4095 = 2500. The product must fit in 32 bits, which holds for inputs up to 858,993.
            return voltage_adc * 5 * 1000 / 4095;
        }

        public UInt32 ADCvoltage_mVToVoltage_mv(UInt32 voltage_adc)
        {

            // Integer result on the 5/4095 scale: 4095 gives 5, and any input below 819 gives 0.
            return voltage_adc * 5 / 4095;
        }

        public double ADCCurrentToCurrent_mA(UInt32 Current_adc, UInt32 Current_zero_adc)
        {
            double Current_mA = 0;
            double Current_adc_offset = 0;

            // Readings at or below the zero point give positive current, and readings above it
            // give negative current. Each count is 2500 * 100000 / 65535 / 6000, about 0.636 mA.
            // So zero 32768 and reading 32668 give 100 counts, about 63.6 mA.
            if (Current_zero_adc >= Current_adc)
            {
                Current_adc_offset = Current_zero_adc - Current_adc;

                Current_mA = Current_adc_offset * 2500.0 * 100000.0 / 65535.0 / 6000.0;


            }
            else
            {
                Current_adc_offset = Current_adc - Current_zero_adc;

                Current_mA = -1.0 * Current_adc_offset * 2500.0 * 100000.0 / 65535.0 / 6000.0;

            }


            return Current_mA;
        }

        public byte[] HexStringToByteArray(string hexString)
        {
            // Two characters make each byte. With an odd length the last Substring runs past the
            // end and throws. Non-hex characters make Convert.ToByte throw, and an empty string
            // yields an empty array.
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }

            return bytes;
        }
    }

   
}

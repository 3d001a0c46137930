/*
 * Tests RMA_analyzer end to end and its helpers directly. Run_program copies the assembly into a
 * fresh temp folder and runs it there, so Application.StartupPath, and with it the Log folder and
 * Crash_log.txt, is that folder and each test sees only its own files.
 */
using System;
using System.Diagnostics;
using System.IO;
using RMA_analyzer;
using Xunit;

public class RMA_analyzerTests
{
    static string New_folder()
    {
        // The "N" format gives 32 hex digits with no dashes, so every test gets a folder of its
        // own.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // runs RMA_analyzer.exe from its own copy in dir
    static string Run_program(string dir, string input)
    {
        // The referenced assembly is the analyzer itself, so the copy runs with dir as its startup
        // path.
        File.Copy(typeof(system_log).Assembly.Location, Path.Combine(dir, "RMA_analyzer.exe"));
        ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(dir, "RMA_analyzer.exe"))
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir
        };
        Process p = Process.Start(psi);
        p.StandardInput.Write(input);
        // Closing input makes ReadLine return null, so the program stops even without a trailing
        // empty line.
        p.StandardInput.Close();
        // Output is read to the end before waiting, so a full output pipe cannot block the child
        // while the test waits for it to exit.
        string output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(30000));
        // Carriage returns are removed so the expected text can use plain \n.
        return output.Replace("\r", "");
    }

    [Fact]
    public void Program_checks_frames_from_standard_input()
    {
        string dir = New_folder();
        string output = Run_program(dir, "313233343536373839\n0A1F\nABC\n\nFFFF\n");

        // the bad frame prints its error, and nothing after the empty line is read
        Assert.StartsWith("313233343536373839,29B1,DD\n0A1F,111A,29\nIndex and length", output);
        Assert.DoesNotContain("FFFF", output);
        // Only the two good frames reach write_csv; "ABC" has an odd length and throws before its
        // line is built.
        string[] log = File.ReadAllLines(Directory.GetFiles(Path.Combine(dir, "Log"), "LOG_RMA_analyzer_*.csv")[0]);
        Assert.Equal(2, log.Length);
        // EndsWith, because each log line starts with its timestamp.
        Assert.EndsWith(",313233343536373839,29B1,DD", log[0]);
        Assert.EndsWith(",0A1F,111A,29", log[1]);
        Assert.Contains("ArgumentOutOfRangeException", File.ReadAllText(Path.Combine(dir, "Crash_log.txt")));
    }

    [Fact]
    public void Log_writes_stamped_lines_until_close()
    {
        string dir = New_folder();
        system_log log = new system_log(dir, "unit", ".txt", 1);
        log.write("plain line");
        log.write_csv("a,b");
        log.close();
        // Both writes after close are dropped, which is why the file holds exactly two lines.
        log.write("after close");
        log.write_csv("after,close");

        string file = Directory.GetFiles(Path.Combine(dir, "Log"))[0];
        Assert.Matches(@"LOG_unit_\d{14}\.txt$", file);
        string[] lines = File.ReadAllLines(file);
        Assert.Equal(2, lines.Length);
        Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2} plain line$", lines[0]);
        // write_csv joins the timestamp with a comma, where write uses a space.
        Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2},a,b$", lines[1]);
    }

    [Fact]
    public void Log_not_enabled_writes_nothing()
    {
        string dir = New_folder();
        // With 2 the log never runs, so no Log folder is made.
        system_log log = new system_log(dir, "unit", ".txt", 2);
        log.write("line");
        log.write_csv("a,b");
        log.close();

        Assert.False(log.running);
        Assert.False(Directory.Exists(Path.Combine(dir, "Log")));
    }

    [Fact]
    public void Log_that_cannot_open_goes_to_crash_log()
    {
        string dir = New_folder();
        // A file named Log keeps the Log folder from being created, so opening the log fails with
        // an IOException.
        File.WriteAllText(Path.Combine(dir, "Log"), "a file where the Log folder should be");

        // with running false the frame's write_csv is dropped, and only the open error is logged
        Assert.Equal("0A1F,111A,29\n", Run_program(dir, "0A1F\n"));
        string[] crash_log = File.ReadAllLines(Path.Combine(dir, "Crash_log.txt"));
        Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2} System.IO.IOException", crash_log[0]);
        // Only one line names an exception: once running is false, the frame's write_csv neither
        // writes nor throws.
        Assert.Single(crash_log, line => line.Contains("Exception"));
    }

    [Fact]
    public void Crc16_and_checksum()
    {
        crc_calculating crc = new crc_calculating();
        byte[] data = System.Text.Encoding.ASCII.GetBytes("123456789ABC");

        // Only the first 9 bytes, "123456789", are used, giving 0x29B1; with length 0 the CRC is
        // just its start value 0xFFFF.
        Assert.Equal(0x29B1, crc.CRC16_CCITT_Calc(data, 9));
        Assert.Equal(0xFFFF, crc.CRC16_CCITT_Calc(data, 0));
        // 0xFF + 0x02 = 0x101, and only the low byte 0x01 is kept.
        Assert.Equal(0x01, crc.checksum(new byte[] { 0xFF, 0x02 }, 0, 2));
        // The sum runs from index 1 up to but not including 3: 0x02 + 0x03 = 0x05.
        Assert.Equal(0x05, crc.checksum(new byte[] { 0x01, 0x02, 0x03, 0x04 }, 1, 3));
    }

    [Fact]
    public void Bms_conversions()
    {
        bms_covert covert = new bms_covert();

        // The full count 4095 gives 5000 mV and 2048 gives 2500 mV.
        Assert.Equal(5000u, covert.ADCvoltageToVoltage_mv(4095));
        Assert.Equal(2500u, covert.ADCvoltageToVoltage_mv(2048));
        Assert.Equal(10u, covert.ADCvoltage_mVToVoltage_mv(8190));
        Assert.Equal(0u, covert.ADCvoltage_mVToVoltage_mv(818));
        // Counts equally far below and above 2000 give currents of equal size and opposite sign,
        // checked to two decimals.
        Assert.Equal(635.79, covert.ADCCurrentToCurrent_mA(1000, 2000), 2);
        Assert.Equal(-635.79, covert.ADCCurrentToCurrent_mA(3000, 2000), 2);
        Assert.Equal(new byte[] { 0x0A, 0x1F }, covert.HexStringToByteArray("0A1F"));
        // An odd-length string throws the same exception the program prints for "ABC".
        Assert.Throws<ArgumentOutOfRangeException>(() => covert.HexStringToByteArray("0A1"));
    }
}

/*
 * Tests APUpgrade end to end. Each run builds a fresh temp folder with APUpgrade.exe,
 * DotNetZip.dll and a config whose tool_server points at a free local port, starts the bucket
 * script on that port, and runs the upgrader until it exits, pressing Return once a second to
 * close its dialogs. Results are judged only by files in that folder: whether RMA_analyzer.exe was
 * unpacked, whether RMA_tool.zip is gone, and whether a Log folder shows the analyzer was started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Runs APUpgrade.exe under the display of the test command (xvfb-run) against stubs/s3_bucket.sh.
public class UpgradeTests
{
    // <root>/tests/bin/<configuration>/net48/
    static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// Four levels up from net48 climbs past the configuration, bin and tests folders to the root.
    /// </summary>
    static readonly string root = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", ".."));

    static string Output_of(string project)
    {
        // The part of bin after "<root>/tests/", such as "bin/Debug/net48/", is appended to the
        // project folder, so the other project's output of the same configuration is used.
        return Path.Combine(root, project, bin.Substring(Path.Combine(root, "tests").Length + 1));
    }

    // starts the stand-in and APUpgrade.exe, answers every MessageBox, and gives back APUpgrade's folder
    static string Upgrade(string server_path, string zip_pwd = "ZIP_PASSWORD_PLACEHOLDER", bool old_tool = false)
    {
        // Binding port 0 lets the system pick a free port, which is released again for the script
        // to listen on.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();

        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (string file in new string[] { "APUpgrade.exe", "DotNetZip.dll" })
        {
            File.Copy(Path.Combine(Output_of("APUpgrade"), file), Path.Combine(dir, file));
        }
        if (old_tool)
        {
            File.Copy(Path.Combine(Output_of("RMA_analyzer"), "RMA_analyzer.exe"), Path.Combine(dir, "RMA_analyzer.exe"));
        }
        File.WriteAllText(Path.Combine(dir, "APUpgrade.exe.config"), "<configuration><appSettings><add key=\"tool_server\" value=\"http://127.0.0.1:"
            + port + server_path + "\" /></appSettings></configuration>");

        Process bucket = Process.Start("bash", "\"" + Path.Combine(root, "stubs", "s3_bucket.sh") + "\" \"" + Output_of("RMA_analyzer") + "\" " + port + " " + zip_pwd);
        try
        {
            // Polls every 100 ms and gives up after about 10 seconds if the port never accepts a
            // connection.
            for (int i = 0; !Connects(port); i++)
            {
                Assert.True(i < 100, "the stand-in did not start");
                Thread.Sleep(100);
            }

            Process upgrader = Process.Start(new ProcessStartInfo(Path.Combine(dir, "APUpgrade.exe"))
            {
                UseShellExecute = false, RedirectStandardInput = true, WorkingDirectory = dir
            });
            // Closing input at once means the upgrader never waits for anything typed.
            upgrader.StandardInput.Close();
            for (int i = 0; !upgrader.WaitForExit(1000); i++)
            {
                Assert.True(i < 60, "APUpgrade.exe did not exit");
                // Each second the upgrader is still running, a Return key closes whatever
                // MessageBox is open; after about 60 seconds the test fails.
                Process.Start("xdotool", "key Return").WaitForExit(10000);
            }
        }
        finally
        {
            // The script is killed even when an assertion throws, so it never outlives the test.
            bucket.Kill();
        }
        return dir;
    }

    static bool Connects(int port)
    {
        try
        {
            new TcpClient("127.0.0.1", port).Close();
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    [Fact]
    public void Upgrade_unpacks_and_starts_RMA_analyzer()
    {
        string dir = Upgrade("");

        Assert.True(File.Exists(Path.Combine(dir, "RMA_analyzer.exe")));
        Assert.False(File.Exists(Path.Combine(dir, "RMA_tool.zip")));
        // Waits up to about 10 seconds, because the analyzer is started as a separate process and
        // makes its Log folder only once it runs.
        for (int i = 0; !Directory.Exists(Path.Combine(dir, "Log")); i++)
        {
            Assert.True(i < 100, "RMA_analyzer.exe was not started");
            Thread.Sleep(100);
        }
    }

    [Fact]
    public void Upgrade_without_a_tool_zip_unpacks_nothing()
    {
        string dir = Upgrade("/none");

        Assert.False(File.Exists(Path.Combine(dir, "RMA_analyzer.exe")));
        Assert.False(File.Exists(Path.Combine(dir, "RMA_tool.zip")));
        Assert.False(Directory.Exists(Path.Combine(dir, "Log")));
    }

    [Theory]
    [InlineData("/none", "ZIP_PASSWORD_PLACEHOLDER")]
    [InlineData("", "WRONG_PASSWORD")]
    public void Upgrade_that_fails_does_not_start_the_old_RMA_analyzer(string server_path, string zip_pwd)
    {
        // With an older RMA_analyzer.exe already in the folder, a Log folder could only come from
        // starting it after the failed upgrade.
        string dir = Upgrade(server_path, zip_pwd, true);

        // a started RMA_analyzer.exe makes its Log folder at once
        Thread.Sleep(3000);
        Assert.False(Directory.Exists(Path.Combine(dir, "Log")));
    }
}

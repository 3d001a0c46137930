/*
 * Downloads a zip package when the form is created, shows the download progress, then unpacks the
 * zip with a password into the startup folder and launches the unpacked executable. The download
 * runs asynchronously. The constructor starts it, ProgressChanged updates the bar and label, and
 * Completed deletes or extracts the zip, starts the executable if it is present and always exits.
 * zipfile_path is the one location that the download writes and the later steps read and delete.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

namespace APUpgrade
{
    public partial class Form_upgrate : Form
    {
        const string AMAZON_SERVER = "s3.ap-northeast-1.amazonaws.com";
        const string tool_bucketName = "wellavio-rma-tool"; // s3 bulket name
        const string tool_file = "RMA_tool.zip"; // The file name only
        const string exeName = "RMA_analyzer.exe";
        const string zip_pwd = "ZIP_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Fixed once per instance, as the startup folder followed by the zip name, so the zip
        /// lands beside the running program.
        /// </summary>
        string zipfile_path = Application.StartupPath + "\\" + tool_file;

        public Form_upgrate()
        {
            InitializeComponent();
            // The asynchronous call returns at once, so the download is already running before the
            // form is shown.
            Upgrate_tool();
        }

        public void Upgrate_tool() {
            try
            {
                WebClient client = new WebClient();
                client.DownloadProgressChanged += ProgressChanged;
                client.DownloadFileCompleted += Completed;
                client.DownloadFileAsync(new Uri((System.Configuration.ConfigurationManager.AppSettings["tool_server"] ?? "https://" + AMAZON_SERVER) + "/" + tool_bucketName + "/" + tool_file), zipfile_path);
            }
            catch (Exception) { }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, which matches the bar's default range.
            progressBar1.Value = e.ProgressPercentage;
            percentage.Text = e.ProgressPercentage.ToString() + "%";
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            (sender as WebClient).Dispose();
            // Cancelled is checked as well, because a cancellation can leave Error null.
            if (e.Error != null || e.Cancelled)
            {
                // a failed download leaves a partial file
                if (System.IO.File.Exists(zipfile_path))
                {
                    System.IO.File.Delete(zipfile_path);
                }
                MessageBox.Show("Upgrade failed! " + (e.Error != null ? e.Error.Message : "The download was cancelled."));
            }
            else if (ExtractZip())
            {
                if (!System.IO.File.Exists(Application.StartupPath + "\\" + exeName))
                {
                    MessageBox.Show("Please check, RMA_analyzer.exe are not existed!");               
                }
                else {
                    System.Diagnostics.Process.Start(Application.StartupPath + "\\" + exeName);               
                }
            }
            // Every path reaches this line, so the upgrader closes after success, after failure,
            // or after launching the tool.
            Application.Exit();
        }

        private bool ExtractZip()
        {
            try
            {               
                // check file size
                if (new System.IO.FileInfo(zipfile_path).Length > 10000)
                {
                    using (Ionic.Zip.ZipFile zip1 = Ionic.Zip.ZipFile.Read(zipfile_path))
                    {
                        zip1.Password = zip_pwd;
                        // Files that already exist in the startup folder, including an older copy
                        // of the executable, are replaced without prompting.
                        zip1.ExtractAll(Application.StartupPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                }                
                // delete the zip file...
                if (System.IO.File.Exists(zipfile_path))
                {
                    System.IO.File.Delete(zipfile_path);
                }

                MessageBox.Show("Upgrade completed!");
                // This line is also reached when the file was 10000 bytes or less and extraction
                // was skipped.
                return true;
            }
            catch (Exception ex)
            {                
                MessageBox.Show("Upgrade failed! " + ex.Message);
                return false;
            }
        }
    }

    public class CrashEventProcessing
    {
        /// <summary>
        /// Calls to this method are removed from builds without the DEBUG symbol, and their
        /// arguments are not evaluated.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Crash_msg_Show(string crash_msg)
        {
            MessageBox.Show(crash_msg);
        }
    }
}

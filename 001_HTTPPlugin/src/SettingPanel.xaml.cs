/*
 * Settings panel that lets the user choose the rule CSV, stores its path in user settings, and
 * launches an external editor for that CSV. Every change to the path clears CSVLoaded and saves,
 * so the filter reparses the file on its next call.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace HTTPPlugin
{
    public partial class SettingPanel : UserControl
    {
        public SettingPanel()
        {
            InitializeComponent();
            CSVFileName.Text = HTTPPlugin.Properties.Settings.Default.CSVFileName;
            // Cleared in memory only; saving happens on later edits or in the finalizer.
            HTTPPlugin.Properties.Settings.Default.CSVLoaded = false;
        }

        ~SettingPanel()
        {
            HTTPPlugin.Properties.Settings.Default.Save();
        }

        private void SelectFile_Click(object sender, RoutedEventArgs e)
        {
            //CSVファイル読込
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "CSVファイル (*.csv)|*.csv";

            // Choosing a file updates the box and the settings immediately, so the filter picks up
            // the new file without a restart.
            if (ofd.ShowDialog() == true)
            {
                CSVFileName.Text = ofd.FileName;
                HTTPPlugin.Properties.Settings.Default.CSVFileName = CSVFileName.Text;
                HTTPPlugin.Properties.Settings.Default.CSVLoaded = false;
                HTTPPlugin.Properties.Settings.Default.Save();
            }
        }

        private void RunEditor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]) + "\\csveditor.exe",
                    WorkingDirectory = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]),
                    Arguments = "-http \"" + CSVFileName.Text + "\""
                };
                p.Start();
            }
            catch (Exception ex)
            {
                // Start failures, such as a missing executable, are shown in the log instead of
                // propagating.
                LogText.Text = "[ERROR] エディタ起動失敗 " + ex.Message;
            }

        }

        private void OBSPass_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            HTTPPlugin.Properties.Settings.Default.CSVFileName = CSVFileName.Text;
            HTTPPlugin.Properties.Settings.Default.CSVLoaded = false;
            HTTPPlugin.Properties.Settings.Default.Save();

        }

        /// <summary>
        /// Typed edits take effect the same way as a dialog choice.
        /// </summary>
        private void CSVFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            HTTPPlugin.Properties.Settings.Default.CSVFileName = CSVFileName.Text;
            HTTPPlugin.Properties.Settings.Default.CSVLoaded = false;
            HTTPPlugin.Properties.Settings.Default.Save();
        }
    }
}

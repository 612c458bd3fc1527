using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace OBSPlugin
{
	/// <summary>
	/// SettingPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingPanel : UserControl
	{
		public SettingPanel()
		{
			InitializeComponent();
			CSVFileName.Text = Properties.Settings.Default.CSVFileName;
			OBSPass.Password = Properties.Settings.Default.OBSPass;
			// Opening the panel also marks the table for reload on the next recognised text.
			Properties.Settings.Default.CSVLoaded = false;
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// ファイル指定ボタン
		/// </summary>
		private void SelectFile_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			// 表示する拡張子の種類を設定する
			ofd.Filter =
			"CSVファイル (*.csv)|*.csv";
			if (ofd.ShowDialog() == true)
			{
				CSVFileName.Text = ofd.FileName;
				Properties.Settings.Default.CSVFileName = CSVFileName.Text;
				// Clearing the flag makes the next Filtering call read the newly chosen file.
				Properties.Settings.Default.CSVLoaded = false;
				Properties.Settings.Default.Save();
		   }
		}

		private void RunEditor_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// Resolved against the process working directory; a failed start is ignored.
				System.Diagnostics.Process.Start("csveditor.exe");
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Runs on each change of the password, so the password is saved as typed; the new value is
		/// used only when a connection is next attempted.
		/// </summary>
		private void OBSPass_PasswordChanged(object sender, RoutedEventArgs e)
		{
			Properties.Settings.Default.OBSPass = OBSPass.Password;
			Properties.Settings.Default.CSVLoaded = false;
			Properties.Settings.Default.Save();
		}
	}
}

/*
 * Filters recognised speech text through rows read from a CSV file and switches the OBS scene over
 * a websocket. The first Filtering call after CSVLoaded is cleared reads the Shift_JIS file into a
 * static list. The constructor and the settings panel clear that flag, so the next text reloads
 * the file. Each text is then tested against the rows in order; the first match switches the scene
 * and may replace or blank the returned text. The connection is opened here and opened again in
 * Filtering whenever it is down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Windows.Controls;
using Yukarinette;
using OBSWebsocketDotNet;

namespace OBSPlugin
{
	public class FilterPluginSample : IYukarinetteFilterInterface
	{
		protected OBSWebsocket _obs;
		/// <summary>
		/// Static, so every instance shares one rule list; matching takes a lock on it.
		/// </summary>
		private static List<SoundDataList> soundDataList = new List<SoundDataList>();
		private SettingPanel _SettingPanel;

		public FilterPluginSample() : base()
		{
			_SettingPanel = new SettingPanel();
			Properties.Settings.Default.CSVLoaded = false;
			Properties.Settings.Default.Save();
			_obs = new OBSWebsocket();
			_obs.Connected += onConnect;
			_obs.Disconnected += onDisconnect;
			_obs.WSTimeout = new TimeSpan(0,0,5);
			try
			{
				_obs.Connect("ws://127.0.0.1:4444", Properties.Settings.Default.OBSPass);
			}
			catch
			{
				// A refused password must not stop the plug-in from loading; Filtering connects again.
			}
		}

		public override string Name
		{
			get
			{
				return "OBS連携プラグイン";
			}
		}
		
		public override UserControl GetSettingUserControl()
		{
			return _SettingPanel; // nullで設定パネル表示可能かどうかが判定されるので注意
		}
		
		// スクリプト処理部
		public override YukarinetteFilterPluginResult Filtering(string text, YukarinetteWordDetailData[] words)
		{
			YukarinetteFilterPluginResult result = new YukarinetteFilterPluginResult();
			if (!Properties.Settings.Default.CSVLoaded) { //CSV読込
				soundDataList.Clear();
				try
				{
					// If the file cannot be opened or read, the catch keeps the rows added so far
					// and CSVLoaded is still set, so the read is not tried again until the flag is
					// cleared.
					using (StreamReader sr = new StreamReader(Properties.Settings.Default.CSVFileName, Encoding.GetEncoding("Shift_JIS")))
					{
						while (!sr.EndOfStream)
						{
							var line = sr.ReadLine();
							// Spaces are stripped everywhere but inside the scene name, which
							// OBS must be sent as it is named.
							var lineitem = line.Replace(" ", "").Replace("\"", "").Split(',').ToList();
							while (lineitem.Count < 6) lineitem.Add("");
							var soundData = new SoundDataList();
							soundData.RunMode = 0;
							if (lineitem[0].Trim() == "完全") soundData.RunMode = 1;
							if (lineitem[0].Trim() == "一部") soundData.RunMode = 2;
							soundData.Keyword = lineitem[1];
							// From the row `一部,hello, My Scene ,0,0,` this gives "My Scene".
							soundData.Scene = (line.Replace("\"", "").Split(',').ElementAtOrDefault(2) ?? "").Trim(' ');
							// A value that does not parse leaves Latency at 0; -500 waits before
							// the switch, 500 after it.
							int.TryParse(lineitem[3], out soundData.Latency);
							soundData.ReplaceMode = 0;
							if (lineitem[4].Trim() == "1") soundData.ReplaceMode = 1;
							if (lineitem[4].Trim() == "2") soundData.ReplaceMode = 2;
							soundData.ReplaceKeyword = lineitem[5];
							soundDataList.Add(soundData);
						}
					}
				}
				catch (Exception )
				{
				}
				Properties.Settings.Default.CSVLoaded = true;
			}
			if (!_obs.IsConnected) { //再接続
				try
				{
					_obs.Connect("ws://127.0.0.1:4444", Properties.Settings.Default.OBSPass);
				}
				catch
				{
					// A refused password leaves the plug-in disconnected; the next text tries again.
				}
			}
			
			result.Type = YukarinetteFilterPluginResult.FilterResultType.Text;
			var resultText = text;
			lock (soundDataList)
			{
				//音声テーブル順次検索
				try
				{
					foreach (var soundData in soundDataList)
					{
						if (soundData.RunMode == 0) continue;
						// && binds before ||. Mode 1 needs the whole text to equal the trimmed
						// keyword; mode 2 needs the keyword anywhere in the text.
						if (soundData.RunMode == 1 && resultText == soundData.Keyword.TrimStart().TrimEnd() || soundData.RunMode == 2 && resultText.IndexOf(soundData.Keyword) >= 0)
						{
							//シーン切替
							try
							{
								if (soundData.Latency < 0) Thread.Sleep(-soundData.Latency); //遅延
								_obs.SetCurrentScene(soundData.Scene);
							}
							catch //キーワード検索終了
							{
								// If the scene cannot be set, the search stops and the text is
								// returned unchanged.
								break;
							}
							if (soundData.Latency > 0) Thread.Sleep(soundData.Latency); //遅延
							//終了判定
							if (soundData.ReplaceMode <= 0) break;
							if (soundData.ReplaceMode == 1) resultText = soundData.ReplaceKeyword; //属性変更
							if (soundData.ReplaceMode == 2) {
								resultText = "";
							}
							break;
						}
					}
				}
				catch
				{
				}
			}
			result.Text = resultText;
			return result;
		}
		
		private void onConnect(object sender, EventArgs e) { //接続
		}

		private void onDisconnect(object sender, EventArgs e) { //切断
		}

	}
}

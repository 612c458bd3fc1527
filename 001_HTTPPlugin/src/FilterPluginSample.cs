/*
 * Acts as a Yukarinette filter that, for each recognized utterance, looks the text up in a
 * user-edited CSV rule table. On the first matching row it sends an HTTP GET to that row's URL and
 * can replace or erase the text before it is spoken. The table lives in the static soundDataList
 * and is reparsed inside Filtering whenever the CSVLoaded setting is false or the file's last
 * write time differs from dtUpdate. The constructor and the setting panel clear that flag to force
 * a reload. Status and errors go to the panel's LogText through its dispatcher.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Controls;
using Yukarinette;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Net.Cache;
using System.Collections.Generic;

namespace HTTPPlugin
{
    public class FilterPluginSample : IYukarinetteFilterInterface
    {
        private SettingPanel _SettingPanel;
        /// <summary>
        /// Shared by every instance; rows keep CSV order, which sets match priority because
        /// Filtering stops at the first hit.
        /// </summary>
        private static List<SoundDataList> soundDataList = new List<SoundDataList>(); //サウンドデータリストの生成
        private HttpClient netclient;

        public FilterPluginSample()
        {
            _SettingPanel = new SettingPanel();

            // Clearing the flag makes the first Filtering call parse the CSV even if its timestamp
            // equals dtUpdate.
            HTTPPlugin.Properties.Settings.Default.CSVLoaded = false;
            HTTPPlugin.Properties.Settings.Default.Save();

            // One handler and client are built once and reused for every request; the Refresh
            // cache policy revalidates with the server instead of serving a cached reply, and the
            // system proxy settings are applied.
            WebRequestHandler handler = new System.Net.Http.WebRequestHandler()
            {
                ContinueTimeout = TimeSpan.FromMilliseconds(5000),
                CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.Refresh),
                Proxy = System.Net.WebRequest.GetSystemWebProxy()
            };
            netclient = new HttpClient(handler);
        }

        public override string Name
        {
            get { return "HTTP通信プラグイン"; }
        }

        public override UserControl GetSettingUserControl()
        {
            return _SettingPanel;
        }
        /// <summary>
        /// Last observed write time of the CSV, compared with the file's current time on each call
        /// to detect edits.
        /// </summary>
        DateTime dtUpdate = new DateTime(0);
        public override YukarinetteFilterPluginResult Filtering(string text, YukarinetteWordDetailData[] words)
        {
            YukarinetteFilterPluginResult ret = new YukarinetteFilterPluginResult();

            DateTime dtBackUpdate = dtUpdate;

            //サウンド変化
            try
            {
                // If this throws, the outer catch logs it and the previously loaded rows stay in
                // use.
                dtUpdate = System.IO.File.GetLastWriteTime(HTTPPlugin.Properties.Settings.Default.CSVFileName);


                if (!HTTPPlugin.Properties.Settings.Default.CSVLoaded || dtBackUpdate.ToFileTime() != dtUpdate.ToFileTime())
                {
                    soundDataList.Clear();
                    try
                    {
                        StreamReader sr = new System.IO.StreamReader(HTTPPlugin.Properties.Settings.Default.CSVFileName, Encoding.GetEncoding("Shift_JIS"));
                        while (sr.EndOfStream == false)
                        {
                            string line = sr.ReadLine();
                            List<string> values = line.Replace(" ", "").Replace("\"", "").Split(',').ToList();
                            while (values.Count < 6)
                            {
                                values.Add("");
                            }
                            // Rows with an empty keyword column are skipped, so they are not
                            // counted in the row index shown in log messages.
                            if (values[1] != "")
                            {
                                SoundDataList soundData = new SoundDataList();
                                soundData.RunMode = 0;
                                // Column 0 picks matching: 完全 needs the whole text to equal the
                                // keyword, 一部 needs the keyword to appear anywhere, and any other
                                // value leaves RunMode 0, which never matches.
                                if (values[0].Trim() == "完全") { soundData.RunMode = 1; }
                                if (values[0].Trim() == "一部") { soundData.RunMode = 2; }
                                soundData.Keyword = values[1];
                                soundData.URL = values[2];
                                // An unparsable latency leaves 0, meaning no wait.
                                int.TryParse(values[3], out soundData.Latency);
                                soundData.ReplaceMode = 0;
                                if (values[4].Trim() == "1") { soundData.ReplaceMode = 1; }
                                if (values[4].Trim() == "2") { soundData.ReplaceMode = 2; }
                                soundData.ReplaceKeyword = values[5];
                                soundDataList.Add(soundData);
                            }
                        }
                        sr.Close();
                        _SettingPanel.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _SettingPanel.LogText.Text = "[INFO]ファイルを読み込みました (" + soundDataList.Count.ToString() + "行)";
                        }));

                    }
                    catch (Exception ex)
                    {
                        _SettingPanel.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _SettingPanel.LogText.Text = "[ERROR] CSV読み込み失敗 " + ex.Message;
                        }));
                    }
                    // Set even when parsing failed, so a broken file is not retried until its
                    // write time changes or the flag is cleared.
                    HTTPPlugin.Properties.Settings.Default.CSVLoaded = true;
                }
            }
            catch (Exception ex)
            {
                _SettingPanel.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _SettingPanel.LogText.Text = "[ERROR] CSVが存在していない可能性があります :" + ex.Message;
                }));
            }

            ret.Type = YukarinetteFilterPluginResult.FilterResultType.TextAndSpeechParams;

            //音声
            string ttstext = text;

            // 1-based position of the current rule within soundDataList, used only in log
            // messages.
            int index = 0;
            try
            {
                lock (soundDataList)
                {
                    try
                    {
                        foreach (SoundDataList soundData in soundDataList)
                        {
                            index++;
                            if (soundData.RunMode != 0)
                            {
                                // Exact mode trims the keyword before comparing, while partial
                                // mode uses IndexOf on the untrimmed keyword.
                                if ((soundData.RunMode == 1 && ttstext == soundData.Keyword.TrimStart().TrimEnd()) || (soundData.RunMode == 2 && ttstext.IndexOf(soundData.Keyword) >= 0))
                                {
                                    try
                                    {
                                        //処理前 遅延処理
                                        if (soundData.Latency < 0)
                                        {
                                            // A negative latency waits before the request: -500
                                            // sleeps 500 ms, blocking this call.
                                            Thread.Sleep(-soundData.Latency);
                                        }
                                        //請求送信
                                        using (HttpRequestMessage hreq = new HttpRequestMessage())
                                        {
                                            string srcurl = soundData.URL;
                                            // [text] in the URL becomes the percent-escaped
                                            // utterance, so "a b" is sent as a%20b.
                                            srcurl = srcurl.Replace("[text]", Uri.EscapeDataString(ttstext));

                                            hreq.Method = HttpMethod.Get;
                                            hreq.RequestUri = new System.Uri(srcurl);
                                            // The request runs synchronously; the body is read and
                                            // discarded, so the call returns only after the whole
                                            // response has arrived.
                                            HttpResponseMessage res = netclient.SendAsync(hreq, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
                                            res.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        _SettingPanel.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            _SettingPanel.LogText.Text = "[ERROR] 通信失敗(" + index.ToString() + "行):" + ex.Message;
                                        }));
                                        // After a failed request the loop stops with the text
                                        // unchanged and with no post-delay or replacement.
                                        break;
                                    }

                                    //処理後 遅延処理
                                    if (soundData.Latency > 0)
                                    {
                                        // A positive latency waits after the response is read.
                                        Thread.Sleep(soundData.Latency);
                                    }

                                    //文章置換/消去
                                    if (soundData.ReplaceMode > 0)
                                    {
                                        // Mode 1 speaks column 5 instead of the recognized text;
                                        // mode 2 empties the text.
                                        if (soundData.ReplaceMode == 1)
                                        {
                                            ttstext = soundData.ReplaceKeyword;
                                        }
                                        if (soundData.ReplaceMode == 2)
                                        {
                                            ttstext = "";
                                        }
                                    }

                                    _SettingPanel.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        _SettingPanel.LogText.Text = "[INFO] 判断成立(" + index.ToString() + "行):";
                                    }));
                                    // Only the first matching rule fires.
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _SettingPanel.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _SettingPanel.LogText.Text = "[ERROR] 条件判断失敗1(" + index.ToString() + "行):" + ex.Message;
                        }));
                        // On failure the original text is restored, discarding any replacement
                        // already made.
                        ttstext = text;
                    }
                }
            }
            catch (Exception ex)
            {
                _SettingPanel.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _SettingPanel.LogText.Text = "[ERROR] 条件判断失敗2(" + index.ToString() + "行):" + ex.Message;
                }));
                ttstext = text;
            }
            ret.Text = ttstext;
            return ret;
        }

        private void onConnect(object sender, EventArgs e)
        {

        }

        private void onDisconnect(object sender, EventArgs e)
        {

        }

    }
}

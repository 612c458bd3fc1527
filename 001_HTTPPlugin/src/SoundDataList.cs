/*
 * Holds one parsed CSV rule: match mode and keyword, the URL to request, a signed delay in
 * milliseconds, and how to replace the spoken text.
 */
using System.Windows.Controls;
using Yukarinette;
using System.Net.Http;
using System.Net.Cache;

namespace HTTPPlugin
{
    public class SoundDataList
    {
        //動作モード
        public int RunMode { get; set; }
        //キーワード
        public string Keyword { get; set; }
        //URL
        public string URL { get; set; }
        //遅延時間
        public int Latency;
        //文章置換
        public int ReplaceMode { get; set; }
        //置換後文章
        public string ReplaceKeyword { get; set; }
        public SoundDataList()
        {
        }
    }
}

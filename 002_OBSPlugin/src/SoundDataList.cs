namespace OBSPlugin
{
	/// <summary>
	/// CSVリスト定義
	/// </summary>
	public class SoundDataList
	{
		public int RunMode { get; set; }		// 0:無効 1:完全一致 2:部分一致
		public string Keyword { get; set; }		// 発声内容
		public string Scene { get; set; }		// シーン名
		/// <summary>
		/// Milliseconds; negative values wait before the scene switch, positive ones after it.
		/// </summary>
		public int Latency;						// 0:無効 >0:遅延あり <0：先行発令
		public int ReplaceMode { get; set; }	// 0:無効 1:属性変更 2:任意画像表示
		public string ReplaceKeyword { get; set; } //キーワード置換
	}
}

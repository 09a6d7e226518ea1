using System;
using System.Collections.Generic;

namespace NicoNico.API.Request
{
	/// <summary>
	/// ニコニコ動画単一動画の詳しい情報を表すデータセットです。
	/// </summary>
	public struct VideoInfoDataSet
	{
		/// <summary>
		/// 取得に失敗したことを示すフラグを取得します。
		/// </summary>
		public Boolean Closed;

		/// <summary>
		/// 動画IDを取得します。
		/// </summary>
		public String VideoId;

		/// <summary>
		/// スレッドIDを取得します。
		/// </summary>
		public String ThreadId;

		/// <summary>
		/// 動画の時間(秒数)を取得します。
		/// </summary>
		public String L;

		/// <summary>
		/// 動画が保存されているフルパスを取得します。
		/// </summary>
		public String FileUrl;

		/// <summary>
		/// 新規報告URLを取得します。
		/// </summary>
		public String ReportUrl;

		/// <summary>
		/// コメントを取得するメッセージサーバーを取得します。
		/// </summary>
		public String MessageServer;

		/// <summary>
		/// 単一動画が削除されているか否かを取得します。
		/// </summary>
		public Int32 Deleted;

		/// <summary>
		/// 投稿ユーザIDを取得します。
		/// </summary>
		public String UserId;

		/// <summary>
		/// ログインが有料会員であるかどうかを取得します。
		/// </summary>
		public Boolean IsPremium;

		/// <summary>
		/// ニックネームを取得します。
		/// </summary>
		public String Nickname;

		/// <summary>
		/// 時間軸関連の時間を取得します。
		/// </summary>
		public DateTime AccessTime;

		/// <summary>
		/// 状態フラグを取得します。
		/// </summary>
		public Boolean Done;

		/// <summary>
		/// HTTP GET Responseの値を扱います。
		/// </summary>
		/// <param name="values"></param>
		public void ReadHeader(Dictionary<String, String> values)
		{
			if (values.ContainsKey("closed"))
			{
				// Flags are true only for the exact text "1" (or "true" for done); any other value
				// gives false, and a missing key leaves the field as it was.
				Closed = (values["closed"] == "1");
			}
			if (values.ContainsKey("thread_id"))
			{
				ThreadId = values["thread_id"];
			}
			if (values.ContainsKey("l"))
			{
				L = values["l"];
			}
			if (values.ContainsKey("url"))
			{
				FileUrl = values["url"];
			}
			if (values.ContainsKey("link"))
			{
				ReportUrl = values["link"];
			}
			if (values.ContainsKey("ms"))
			{
				MessageServer = values["ms"];
			}
			if (values.ContainsKey("deleted"))
			{
				// Int32.Parse throws FormatException on a value that is not numeric, ending the
				// rest of the read.
				Deleted = Int32.Parse(values["deleted"]);
			}
			if (values.ContainsKey("user_id"))
			{
				UserId = values["user_id"];
			}
			if (values.ContainsKey("is_premium"))
			{
				IsPremium = (values["is_premium"] == "1");
			}
			if (values.ContainsKey("nickname"))
			{
				Nickname = values["nickname"];
			}
			if (values.ContainsKey("time"))
			{
				// The value is taken as Unix seconds and converted to local time by Core.
				AccessTime = Core.UnixtimeToLocaltime(Int64.Parse(values["time"]));
			}
			if (values.ContainsKey("done"))
			{
				Done = (values["done"] == "true");
			}
		}
	}
}

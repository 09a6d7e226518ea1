namespace FavoriteManage
{
	/// <summary>
	/// お気に入りアイテムの種類
	/// 
	/// _UrlIncluded = 0x1, //Urlを持つか
	/// _ChildrenIncluded = 0x2, //子要素を持つか
	/// Page = _UrlIncluded | (_UrlIncluded &lt;&lt; 4),
	/// Folder = _ChildrenIncluded | (_ChildrenIncluded &lt;&lt; 4)
	/// </summary>
	public enum FavoriteItemType : byte
	{
		_UrlIncluded = 0x1, //Urlを持つか
		_ChildrenIncluded = 0x2, //子要素を持つか
		/// <summary>
		/// Page is 0x11 and Folder 0x22, each repeating its capability bit in the high nibble; Page
		/// &amp; _UrlIncluded is nonzero, Folder &amp; _UrlIncluded is 0.
		/// </summary>
		Page = _UrlIncluded | (_UrlIncluded << 4),
		Folder = _ChildrenIncluded | (_ChildrenIncluded << 4),
	}

	/// <summary>
	/// ドラッグアンドドロップ時の動作を定義します
	/// 
	/// ActOnLeftSingle = 0x1, //左クリックのシングルで発火
	/// ActOnLeftDouble = 0x2, //左クリックのダブルで発火
	/// 
	/// Target_CurrentWindowOnLeft = 0x10, //左クリックの単体発動であるタブを上書き
	/// Target_NewWindowAll = 0x20, //左右クリックの発動の際は新タブに配置
	/// </summary>
	public enum ActionFrags : byte
	{
		/// <summary>
		/// The low nibble picks the trigger and the high nibble the target tab; one of each can be
		/// combined.
		/// </summary>
		ActOnLeftSingle = 0x1, //左クリックのシングルで発火
		ActOnLeftDouble = 0x2, //左クリックのダブルで発火
		Target_CurrentWindowOnLeft = 0x10, //左クリックの単体発動であるタブを上書き
		Target_NewWindowAll = 0x20, //左右クリックの発動の際は新タブに配置
	}
}

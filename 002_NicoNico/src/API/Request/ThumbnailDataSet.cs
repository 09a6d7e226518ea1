using System.Xml.Serialization;

namespace NicoNico.API.Request
{
	/// <summary>
	/// サムネイル情報を扱うルートデータセットです。
	/// </summary>
	[XmlRootAttribute("nicovideo_thumb_response")]
	public class ThumbnailDataSet
	{
		/// <summary>
		/// 単一動画のサムネイル情報を取得します。
		/// </summary>
		[XmlElementAttribute(ElementName = "thumb", IsNullable = false)]
		public ThumbnailInfoDataSet[] Thumb;
	}
}

using System;
using System.Runtime.InteropServices;

namespace Browser.Boon.Net
{
	/// <summary>
	/// InternetOption用のプロキシ情報構造体
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct INTERNET_PROXY_INFO
	{
		/// <summary>
		/// Sequential layout keeps the field order native code reads: access type, then the proxy
		/// and bypass ANSI string pointers.
		/// </summary>
		public InternetOpenType dwAccessType;
		public IntPtr proxy;
		public IntPtr proxyBypass;
	};

	/// <summary>
	/// InternetOptionの オープンタイプ
	/// 
	/// INTERNET_OPEN_TYPE_PRECONFIG = 0,// use registry configuration
	/// INTERNET_OPEN_TYPE_DIRECT = 1,// direct to net
	/// INTERNET_OPEN_TYPE_PROXY = 3,// via named proxy
	/// INTERNET_OPEN_TYPE_PRECONFIG_WITH_NO_AUTOPROXY = 4 // prevent using java/script/INS
	/// </summary>
	public enum InternetOpenType : int
	{
		/// <summary>
		/// These values go to native code unchanged, so they must not be renumbered; 2 has no name.
		/// </summary>
		INTERNET_OPEN_TYPE_PRECONFIG = 0,
		INTERNET_OPEN_TYPE_DIRECT = 1,
		INTERNET_OPEN_TYPE_PROXY = 3,
		INTERNET_OPEN_TYPE_PRECONFIG_WITH_NO_AUTOPROXY = 4,
	}

	/// <summary>
	/// UrlMkSetSessionOption に渡すオプション
	/// </summary>
	public enum InternetOption : int
	{
		INTERNET_OPTION_PROXY = 38,
	}
}

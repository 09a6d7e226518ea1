using System;
using System.Runtime.InteropServices;

namespace Browser.Boon.Net
{
	/// <summary>
	/// Urlmon.dllをラップするクラス
	/// 名前とは異なり, 現在はUrlMkSetSessionOption()のみをサポートしています.
	/// </summary>
	public class Urlmon
	{
		/// <summary>
		/// プロキシオプション
		/// プロキシを設定する場合は, UrlMkSetSessionOptionを使用します.
		/// </summary>
		/// <param name="dwOption"></param>
		/// <param name="pIpi"></param>
		/// <param name="nLength"></param>
		/// <param name="dwReserved"></param>
		/// <returns></returns>
		[DllImport("urlmon.dll", CharSet = CharSet.Ansi, SetLastError = false)]
		private static extern int UrlMkSetSessionOption(int dwOption, IntPtr pIpi, int nLength, int dwReserved);

		/// <summary>
		/// プロキシを無効にします
		/// </summary>
		/// <param name="nOpenType"></param>
		/// <returns></returns>
		public static int InternetOptionProxy(InternetOpenType nOpenType)
		{
			// Empty strings are passed rather than null, so the struct still carries allocated
			// string pointers.
			return InternetOptionProxy(nOpenType, "", "");
		}

		/// <summary>
		/// プロキシを設定します
		/// </summary>
		/// <param name="nOpenType"></param>
		/// <param name="proxy"></param>
		/// <param name="proxyBypass"></param>
		/// <returns></returns>
		public static int InternetOptionProxy(InternetOpenType nOpenType, string proxy, string proxyBypass)
		{
			INTERNET_PROXY_INFO proxyInfo;
			proxyInfo.dwAccessType = nOpenType;
			proxyInfo.proxy = Marshal.StringToHGlobalAnsi(proxy);
			proxyInfo.proxyBypass = Marshal.StringToHGlobalAnsi(proxyBypass);

			// The struct is copied to unmanaged memory because UrlMkSetSessionOption takes a
			// pointer plus its byte size.
			IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(proxyInfo));
			Marshal.StructureToPtr(proxyInfo, ptr, true);
			// The HRESULT from urlmon is returned unchanged; 0 means success.
			int ret = UrlMkSetSessionOption((int)InternetOption.INTERNET_OPTION_PROXY, ptr, Marshal.SizeOf(proxyInfo), 0);
			// Memory is freed only after the call returns. The two ANSI strings go last because
			// the struct held their addresses.
			Marshal.FreeCoTaskMem(ptr);
			Marshal.FreeHGlobal(proxyInfo.proxy);
			Marshal.FreeHGlobal(proxyInfo.proxyBypass);

			return ret;
		}
	}
}

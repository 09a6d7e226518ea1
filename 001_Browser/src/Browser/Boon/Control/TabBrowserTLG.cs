/*
 * Declares COM interop for urlmon's security and travel-log services: zone numbers, URL action and
 * policy constants, security flag masks, and interfaces with no bodies whose GUIDs, member order
 * and marshaling attributes decide which native vtable slot each call reaches. The signatures
 * chain together: IProfferService.ProfferService takes an IServiceProviderForIISM, whose
 * QueryService hands out an IInternetSecurityManager, whose ProcessUrlAction takes URLACTION codes
 * and writes URLPOLICY bytes. On the history side, ITravelLogStg produces IEnumTravelLogEntry
 * enumerators filtered by TLENUMF, which yield ITravelLogEntry objects. The WinInet error numbers
 * are the kind of value IHttpSecurity.OnSecurityProblem receives.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Browser.Boon.Net;
using System.Windows.Forms;

namespace Browser.Boon.Control
{
	#region InternetSecurityManager

	/// <summary>
	/// ZONEを表現します
	/// </summary>
	public enum URLZONE
	{
		/// <summary>
		/// These are the numbers MapUrlToZone writes to pdwZone and SetZoneMapping and
		/// GetZoneMappings take as dwZone, so the enum can be cast to and from those int
		/// parameters.
		/// </summary>
		URLZONE_LOCAL_MACHINE = 0,
		URLZONE_INTRANET = 1,
		URLZONE_TRUSTED = 2,
		URLZONE_INTERNET = 3,
		URLZONE_UNTRUSTED = 4,
	}

	/// <summary>
	/// URLACTIONコレクション
	/// (Urlmon.h 29:49)
	/// </summary>
	public static class URLACTION
	{
		/// <summary>
		/// Actions are grouped into ranges: each group has a MIN, a CURR_MAX naming its highest
		/// defined action and a MAX closing its reserved block, e.g. downloads span 0x1000 to
		/// 0x11FF with only 0x1001 and 0x1004 named.
		/// </summary>
		public const int MIN = 0x1000;
		public const int DOWNLOAD_MIN = 0x1000;
		public const int DOWNLOAD_SIGNED_ACTIVEX = 0x1001;
		public const int DOWNLOAD_UNSIGNED_ACTIVEX = 0x1004;
		public const int DOWNLOAD_CURR_MAX = 0x1004;
		public const int DOWNLOAD_MAX = 0x11FF;

		public const int ACTIVEX_MIN = 0x1200;
		public const int ACTIVEX_RUN = 0x1200;
		public const int ACTIVEX_OVERRIDE_OBJECT_SAFETY = 0x1201;
		public const int ACTIVEX_OVERRIDE_DATA_SAFETY = 0x1202;
		public const int ACTIVEX_OVERRIDE_SCRIPT_SAFETY = 0x1203;
		/// <summary>
		/// Listed among the ActiveX actions, but 0x1401 lies inside the script range 0x1400 to
		/// 0x15FF.
		/// </summary>
		public const int SCRIPT_OVERRIDE_SAFETY = 0x1401;
		public const int ACTIVEX_CONFIRM_NOOBJECTSAFETY = 0x1204;
		public const int ACTIVEX_TREATASUNTRUSTED = 0x1205;
		public const int ACTIVEX_NO_WEBOC_SCRIPT = 0x1206;
		public const int ACTIVEX_OVERRIDE_REPURPOSEDETECTION = 0x1207;
		public const int ACTIVEX_OVERRIDE_OPTIN = 0x1208;
		public const int ACTIVEX_SCRIPTLET_RUN = 0x1209;
		public const int ACTIVEX_DYNSRC_VIDEO_AND_ANIMATION = 0x120A;
		public const int ACTIVEX_USE_DOMAINLIST = 0x120B;
		public const int ACTIVEX_CURR_MAX = 0x120B;
		public const int ACTIVEX_MAX = 0x13FF;

		public const int SCRIPT_MIN = 0x1400;
		public const int SCRIPT_RUN = 0x1400;
		public const int SCRIPT_JAVA_USE = 0x1402;
		public const int SCRIPT_SAFE_ACTIVEX = 0x1405;
		public const int CROSS_DOMAIN_DATA = 0x1406;
		public const int SCRIPT_PASTE = 0x1407;
		public const int ALLOW_XDOMAIN_SUBFRAME_RESIZE = 0x1408;
		public const int SCRIPT_XSSFILTER = 0x1409;
		public const int SCRIPT_CURR_MAX = 0x1409;
		public const int SCRIPT_MAX = 0x15FF;

		public const int HTML_MIN = 0x1600;
		public const int HTML_SUBMIT_FORMS = 0x1601;
		public const int HTML_SUBMIT_FORMS_FROM = 0x1602;
		public const int HTML_SUBMIT_FORMS_TO = 0x1603;
		public const int HTML_FONT_DOWNLOAD = 0x1604;
		public const int HTML_JAVA_RUN = 0x1605;
		public const int HTML_USERDATA_SAVE = 0x1606;
		public const int HTML_SUBFRAME_NAVIGATE = 0x1607;
		public const int HTML_META_REFRESH = 0x1608;
		public const int HTML_MIXED_CONTENT = 0x1609;
		public const int HTML_INCLUDE_FILE_PATH = 0x160A;
		public const int HTML_MAX = 0x17FF;

		public const int SHELL_MIN = 0x1800;
		public const int SHELL_INSTALL_DTITEMS = 0x1800;
		public const int SHELL_MOVE_OR_COPY = 0x1802;
		public const int SHELL_FILE_DOWNLOAD = 0x1803;
		public const int SHELL_VERB = 0x1804;
		public const int SHELL_WEBVIEW_VERB = 0x1805;
		public const int SHELL_SHELLEXECUTE = 0x1806;
		/// <summary>
		/// SHELL_SHELLEXECUTE and SHELL_EXECUTE_HIGHRISK share 0x1806, so a switch over these
		/// constants cannot hold a case label for both.
		/// </summary>
		public const int SHELL_EXECUTE_HIGHRISK = 0x1806;
		public const int SHELL_EXECUTE_MODRISK = 0x1807;
		public const int SHELL_EXECUTE_LOWRISK = 0x1808;
		public const int SHELL_POPUPMGR = 0x1809;
		public const int SHELL_RTF_OBJECTS_LOAD = 0x180A;
		public const int SHELL_ENHANCED_DRAGDROP_SECURITY = 0x180B;
		public const int SHELL_EXTENSIONSECURITY = 0x180C;
		public const int SHELL_CURR_MAX = 0x180C;
		public const int SHELL_MAX = 0x19FF;

		public const int NETWORK_MIN = 0x1A00;
		public const int CREDENTIALS_USE = 0x1A00;
		public const int AUTHENTICATE_CLIENT = 0x1A01;
		public const int COOKIES = 0x1A02;
		public const int COOKIES_SESSION = 0x1A03;
		public const int CLIENT_CERT_PROMPT = 0x1A04;
		public const int COOKIES_THIRD_PARTY = 0x1A05;
		public const int COOKIES_SESSION_THIRD_PARTY = 0x1A06;
		/// <summary>
		/// COOKIES_ENABLED jumps to 0x1A10, leaving 0x1A07 to 0x1A0F unnamed; NETWORK_CURR_MAX
		/// follows it.
		/// </summary>
		public const int COOKIES_ENABLED = 0x1A10;
		public const int NETWORK_CURR_MAX = 0x1A10;
		public const int NETWORK_MAX = 0x1BFF;

		public const int JAVA_MIN = 0x1C00;
		public const int JAVA_PERMISSIONS = 0x1C00;
		public const int JAVA_CURR_MAX = 0x1C00;
		public const int JAVA_MAX = 0x1CFF;

		public const int INFODELIVERY_MIN = 0x1D00;
		public const int INFODELIVERY_NO_ADDING_CHANNELS = 0x1D00;
		public const int INFODELIVERY_NO_EDITING_CHANNELS = 0x1D01;
		public const int INFODELIVERY_NO_REMOVING_CHANNELS = 0x1D02;
		public const int INFODELIVERY_NO_ADDING_SUBSCRIPTIONS = 0x1D03;
		public const int INFODELIVERY_NO_EDITING_SUBSCRIPTIONS = 0x1D04;
		public const int INFODELIVERY_NO_REMOVING_SUBSCRIPTIONS = 0x1D05;
		public const int INFODELIVERY_NO_CHANNEL_LOGGING = 0x1D06;
		public const int INFODELIVERY_CURR_MAX = 0x1D06;
		public const int INFODELIVERY_MAX = 0x1DFF;

		public const int CHANNEL_SOFTDIST_MIN = 0x1E00;
		public const int CHANNEL_SOFTDIST_PERMISSIONS = 0x1E05;
		public const int CHANNEL_SOFTDIST_MAX = 0x1EFF;

		/// <summary>
		/// From here on the groups have only MIN constants or none, with no CURR_MAX or MAX, so
		/// range checks above 0x2000 need their own bounds.
		/// </summary>
		public const int BEHAVIOR_MIN = 0x2000;
		public const int BEHAVIOR_RUN = 0x2000;
		public const int FEATURE_MIN = 0x2100;
		public const int FEATURE_MIME_SNIFFING = 0x2100;
		public const int FEATURE_ZONE_ELEVATION = 0x2101;
		public const int FEATURE_WINDOW_RESTRICTIONS = 0x2102;
		public const int FEATURE_SCRIPT_STATUS_BAR = 0x2103;
		public const int FEATURE_FORCE_ADDR_AND_STATUS = 0x2104;
		public const int FEATURE_BLOCK_INPUT_PROMPTS = 0x2105;

		public const int AUTOMATIC_DOWNLOAD_UI_MIN = 0x2200;
		public const int AUTOMATIC_DOWNLOAD_UI = 0x2200;
		public const int AUTOMATIC_ACTIVEX_UI = 0x2201;

		public const int ALLOW_RESTRICTEDPROTOCOLS = 0x2300;
		public const int ALLOW_APEVALUATION = 0x2301;

		public const int WINDOWS_BROWSER_APPLICATIONS = 0x2400;
		public const int XPS_DOCUMENTS = 0x2401;
		public const int LOOSE_XAML = 0x2402;

		public const int LOWRIGHTS = 0x2500;

		public const int WINFX_SETUP = 0x2600;

		public const int PRIVACY_ADVISOR = 0x2700;
	}

	/// <summary>
	/// URLPOLICYコレクション
	/// (urlmon.h 51:58)
	/// </summary>
	public static class URLPOLICY
	{
		/// <summary>
		/// The permission sits in the low four bits of a policy byte; masking with MASK_PERMISSIONS
		/// recovers it, e.g. 0x13 &amp; 0x0F = 0x03, which is DISALLOW.
		/// </summary>
		public const byte ALLOW = 0x00;
		public const byte QUERY = 0x01;
		public const byte DISALLOW = 0x03;
		public const byte MASK_PERMISSIONS = 0x0f;
	}

	/// <summary>
	/// IInternetSecurityManagerのDword値
	/// </summary>
	public enum SecurityFlags : uint
	{
		None = 0,
		/// <summary>
		/// The masks cover disjoint bits, 0 to 11 for Script, 12 to 15 for JAVA, 16 to 23 for
		/// AxExecute and 24 to 27 for AxDownload, so ANDing a value with one mask isolates that
		/// field.
		/// </summary>
		Script = 0xfff,
		JAVA = 0xf000,
		AxExecute = 0xff0000,
		AxDownload = 0x0f000000
	}
	#endregion

	#region Travel Log

	/// <summary>
	/// IEnumTravelLogEntryの列挙オプション
	/// </summary>
	public enum TLENUMF : int
	{
		TLEF_RELATIVE_INCLUDE_CURRENT = 0x0001,
		TLEF_RELATIVE_BACK = 0x0010,
		TLEF_RELATIVE_FORE = 0x0020,
		TLEF_INCLUDE_UNINVOKEABLE = 0x0040,
		/// <summary>
		/// ORs the three relative bits into 0x31, selecting back, current and forward entries at
		/// once; TLEF_INCLUDE_UNINVOKEABLE (0x40) stays separate and can be ORed on top.
		/// </summary>
		TLEF_ABSOLUTE = TLEF_RELATIVE_INCLUDE_CURRENT | TLEF_RELATIVE_BACK | TLEF_RELATIVE_FORE,
	}

	/// <summary>
	/// Travel Logの基本的なエントリインターフェース
	/// </summary>
	[ComImport(),
	Guid("7EBFDD87-AD18-11d3-A4C5-00C04F72D6B8"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ITravelLogEntry
	{
		/// <summary>
		/// PreserveSig returns the HRESULT as the int instead of throwing; the title comes back as
		/// a raw pointer, so the marshaller does not convert it and the caller reads the string
		/// from it and owns its release.
		/// </summary>
		[PreserveSig()]
		int GetTitle(out IntPtr ppszTitle);

		/// <summary>
		/// Same raw-pointer contract as GetTitle, for the entry's URL.
		/// </summary>
		[PreserveSig()]
		int GetURL(out IntPtr ppszUrl);
	}

	/// <summary>
	/// ITravelLogEntryのコレクション
	/// </summary>
	[ComImport(),
	Guid("7EBFDD85-AD18-11d3-A4C5-00C04F72D6B8"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumTravelLogEntry
	{
		/// <summary>
		/// rgElt can receive a single ITravelLogEntry, so each call yields at most one entry;
		/// pcEltFetched reports how many were actually returned.
		/// </summary>
		[PreserveSig()]
		int Next([In, MarshalAs(UnmanagedType.U4)] int cElt,
				 [MarshalAs(UnmanagedType.Interface)] out ITravelLogEntry rgElt,
				 [MarshalAs(UnmanagedType.U4)] out int pcEltFetched);

		[PreserveSig()]
		int Skip([In, MarshalAs(UnmanagedType.U4)] int cElt);

		/// <summary>
		/// Reset rewinds so the next Next starts from the first entry; Clone gives a separate
		/// enumerator at the same position.
		/// </summary>
		[PreserveSig()]
		int Reset();

		[PreserveSig()]
		int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumTravelLogEntry ppEnum);
	}

	/// <summary>
	/// ITravelLogの全体にアクセスを提供するインターフェース
	/// </summary>
	[ComImport()]
	[Guid("7EBFDD80-AD18-11d3-A4C5-00C04F72D6B8")]
	[ComVisible(false)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ITravelLogStg
	{
		/// <summary>
		/// COM calls go by vtable slot, not by name, so these members must keep the native order;
		/// CreateEntry adds an entry with the given URL and title beside ptleRelativeTo, fPrepend
		/// choosing before or after, and returns it in pptle.
		/// </summary>
		int CreateEntry([In, MarshalAs(UnmanagedType.BStr)] string pszUrl,
						[In, MarshalAs(UnmanagedType.BStr)] string pszTitle,
						[In, MarshalAs(UnmanagedType.Interface)] ITravelLogEntry ptleRelativeTo,
						[In, MarshalAs(UnmanagedType.Bool)] bool fPrepend,
						[MarshalAs(UnmanagedType.Interface)] out ITravelLogEntry pptle);

		int TravelTo([In] ITravelLogEntry ptle);

		/// <summary>
		/// The TLENUMF flags decide which entries the enumerator walks; ppenum is passed by ref, so
		/// the caller supplies the variable that receives it.
		/// </summary>
		int EnumEntries([In, MarshalAs(UnmanagedType.U4)] TLENUMF ptle,
						[MarshalAs(UnmanagedType.Interface)] ref IEnumTravelLogEntry ppenum);

		int FindEntries([In, MarshalAs(UnmanagedType.U4)] TLENUMF flags,
						[In, MarshalAs(UnmanagedType.BStr)] string pszUrl,
						[MarshalAs(UnmanagedType.Interface)] out IEnumTravelLogEntry ppenum);

		/// <summary>
		/// Counts only the entries the flags select, e.g. TLEF_RELATIVE_BACK gives the number of
		/// back entries while TLEF_ABSOLUTE also counts the current and forward ones.
		/// </summary>
		int GetCount([In, MarshalAs(UnmanagedType.U4)] TLENUMF flags,
					 [MarshalAs(UnmanagedType.U4)] out int pcEntries);

		int RemoveEntry([In, MarshalAs(UnmanagedType.Interface)] ITravelLogEntry ptle);

		/// <summary>
		/// iOffset is relative to the current entry: negative values reach back in history,
		/// positive values forward.
		/// </summary>
		int GetRelativeEntry([In] int iOffset,
							 [MarshalAs(UnmanagedType.Interface)] out ITravelLogEntry ptle);
	}
	#endregion

	#region IInternetSecurityManagerの定義が汚い件

	/// <summary>
	/// URLのセキュリティゾーンとアクションの可否を判定するインターフェース
	/// </summary>
	[ComImport(),
	Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b"),
	ComVisible(false),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IInternetSecurityManager
	{
		/// <summary>
		/// Members follow the native vtable order right after IUnknown; inserting or reordering one
		/// shifts every later slot and routes calls to the wrong native method.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int SetSecuritySite([In] IInternetSecurityMgrSite pSite);

		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int GetSecuritySite([Out] IInternetSecurityMgrSite pSite);

		/// <summary>
		/// pdwZone receives a number matching a URLZONE value; with PreserveSig a failure shows
		/// only in the returned HRESULT, so check it before trusting pdwZone.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int MapUrlToZone([In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
					out int pdwZone,
					int dwFlags);

		/// <summary>
		/// pcbSecurityId goes in as the length of pbSecurityId and comes back as the number of
		/// bytes written into it.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int GetSecurityId([MarshalAs(UnmanagedType.LPWStr)]string pwszUrl,
					[MarshalAs(UnmanagedType.LPArray)]byte[] pbSecurityId, 
					ref uint pcbSecurityId, 
					uint dwReserved);

		/// <summary>
		/// dwAction is a URLACTION constant. The byte written to pPolicy is a URLPOLICY value, and
		/// cbPolicy gives its size, 1 for a byte.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int ProcessUrlAction([In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
					int dwAction,
					out byte pPolicy,
					int cbPolicy,
					byte pContext,
					int cbContext,
					int dwFlags,
					int dwReserved);

		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int QueryCustomPolicy([In, MarshalAs(UnmanagedType.LPWStr)] string pwszUrl,
					ref Guid guidKey,
					byte ppPolicy,
					int pcbPolicy,
					byte pContext,
					int cbContext,
					int dwReserved);

		/// <summary>
		/// dwZone takes a URLZONE value and lpszPattern the URL pattern to map into that zone.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int SetZoneMapping(int dwZone, 
				[In, MarshalAs(UnmanagedType.LPWStr)] string lpszPattern, 
				int dwFlags);

		/// <summary>
		/// Counterpart of SetZoneMapping: returns the patterns mapped to dwZone as an IEnumString.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int GetZoneMappings( int dwZone,
							 out System.Runtime.InteropServices.ComTypes.IEnumString ppenumString,
							 int dwFlags);
	}

	/// <summary>
	/// IInternetSecurityManagerにウィンドウ情報を提供するサイト
	/// </summary>
	[ComImport(),
	Guid("79eac9ed-baf9-11ce-8c82-00aa004ba90b"),
	ComVisible(false),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IInternetSecurityMgrSite
	{

		/// <summary>
		/// Supplies the window handle the security manager can use as owner for any UI it shows.
		/// </summary>
		[PreserveSig()]
		[return : MarshalAs(UnmanagedType.I4)]
		int GetWindow(out IntPtr hwnd);

		[PreserveSig()]
		[return : MarshalAs(UnmanagedType.I4)]
		int EnableModeless([In, MarshalAs(UnmanagedType.Bool)]bool fEnable);
	}

	[ComImport(),
	Guid("79eac9d7-bafa-11ce-8c82-00aa004ba90b"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IHttpSecurity
	{
		// Inherited from IWindowForBindingUI, whose one method comes first in the vtable.
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int GetWindow([In] ref Guid rguidReason, out IntPtr phwnd);

		/// <summary>
		/// dwProblem carries a WinInet error code such as those in WININETERROR, and the result
		/// goes back as an HRESULT rather than an exception.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int OnSecurityProblem([In, MarshalAs(UnmanagedType.U4)] uint dwProblem);
	}

	#region IServiceProvider

	/// <summary>
	/// Because it is declared in this namespace, this interface wins over System.IServiceProvider
	/// for code inside it despite using System; it shares its IID with IServiceProviderForIISM.
	/// </summary>
	[ComImport(),
	Guid("6d5140c1-7436-11ce-8034-00aa006009fa"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IServiceProvider
	{
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int QueryService([In]ref Guid guidService, 
						 [In]ref Guid riid, 
						 [Out,MarshalAs(UnmanagedType.Interface)]out object ppvObject);
	}
	#endregion

	#region IProfferService
	/// <summary>
	/// サービス登録用のインターフェースです
	/// </summary>
	[ComImport,
	Guid("cb728b20-f786-11ce-92ad-00aa00a74cd0"),
	ComVisible(false),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IProfferService
	{
		/// <summary>
		/// Registers psp as provider of guidService and writes a cookie; passing that same cookie
		/// to RevokeService withdraws the registration, so the caller must keep it while the
		/// service is offered.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int ProfferService(ref Guid guidService, IServiceProviderForIISM psp, ref int cookie);

		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int RevokeService(int cookie);
	}
	#endregion

	/// <summary>
	/// IInternetSecurityManagerの問い合わせを捌くためのサービスプロバイダ
	/// IServiceProviderの別名定義を先にやっちゃう
	/// </summary>
	[ComImport(),
	Guid("6d5140c1-7436-11ce-8034-00aa006009fa"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IServiceProviderForIISM
	{
		/// <summary>
		/// Same IID as IServiceProvider, but ppvObject is typed as IInternetSecurityManager, so the
		/// marshaller returns the object through that interface; this is the type ProfferService
		/// accepts.
		/// </summary>
		[PreserveSig()]
		[return: MarshalAs(UnmanagedType.I4)]
		int QueryService([In]ref Guid guidService, 
						 [In]ref Guid riid, 
						 [Out,MarshalAs(UnmanagedType.Interface)]out IInternetSecurityManager ppvObject);
	}
	#endregion

	/// <summary>
	/// WinInetのエラーコード
	/// </summary>
	public static class WININETERROR
	{
		/// <summary>
		/// WinInet error numbers for certificate dates and names, redirects between HTTP and HTTPS,
		/// client certificates, an invalid CA and redirect confirmation.
		/// </summary>
		public const int ERROR_INTERNET_SEC_CERT_DATE_INVALID = 12037;
		public const int ERROR_INTERNET_SEC_CERT_CN_INVALID = 12038;
		public const int ERROR_INTERNET_HTTP_TO_HTTPS_ON_REDIR = 12039;
		public const int ERROR_INTERNET_HTTPS_TO_HTTP_ON_REDIR = 12040;
		public const int ERROR_INTERNET_CLIENT_AUTH_CERT_NEEDED = 12044;
		public const int ERROR_INTERNET_INVALID_CA = 12045;
		public const int ERROR_HTTP_REDIRECT_NEEDS_CONFIRMATION = 12168;
	}
}

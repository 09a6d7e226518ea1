/*
 * Wraps WinINet calls for the URL cache and for cookies. FindCachePath walks the cache entries
 * with the ANSI FindFirst and FindNext entry functions, reading each entry from an unmanaged
 * buffer as INTERNET_CACHE_ENTRY_INFOA. It returns the local file of the first entry whose source
 * URL equals the argument. GetIECookie reads the cookie string for a URL through
 * InternetGetCookie, growing its buffer once if needed.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace WinApi
{
    class Wininet
    {
        #region Struct

        /// <summary>
        /// The explicit offsets give each pointer field 4 bytes, as in a 32-bit process, for an
        /// 80-byte header.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 80)]
        public struct INTERNET_CACHE_ENTRY_INFOA
        {
            [FieldOffset(00)] public UInt32 dwStructSize;
            [FieldOffset(4)] public IntPtr lpszSourceUrlName;
            [FieldOffset(08)] public IntPtr lpszLocalFileName;
            [FieldOffset(12)] public UInt32 CacheEntryType;
            [FieldOffset(16)] public UInt32 dwUseCount;
            [FieldOffset(20)] public UInt32 dwHitRate;
            [FieldOffset(24)] public UInt32 dwSizeLow;
            [FieldOffset(28)] public UInt32 dwSizeHigh;
            /// <summary>
            /// Each FILETIME takes 8 bytes, so the four times sit back to back from offset 32 to
            /// 64.
            /// </summary>
            [FieldOffset(32)] public System.Runtime.InteropServices.ComTypes.FILETIME LastModifiedTime;
            [FieldOffset(40)] public System.Runtime.InteropServices.ComTypes.FILETIME ExpireTime;
            [FieldOffset(48)] public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
            [FieldOffset(56)] public System.Runtime.InteropServices.ComTypes.FILETIME LastSyncTime;
            [FieldOffset(64)] public IntPtr lpHeaderInfo;//char*
            [FieldOffset(68)] public UInt32 dwHeaderInfoSize;
            [FieldOffset(72)] public IntPtr lpszFileExtension;//char*
            [FieldOffset(76)] public UInt32 dwReserved;//クソみたいな仕様だ…
            /// <summary>
            /// dwReserved and dwExemptDelta share offset 76, so they are two views of one 4-byte
            /// field.
            /// </summary>
            [FieldOffset(76)] public UInt32 dwExemptDelta;//クソみたいな仕様だポインタじゃねえのかよ！
        }

        #endregion
        #region Import
        /// キャッシュグループ列挙開始
        [DllImport("wininet", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FindFirstUrlCacheGroup(
            Int32  dwFlags,          // must be 0
            Int32  dwFilter,        // must be 0
            IntPtr lpSearchCondition,   // point to nothing
            Int32  dwSearchCondition, // must be 0
            ref Int64   lpGroupId,       // out: Cach Group GUID
            IntPtr lpReserved        // must be NULL
            );

        [DllImport("wininet", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool  FindNextUrlCacheGroup
            (IntPtr hFind, ref long lpGroupId, IntPtr lpReserved);

        [DllImport("wininet", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DeleteUrlCacheGroup(
                Int64   GroupId,        // in: GUID of Cach Group   
                Int32  dwFlags,         // Must be 0
                IntPtr lpReserved       // Must be NULL
            ); // ErrorCode



        /// キャッシュエントリ列挙
        [DllImport("wininet", EntryPoint = "FindFirstUrlCacheEntryA", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FindFirstUrlCacheEntry(
                [MarshalAs(UnmanagedType.LPTStr)] 
                string lpszUrlSearchPattern,// Reserved must be NULL
                IntPtr lpFirstCacheEntryInfo,
                ref Int32 lpdwFirstCacheEntryInfoBufferSize  // in/out?
            );
        /// <summary>
        /// This is bound to the ANSI entry point, which is why the string fields are read with
        /// PtrToStringAnsi.
        /// </summary>
        [DllImport("wininet", EntryPoint = "FindNextUrlCacheEntryA", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool FindNextUrlCacheEntry(
            IntPtr hFind,                   // get from FindFirstUrlCacheEntry
            IntPtr lpNextCacheEntryInfo,        // out : INTERNET_CACHE_ENTRY_INFO
            ref Int32 lpdwNextCacheEntryInfoBufferSize// in/out
            );

        [DllImport("wininet", SetLastError = true)]
        public static extern bool FindCloseUrlCache(IntPtr hEnumHandle);

        /// <summary>
        /// Also ANSI-bound, so the caller passes a pointer to an ANSI URL string rather than a
        /// managed string.
        /// </summary>
        [DllImport("wininet", EntryPoint = "DeleteUrlCacheEntryA", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DeleteUrlCacheEntry(
               IntPtr lpszUrlName   // Url String(ansi) is hope 
            ); //If the function fails, the return value is FALSE. 

        [DllImport("wininet")]
        private static extern bool InternetGetCookie(string lpszUrl, 
            string lpszCookieName, 
            System.Text.StringBuilder lpCookieData, 
            ref uint lpdwSize);

        [DllImport("wininet.dll")]
        private static extern bool InternetSetCookie(string lpszUrl, string lpszCookieName, string lpszCookieData);

        public static string FindCachePath(string url)
        {
            INTERNET_CACHE_ENTRY_INFOA ice;
            IntPtr buffer = IntPtr.Zero;
            int buflen = 0;
            int prevLen = 0;
            IntPtr enumHandle = IntPtr.Zero;
            bool fetched = false;
            string path = string.Empty;
            // This probe passes no buffer and a size of 0, so it only reports through buflen the
            // size the first entry needs.
            enumHandle = FindFirstUrlCacheEntry(null, IntPtr.Zero, ref buflen);

            // Error 259 on the probe is the same code that ends the loop below, here meaning there
            // is no entry to read. The method returns before any allocation.
            if (enumHandle == IntPtr.Zero && Marshal.GetLastWin32Error() == 259)
            {
                return string.Empty;
            }

            // prevLen tracks the real size of the buffer, because every call overwrites buflen.
            prevLen = buflen;
            buffer = Marshal.AllocHGlobal(prevLen);
            enumHandle = FindFirstUrlCacheEntry(null, buffer, ref buflen);

            while(true)
            {
                ice = (INTERNET_CACHE_ENTRY_INFOA)Marshal.PtrToStructure(buffer, typeof(INTERNET_CACHE_ENTRY_INFOA));
                // Resetting buflen before each FindNextUrlCacheEntry call tells the API how much
                // room the buffer has.
                buflen = prevLen;
                String sourceUrl = Marshal.PtrToStringAnsi(ice.lpszSourceUrlName);
                String localFile = Marshal.PtrToStringAnsi(ice.lpszLocalFileName);
                // Equals compares ordinally and case-sensitively, so the cached source URL must
                // match exactly, trailing slash included.
                if (sourceUrl.Equals(url))
                {
                    path = localFile;
                    break;
                }

                fetched = FindNextUrlCacheEntry(enumHandle, buffer, ref buflen);
                if (!fetched && Marshal.GetLastWin32Error() == 259)
                {
                    break;
                }
                // Grows the buffer when the next entry is too large. For example, with a 600-byte
                // buffer and a 900-byte entry, the call fails with buflen set to 900. The buffer
                // is reallocated to 900 bytes and the call repeated.
                if (!fetched && buflen > prevLen)
                {
                    prevLen = buflen;
                    buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)prevLen);
                    fetched = FindNextUrlCacheEntry(enumHandle, buffer, ref buflen);
                }
            }

            // path is a managed copy, so the buffer and the enumeration handle can be released.
            Marshal.FreeHGlobal(buffer);
            FindCloseUrlCache(enumHandle);
            // string.Empty when no entry matched.
            return path;
        }

        /// <summary>
        /// IEからクッキー引っ張ってくる
        /// </summary>
        /// <param name="url"></param>
        public static String GetIECookie(String url)
        {
            // The builder starts as 4096 spaces so that its Length, passed as size, tells
            // InternetGetCookie how much room there is.
            System.Text.StringBuilder cookieData = new System.Text.StringBuilder(new String(' ', 4096), 4096);
            uint size = (uint)cookieData.Length;

            bool result = Wininet.InternetGetCookie(url, null, cookieData, ref size);
            // A size above 4096 after the call is the length the cookie data needs. The capacity
            // is raised to it and the call repeated.
            if (size > 4096)
            {
                cookieData.Capacity = (int)size;
                result = Wininet.InternetGetCookie(url, null, cookieData, ref size);
            }
            // A failed call, such as for a URL with no cookies, leaves only the spaces.
            if (!result) return String.Empty;

            // The semicolons between cookies become commas, so "a=1; b=2" is returned as "a=1,
            // b=2".
            return cookieData.ToString().Replace(";", ",");
        }

        #endregion
    }
}

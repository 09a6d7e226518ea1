/*
 * Plugs a custom IInternetSecurityManager into a WinForms WebBrowser so that script, Java and
 * ActiveX permissions follow per-zone flags held by this object. The constructor offers the object
 * to the browser through IProfferService, and the browser then fetches it through QueryService.
 * ProcessUrlAction sorts each URL into slot 0, 1 or 2 of the flag array using the regex lists and
 * answers allow or disallow from that slot. Every other interface method returns
 * INET_E_DEFAULT_ACTION, so the browser's default security manager keeps that work.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Browser.Boon.Control
{
    public class InternetSecurityManager : IInternetSecurityManager, IServiceProviderForIISM
    {
        /// <summary>
        /// Three flag sets indexed by zone number: 0 for URLs matching no pattern, 1 for matchA and
        /// 2 for matchB. Each starts at the enum's zero value until its property is set.
        /// </summary>
        private SecurityFlags[] _security;

        //ゾーンのフラグを管理する
        public SecurityFlags SecurityFlags
        {
            get { return _security[0]; }
            set { _security[0] = value; }
        }

        public SecurityFlags SecurityFlagsZoneA
        {
            get { return _security[1]; }
            set { _security[1] = value; }
        }

        public SecurityFlags SecurityFlagsZoneB
        {
            get { return _security[2]; }
            set { _security[2] = value; }
        }
        /// <summary>
        /// Regex patterns, matched case-insensitively, that put a URL in zone 1 (matchA) or zone 2
        /// (matchB).
        /// </summary>
        private List<String> matchA;
        private List<String> matchB;

        public InternetSecurityManager(WebBrowser browser)
        {
            _security = new SecurityFlags[3];
            // Attach Zone Manager
            matchA = new List<string>();
            matchB = new List<string>();
            // The browser's ActiveX instance must implement IServiceProvider here; otherwise isp
            // is null and the QueryService call throws.
            IServiceProvider isp = browser.ActiveXInstance as IServiceProvider;
            Object svc = null;
            isp.QueryService(ref ComDefines.SID_SProfferService, ref ComDefines.IID_IProfferService, out svc);
            IProfferService ips = svc as IProfferService;
            int proffer = 0;
            // Registers this object as the provider of IInternetSecurityManager, so the browser
            // later calls QueryService below to get the manager. proffer receives the registration
            // cookie and is not kept.
            ips.ProfferService(ref ComDefines.IID_IInternetSecurityManager, (IServiceProviderForIISM)this, ref proffer);
        }

        int IInternetSecurityManager.SetSecuritySite(IInternetSecurityMgrSite pSite)
        {
            return ComDefines.INET_E_DEFAULT_ACTION;
        }

        int IInternetSecurityManager.GetSecuritySite(IInternetSecurityMgrSite pSite)
        {
            return ComDefines.INET_E_DEFAULT_ACTION;
        }

        int IInternetSecurityManager.MapUrlToZone(String pwszUrl, out int pdwZone, int dwFlags)
        {
            // Zone 0 only fills the out parameter; INET_E_DEFAULT_ACTION makes the browser use its
            // default zone mapping.
            pdwZone = 0;
            return ComDefines.INET_E_DEFAULT_ACTION;
        }

        int IInternetSecurityManager.GetSecurityId(String pwszUrl, Byte[] pbSecurityId, ref UInt32 pcbSecurityId, UInt32 dwReserved)
        {
            return ComDefines.INET_E_DEFAULT_ACTION;
        }

        int IInternetSecurityManager.ProcessUrlAction(String pwszUrl, int dwAction, out Byte pPolicy, int cbPolicy, Byte pContext, int cbContext, int dwFlags, int dwReserved)
        {
            Trace.WriteLine(String.Format("{0} : {1:x}", pwszUrl, dwAction));
            // Allow is set first so the out parameter has a value on every path, including the
            // final default-action return.
            pPolicy = ComDefines.URLPOLICY_ALLOW;
            int zoneNum = 0;
            int index = 0;
            while (index < matchA.Count)
            {
                if (Regex.IsMatch(pwszUrl, matchA[index], RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    zoneNum = 1;
                    break;
                }
                index++;
            }
            // matchB is checked after matchA and overwrites zoneNum. A URL matching a pattern in
            // each list ends in zone 2, one matching only matchA keeps 1, and one matching neither
            // stays 0.
            index = 0;
            while (index < matchB.Count)
            {
                if (Regex.IsMatch(pwszUrl, matchB[index], RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    zoneNum = 2;
                    break;
                }
                index++;
            }

            // A single Script flag of the zone decides every action in the script range. The
            // masked value must equal the whole Script value.
            if (ComDefines.URLACTION_SCRIPT_MIN <= dwAction && dwAction <= ComDefines.URLACTION_SCRIPT_MAX)
            {
                if ((this._security[zoneNum] & SecurityFlags.Script) == SecurityFlags.Script)
                {
                    pPolicy = ComDefines.URLPOLICY_ALLOW;
                    return ComDefines.S_OK;
                }
                pPolicy = ComDefines.URLPOLICY_DISALLOW;
                return ComDefines.S_OK;
            }
            else if (ComDefines.URLACTION_JAVA_MIN <= dwAction && dwAction <= ComDefines.URLACTION_JAVA_MAX)
            {
                // Actions in the Java range follow the JAVA flag in the same way.
                if ((this._security[zoneNum] & SecurityFlags.JAVA) == SecurityFlags.JAVA)
                {
                    pPolicy = ComDefines.URLPOLICY_ALLOW;
                    return ComDefines.S_OK;
                }
                pPolicy = ComDefines.URLPOLICY_DISALLOW;
                return ComDefines.S_OK;
            }
            else if (ComDefines.URLACTION_ACTIVEX_RUN == dwAction)
            {
                if ((this._security[zoneNum] & SecurityFlags.AxExecute) == SecurityFlags.AxExecute)
                {
                    pPolicy = ComDefines.URLPOLICY_ALLOW;
                    return ComDefines.S_OK;
                }
                pPolicy = ComDefines.URLPOLICY_DISALLOW;
                return ComDefines.S_OK;
            }
            else if (ComDefines.URLACTION_DOWNLOAD_SIGNED_ACTIVEX == dwAction 
                    || ComDefines.URLACTION_DOWNLOAD_UNSIGNED_ACTIVEX == dwAction)
            {
                // Signed and unsigned ActiveX downloads are both decided by the one AxDownload
                // flag.
                if ((this._security[zoneNum] & SecurityFlags.AxDownload) == SecurityFlags.AxDownload)
                {
                    pPolicy = ComDefines.URLPOLICY_ALLOW;
                    return ComDefines.S_OK;
                }
                pPolicy = ComDefines.URLPOLICY_DISALLOW;
                return ComDefines.S_OK;
            }
            else if (URLACTION.BEHAVIOR_RUN == dwAction)
            {
                // Behavior runs are refused in every zone, whatever the flags.
                pPolicy = ComDefines.URLPOLICY_DISALLOW;
                return ComDefines.S_OK;

            }
            else
            {
                // Other actions go back to the default policy; the return code makes the browser
                // ignore pPolicy.
                return ComDefines.INET_E_DEFAULT_ACTION;
            }
        }

        int IInternetSecurityManager.QueryCustomPolicy(String pwszUrl, ref Guid guidKey, Byte ppPolicy, int pcbPolicy, Byte pContext, int cbContext, int dwReserved)
        {
            return ComDefines.INET_E_DEFAULT_ACTION;
        }

        int IInternetSecurityManager.SetZoneMapping(int dwZone, String lpszPattern, int dwFlags)
        {
            return ComDefines.INET_E_DEFAULT_ACTION;
        }

        int IInternetSecurityManager.GetZoneMappings(int dwZone, out System.Runtime.InteropServices.ComTypes.IEnumString ppenumString, int dwFlags)
        {
            ppenumString = null;
            return ComDefines.INET_E_DEFAULT_ACTION;
        }

        int IServiceProviderForIISM.QueryService(ref Guid guidService, ref Guid riid, out IInternetSecurityManager ppvObject)
        {
            ppvObject = null;
            // Only guidService is compared and riid is ignored. Any other service gets
            // E_NOINTERFACE with ppvObject left null.
            if (guidService == ComDefines.IID_IInternetSecurityManager)
            {
                ppvObject = this;
                return ComDefines.S_OK;
            }
            return ComDefines.E_NOINTERFACE;
        }

    }
}

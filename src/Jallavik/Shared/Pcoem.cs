/*
 * Wraps a native branding library, pcoem3.dll, and exposes its strings, bitmaps, numeric
 * identifier and string conversion as static managed methods. Each public method checks
 * Environment.Is64BitProcess when called and forwards to one of two P/Invoke classes that bind the
 * same exports, so the library build matching the process bitness is the one used. Native results
 * become managed types: pointers become strings or Bitmap objects, and the unsigned identifier
 * becomes the PCOEMID enum.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Jallavik.Shared
{
    public static class Pcoem
    {
        /// <summary>
        /// The native export returns a pointer to a null-terminated string, which PtrToStringAuto
        /// copies into a managed string; a null pointer comes back as null.
        /// </summary>
        public static string OEMGetString(string szString)
        {
            if (Environment.Is64BitProcess)
            {
                IntPtr p = NativeMethods64.OEMGetString(szString);
                return Marshal.PtrToStringAuto(p);
            }
            else
            {
                IntPtr p = NativeMethods.OEMGetString(szString);
                return Marshal.PtrToStringAuto(p);
            }
        }

        /// <summary>
        /// Bitmap.FromHbitmap copies the GDI bitmap behind the returned handle, so the Bitmap does
        /// not share that handle.
        /// </summary>
        public static Bitmap OEMGetWizardTopBitmap()
        {
            if (Environment.Is64BitProcess)
                return Bitmap.FromHbitmap(NativeMethods64.OEMGetWizardTopBitmap());
            else
                return Bitmap.FromHbitmap(NativeMethods.OEMGetWizardTopBitmap());
        }

        /// <summary>
        /// Follows the same handle-to-Bitmap path as OEMGetWizardTopBitmap, for the logo export.
        /// </summary>
        public static Bitmap OEMGetLogoBitmap()
        {
            if (Environment.Is64BitProcess)
                return Bitmap.FromHbitmap(NativeMethods64.OEMGetLogoBitmap());
            else
                return Bitmap.FromHbitmap(NativeMethods.OEMGetLogoBitmap());
        }

        /// <summary>
        /// Casts the native value to PCOEMID by position: 0 gives PCOEMID_JALLAVIK, 2 gives
        /// PCOEMID_CYNONEX and 7 gives PCOEMID_BRAVELOR. There is no range check, so 8 yields an
        /// unnamed PCOEMID value instead of an exception.
        /// </summary>
        public static PCOEMID OEMGetOEMID()
        {
            if (Environment.Is64BitProcess)
                return (PCOEMID)NativeMethods64.OEMGetOEMID();
            else
                return (PCOEMID)NativeMethods.OEMGetOEMID();
        }

        /// <summary>
        /// lMaxLen is passed to the native side and also sets the builder's starting capacity.
        /// </summary>
        public static string OEMConvertString(string szString, uint lMaxLen)
        {
            // lMaxLen is a uint, so a value above int.MaxValue turns negative in this cast and the
            // StringBuilder constructor throws ArgumentOutOfRangeException.
            StringBuilder sbStr = new StringBuilder((int)lMaxLen);
            // The input is written into the builder before the call so that the native function
            // receives it in its buffer. StringBuilder is marshaled in and out, so the native
            // edits are copied back into sbStr and ToString returns them.
            sbStr.Append(szString);
            if (Environment.Is64BitProcess)
                NativeMethods64.OEMConvertString(sbStr, lMaxLen);
            else
                NativeMethods.OEMConvertString(sbStr, lMaxLen);
            return sbStr.ToString();
        }

        /// <summary>
        /// These are the 32-bit bindings, and pcoem3.dll is located through the normal DLL search
        /// order. CharSet.Unicode makes string and StringBuilder arguments travel as UTF-16.
        /// </summary>
        static class NativeMethods
        {
            #region Pcoem.dll

            [DllImport(dllName: "pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr OEMGetString(string szString);

            [DllImport(dllName: "pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr OEMGetWizardTopBitmap();

            [DllImport(dllName: "pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr OEMGetLogoBitmap();

            [DllImport(dllName: "pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern uint OEMGetOEMID();

            [DllImport(dllName: "pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern void OEMConvertString(StringBuilder szString, uint lMaxLen);

            #endregion

            #region kernel32.dll

            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool SetDllDirectory(string lpPathName);
            #endregion
        }

        /// <summary>
        /// These bindings load the relative path x64\pcoem3.dll. Their signatures must match
        /// NativeMethods, because each wrapper calls one set or the other with the same arguments.
        /// </summary>
        static class NativeMethods64
        {
            #region Pcoem.dll
            [DllImport(dllName: @"x64\pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr OEMGetString(string szString);

            [DllImport(dllName: @"x64\pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr OEMGetWizardTopBitmap();

            [DllImport(dllName: @"x64\pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr OEMGetLogoBitmap();

            [DllImport(dllName: @"x64\pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern uint OEMGetOEMID();

            [DllImport(dllName: @"x64\pcoem3.dll", CharSet = CharSet.Unicode)]
            public static extern void OEMConvertString(StringBuilder szString, uint lMaxLen);
            #endregion
        }

        /// <summary>
        /// Values are implicit, from 0 for the first member to 7 for the last, so reordering
        /// members changes which enum value each native number maps to.
        /// </summary>
        public enum PCOEMID
        {
            PCOEMID_JALLAVIK,
            PCOEMID_ELDERIX,
            PCOEMID_CYNONEX,
            PCOEMID_HELP,
            PCOEMID_ZENRORO,
            PCOEMID_EVLADOROEMCTI,
            PCOEMID_LORVOLIN,
            PCOEMID_BRAVELOR
        }
        /// <summary>
        /// Because this class is nested in Pcoem, the name Constants used inside Pcoem refers to it
        /// rather than to Jallavik.Shared.Common.Constants.
        /// </summary>
        public static class Constants
        {

            public const string PCOEM_NameCtiProCallProduct = "PN_CTICLIENT_SHORT";

            public const string PCOEM_NameUCServerProduct = "PN_UCSERVER_LONG";

            public const string PCOEM_NameUCServerProductShort = "PN_UCSERVER_SHORT";

            public const string PCOEM_NameCompany = "COMPANYNAME";

            public const string PCOEM_OEM_DirectoryName = "COMPANY_NAME_SHORT";

            public const string PCOEM_OEM_Web = "COMPANYWEBSITE";

            public const string PCOEM_OEM_Mail = "COMPANYEMAIL";

            public const string PCOEM_NameUCConnect = "PN_UCCONNECT_LONG";

            public const string PCOEM_NameUCConnectShort = "PN_UCCONNECT_SHORT";

            public const string PCOEM_NameEEWSCalSvc = "PN_EEWSCALSVC_LONG";

            public const string PCOEM_NameSIPProxy = "PN_SIPPROXY_LONG";

            public const string PCOEM_NameXMPPProxy = "PN_XMPPPROXY_LONG";

            public const string PCOEM_NameMetaDirectory = "PN_METADIRECTORY_LONG";

            public const string PCOEM_NameMultiLine = "PN_MULTILINE_LONG";

            public const string PCOEM_NameTurnStun = "PN_ERESTUNSERVER_LONG";

            public const string PCOEM_NameUCClientMobile = "PN_CLIENTMOBILE_SHORT";

            public const string PCOEM_NameUCClientMobileShort = "PN_CLIENTMOBILE_LONG";

            public const string PCOEM_NameUCWebServer = "PN_MOBILESERVICE_LONG";

            public const string PCOEM_NameUCMediaServer = "PN_MEDIASERVICE_LONG";

            public const string PCOEM_NamePhoneTools = "PN_PHONETOOLS_LONG";

            public const string PCOEM_NameAnalytics = "PN_ESTATICSVC_LONG";

            public const string PCOEM_NameEWSService = "PN_EEWSCALSVC_SHORT";

            public const string PCOEM_JournalCategory = "PN_CTICLIENT_JOURNAL_CATEGORY";

            public const string PCOEM_RegCtiClientMain = @"Software\JALLAVIK\UCServer4\Client";

            public const string PCOEM_RegEEWSCalSvc = @"Software\JALLAVIK\CalendarReplication";

            public const string PCOEM_CtiProCallExeFileName = "ECtiClient.exe";

            public const uint PCOEMCOLOR_CAPTION = 1;
            public const uint PCOEMCOLOR_CAPTION_GRADIENT = 2;
            public const uint PCOEMCOLOR_BODY = 3;
            public const uint PCOEMCOLOR_BODYTEXT = 4;
            public const uint PCOEMCOLOR_CAPTIONTEXT = 5;
            public const uint PCOEMCOLOR_CONVERSATIONWINDOWBLEND = 6;
            public const uint PCOEMCOLOR_USESYSTEM = 7;
            public const uint PCOEMCOLOR_WAVE = 8;
        }
    }
}

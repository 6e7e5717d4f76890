using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace Jallavik.Client.DatabaseAddinCommons
{
    public class NativeMethods
    {
        [DllImport("oleaut32.dll", EntryPoint = "GetActiveObject")]
        public static extern int GetActiveObject(ref System.Guid rclsid,
                                    System.IntPtr pvReserved,
                                    [MarshalAs(UnmanagedType.IUnknown)]
                                    out object ppunk);

        #region CoGetObject
        [DllImport("ole32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public static extern object CoGetObject(
            string pszName, [In] ref System.Runtime.InteropServices.ComTypes.BIND_OPTS pBindOptions,
            [In, MarshalAs(UnmanagedType.LPStruct)] System.Guid riid);
        #endregion

        #region GetForegroundWindow
        [DllImport("user32.dll")]
        public static extern System.IntPtr GetForegroundWindow();
        #endregion

        #region GetWindowThreadProcessId

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(System.IntPtr hWnd, out uint lpdwProcessId);
        #endregion

        #region RegisterClipboardFormat
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterClipboardFormat(string format);
        #endregion

        #region FindNLSString
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern int FindNLSString(int locale,
            uint flags,
            [MarshalAs(UnmanagedType.LPWStr)]
            string sourceString,
            int sourceCount,
            [MarshalAs(UnmanagedType.LPWStr)]
            string findString,
            int findCount,
            out int found);
        #endregion

        #region Location functions

        /// <summary>
        /// Formats a phone number to supercanonic
        /// </summary>
        /// <param name="szPhoneNumber">the number</param>
        /// <param name="dwScFormatOptions">format options</param>
        /// <param name="szPhoneNumberFormatted">Formatted number</param>
        /// <param name="nBufferLen">length of the result buffer</param>
        [DllImport("ELocation.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void FormatNumberSupercanonicEx(
        string szPhoneNumber,
        uint dwScFormatOptions,
        ref string szPhoneNumberFormatted,
        int nBufferLen
        );


        [DllImport("ELocation.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCurrentLocationID(
        string szLocationID
        );

        [DllImport("ELocation.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetLocationData(
        string szLocationID,
        string szLocationData
        );
        #endregion
        
		#region CredEnumerate

		/// <summary>
		/// Enumerates the credentials.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <param name="flag">The flag.</param>
		/// <param name="count">The count.</param>
		/// <param name="pCredentials">The p credentials.</param>
		/// <returns></returns>
		[DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
        static internal extern Int32 CredEnumerate(string filter,
            Int32 flag,
            out Int32 count,
            out IntPtr pCredentials);

        #endregion

        #region CredRead

        /// <summary>
        /// Reads the cred.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="type">The type.</param>
        /// <param name="reservedFlag">The reserved flag.</param>
        /// <param name="credentialPtr">The credential PTR.</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Int32 CredRead(string target, CRED_TYPE type, int reservedFlag, out IntPtr credentialPtr);

        #endregion

        #region CredWrite

        /// <summary>
        /// Writes the cred.
        /// </summary>
        /// <param name="userCredential">The user credential.</param>
        /// <param name="flags">The flags.</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Int32 CredWrite([In] ref CREDENTIAL userCredential, [In] UInt32 flags);

        #endregion

        #region CredDelete

        /// <summary>
        /// Deletes the cred.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="type">The type.</param>
        /// <param name="flags">The flags.</param>
        /// <returns></returns>
        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Int32 CredDelete([In] string target, [In] CRED_TYPE type, [In] UInt32 flags);
        #endregion

        #region CredUIPromptForCredentials

        /// <summary>
        /// Creds the UI prompt for credentials.
        /// </summary>
        /// <param name="creditU">The credit U.</param>
        /// <param name="targetName">Name of the target.</param>
        /// <param name="reserved1">The reserved1.</param>
        /// <param name="iError">The i error.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="maxUserName">Maximum name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="maxPassword">The maximum password.</param>
        /// <param name="pfSave">if set to <c>true</c> [pf save].</param>
        /// <param name="flags">The flags.</param>
        /// <returns></returns>
        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        internal static extern int CredUIPromptForCredentials(ref CREDUI_INFO creditU,
            string targetName,
            IntPtr reserved1,
            int iError,
            StringBuilder userName,
            int maxUserName,
            StringBuilder password,
            int maxPassword,
            [MarshalAs(UnmanagedType.Bool)] ref bool pfSave,
            CREDUI_FLAGS flags);

        #endregion

        #region CredUIPromptForWindowsCredentials

        /// <summary>
        /// Creds the UI prompt for windows credentials.
        /// </summary>
        /// <param name="notUsedHere">The not used here.</param>
        /// <param name="authError">The auth error.</param>
        /// <param name="authPackage">The auth package.</param>
        /// <param name="InAuthBuffer">The in auth buffer.</param>
        /// <param name="InAuthBufferSize">Size of the in auth buffer.</param>
        /// <param name="refOutAuthBuffer">The ref out auth buffer.</param>
        /// <param name="refOutAuthBufferSize">The ref out auth buffer size.</param>
        /// <param name="fSave">The f save.</param>
        /// <param name="flags">The flags.</param>
        /// <returns></returns>
        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        internal static extern uint CredUIPromptForWindowsCredentials(ref CREDUI_INFO notUsedHere,
            int authError,
            ref uint authPackage,
            IntPtr InAuthBuffer,
            uint InAuthBufferSize,
            out IntPtr refOutAuthBuffer,
            out uint refOutAuthBufferSize,
            IntPtr fSave,
            CREDUI_FLAGS_VISTA flags);

        #endregion

        #region CredUnPackAuthenticationBuffer

        /// <summary>
        /// Creds the un pack authentication buffer.
        /// </summary>
        /// <param name="flags">The flags.</param>
        /// <param name="authBuffer">The authentication buffer.</param>
        /// <param name="authBufferSize">Size of the authentication buffer.</param>
        /// <param name="username">The username.</param>
        /// <param name="usernameLength">Length of the username.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="domainLength">Length of the domain.</param>
        /// <param name="password">The password.</param>
        /// <param name="passwordLength">Length of the password.</param>
        /// <returns></returns>
        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Int32 CredUnPackAuthenticationBuffer(Int32 flags,
            IntPtr authBuffer,
            UInt32 authBufferSize,
            StringBuilder username,
            out Int32 usernameLength,
            StringBuilder domain,
            out Int32 domainLength,
            IntPtr password,
            out Int32 passwordLength);
            #endregion
                
        #region CredPackAuthenticationBuffer

        /// <summary>
        /// Creds the pack authentication buffer.
        /// </summary>
        /// <param name="dwFlags">The dw flags.</param>
        /// <param name="pszUserName">Name of the PSZ user.</param>
        /// <param name="pszPassword">The PSZ password.</param>
        /// <param name="pPackedCredentials">The p packed credentials.</param>
        /// <param name="pcbPackedCredentials">The PCB packed credentials.</param>
        /// <returns></returns>
        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Int32 CredPackAuthenticationBuffer(CRED_PACK dwFlags,
            String pszUserName,
            String pszPassword,
            IntPtr pPackedCredentials,
            ref Int32 pcbPackedCredentials);

        #endregion

        #region Credential structures

        /// <summary>
        /// Cred_Type
        /// </summary>
        internal enum CRED_TYPE
        {
            /// <summary>
            /// GENERIC
            /// </summary>
            GENERIC = 1,
            /// <summary>
            /// DOMAIN_PASSWORD
            /// </summary>
            DOMAIN_PASSWORD = 2,
            /// <summary>
            /// DOMAIN_CERTIFICATE
            /// </summary>
            DOMAIN_CERTIFICATE = 3,
            /// <summary>
            /// DOMAIN_VISIBLE_PASSWORD
            /// </summary>
            DOMAIN_VISIBLE_PASSWORD = 4,
            /// <summary>
            /// MAXIMUM
            /// </summary>
            MAXIMUM = 5
        }

        /// <summary>
        /// CRED_FLAGS
        /// </summary>
        [Flags]
        internal enum CREDUI_FLAGS : int
        {
            /// <summary>
            /// INCORRECT_PASSWORD
            /// </summary>
            INCORRECT_PASSWORD = 0x1,
            /// <summary>
            /// DO_NOT_PERSIST
            /// </summary>
            DO_NOT_PERSIST = 0x2,
            /// <summary>
            /// REQUEST_ADMINISTRATOR
            /// </summary>
            REQUEST_ADMINISTRATOR = 0x4,
            /// <summary>
            /// EXCLUDE_CERTIFICATES
            /// </summary>
            EXCLUDE_CERTIFICATES = 0x8,
            /// <summary>
            /// Require_CERTIFICATE
            /// </summary>
            REQUIRE_CERTIFICATE = 0x10,
            /// <summary>
            /// SHOW_SAVE_CHECK_BOX
            /// </summary>
            SHOW_SAVE_CHECK_BOX = 0x40,
            /// <summary>
            /// ALWAYS_SHOW_UI
            /// </summary>
            ALWAYS_SHOW_UI = 0x80,
            /// <summary>
            /// REQUIRE_SMARTCARD
            /// </summary>
            REQUIRE_SMARTCARD = 0x100,
            /// <summary>
            /// PASSWORD_ONLY_OK
            /// </summary>
            PASSWORD_ONLY_OK = 0x200,
            /// <summary>
            /// VALIDATE_USERNAME
            /// </summary>
            VALIDATE_USERNAME = 0x400,
            /// <summary>
            /// COMPLETE_USERNAME
            /// </summary>
            COMPLETE_USERNAME = 0x800,
            /// <summary>
            /// PERSIST
            /// </summary>
            PERSIST = 0x1000,
            /// <summary>
            /// SERVER_CREDENTIAL
            /// </summary>
            SERVER_CREDENTIAL = 0x4000,
            /// <summary>
            /// EXPECT_CONFIRMATION
            /// </summary>
            EXPECT_CONFIRMATION = 0x20000,
            /// <summary>
            /// GENERIC_CREDENTIALS
            /// </summary>
            GENERIC_CREDENTIALS = 0x40000,
            /// <summary>
            /// USERNAME_TARGET_CREDENTIALS
            /// </summary>
            USERNAME_TARGET_CREDENTIALS = 0x80000,
            /// <summary>
            /// KEEP_USERNAME
            /// </summary>
            KEEP_USERNAME = 0x100000,
        }

        /// <summary>
        /// CREUI_FLAGS_Vista
        /// </summary>
        [Flags]
        internal enum CREDUI_FLAGS_VISTA : int
        {
            /// <summary>
            /// GENERIC
            /// </summary>
            CREDUIWIN_GENERIC = 0x1,
            /// <summary>
            /// CHECKBOX
            /// </summary>
            CREDUIWIN_CHECKBOX = 0x2,
            /// <summary>
            /// AUTHPACKAGE_ONLY
            /// </summary>
            CREDUIWIN_AUTHPACKAGE_ONLY = 0x10,
            /// <summary>
            /// IN_CRED_ONLY
            /// </summary>
            CREDUIWIN_IN_CRED_ONLY = 0x20,
            /// <summary>
            /// ENUMERATE_ADMINS
            /// </summary>
            CREDUIWIN_ENUMERATE_ADMINS = 0x100,
            /// <summary>
            /// ENUMERATE_CURRENT_USER
            /// </summary>
            CREDUIWIN_ENUMERATE_CURRENT_USER = 0x200,
            /// <summary>
            /// SECURE_PROMPT
            /// </summary>
            CREDUIWIN_SECURE_PROMPT = 0x1000,
            /// <summary>
            /// PACK_32_WOW
            /// </summary>
            CREDUIWIN_PACK_32_WOW = 0x10000000,
        }

        /// <summary>
        /// CRED_PACK
        /// </summary>
        internal enum CRED_PACK : int
        {
            /// <summary>
            /// PROTECTED_CREDENTIALS
            /// </summary>
            CRED_PACK_PROTECTED_CREDENTIALS = 0x1,
            /// <summary>
            /// WOW_BUFFER
            /// </summary>
            CRED_PACK_WOW_BUFFER = 0x2,
            /// <summary>
            /// GENERIC_CREDENTIALS
            /// </summary>
            CRED_PACK_GENERIC_CREDENTIALS = 0x4,
        }

        /// <summary>
        /// CredUIReturnCodes
        /// </summary>
        internal enum CredUIReturnCodes : int
        {
            /// <summary>
            /// NO_ERROR
            /// </summary>
            NO_ERROR = 0,
            /// <summary>
            /// ERROR_CANCELLED
            /// </summary>
            ERROR_CANCELLED = 1223,
            /// <summary>
            /// ERROR_NO_SUCH_LOGON_SESSION
            /// </summary>
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            /// <summary>
            /// ERROR_NOT_FOUND
            /// </summary>
            ERROR_NOT_FOUND = 1168,
            /// <summary>
            /// ERROR_INVALID_ACCOUNT_NAME
            /// </summary>
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            /// <summary>
            /// ERROR_INSUFFICIENT_BUFFER
            /// </summary>
            ERROR_INSUFFICIENT_BUFFER = 122,
            /// <summary>
            /// ERROR_INVALID_PARAMETER
            /// </summary>
            ERROR_INVALID_PARAMETER = 87,
            /// <summary>
            /// ERROR_INVALID_FLAGS
            /// </summary>
            ERROR_INVALID_FLAGS = 1004,
        }

        /// <summary>
        /// CRED_PERSIST
        /// </summary>
        internal enum CRED_PERSIST : uint
        {
            /// <summary>
            /// SESSION
            /// </summary>
            CRED_PERSIST_SESSION = 0x01,
            /// <summary>
            /// LOCAL_MACHINE
            /// </summary>
            CRED_PERSIST_LOCAL_MACHINE = 0x02,
            /// <summary>
            /// ENTERPRISE
            /// </summary>
            CRED_PERSIST_ENTERPRISE = 0x03
        }

        /// <summary>
        /// CREDENTIAL
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CREDENTIAL
        {
            /// <summary>
            /// flags
            /// </summary>
            public int flags;
            /// <summary>
            /// type
            /// </summary>
            public CRED_TYPE type;
            /// <summary>
            /// targetName
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string targetName;
            /// <summary>
            /// comment
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string comment;
            /// <summary>
            /// lastWritten
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME lastWritten;
            /// <summary>
            /// credentialBlobSize
            /// </summary>
            public int credentialBlobSize;
            /// <summary>
            /// credentialBlob
            /// </summary>
            public IntPtr credentialBlob;
            /// <summary>
            /// persist
            /// </summary>
            public CRED_PERSIST persist;
            /// <summary>
            /// attributeCount
            /// </summary>
            public int attributeCount;
            /// <summary>
            /// credAttribute
            /// </summary>
            public IntPtr credAttribute;
            /// <summary>
            /// targetAlias
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string targetAlias;
            /// <summary>
            /// userName
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string userName;
        }

        /// <summary>
        /// CREDUI_INFO
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CREDUI_INFO
        {
            /// <summary>
            /// cbSize
            /// </summary>
            public int cbSize;
            /// <summary>
            /// hwndParent
            /// </summary>
            public IntPtr hwndParent;
            /// <summary>
            /// pszMessageText
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszMessageText;
            /// <summary>
            /// pszCaptionText
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pszCaptionText;
            /// <summary>
            /// hbmBanner
            /// </summary>
            public IntPtr hbmBanner;
        }

        public struct NotifyIconData
        {
            public int cbSize;
            public System.IntPtr hWnd;
            public int uID;
            public int uFlags;
            public int uCallbackMessage;
            public System.IntPtr hIcon;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szTip;

            public int dwState;
            public int dwStateMask;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szInfo;

            public int uTimeoutOrVersion;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szInfoTitle;
            public int dwInfoFlags;
        }

        public enum NotifyIconMessage : int
        {
            NIM_ADD = 0x00000000,
            NIM_MODIFY = 0x00000001,
            NIM_DELETE = 0x00000002,
            NIM_SETFOCUS = 0x00000003,
            NIM_SETVERSION = 0x00000004,
        }

        [DllImport("shell32.dll")]
        public static extern bool Shell_NotifyIcon(NotifyIconMessage dwMessage, [In] ref NotifyIconData pnid);

        #endregion
    }
}

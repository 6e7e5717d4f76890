using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.DirectoryServices.AccountManagement;
using System.Security;
using System.Security.Authentication;

namespace Jallavik.Client.DatabaseAddinCommons
{
    static public class WinAPICredentialManager
    {
        /// <summary>
        /// Determines the encryption and decryption salt
        /// </summary>
        static readonly string PasswordHash = "PASSWORD_PLACEHOLDER";
        static readonly string SaltKey = "SALT_PLACEHOLDER";
        static readonly string VIKey = "PLACEHOLDER_IV16";

        #region idiotic safestore implementation

        static string Encrypt(string plainText)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };

            var encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

            byte[] cipherTextBytes;

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    cipherTextBytes = memoryStream.ToArray();
                    cryptoStream.Close();
                }
                memoryStream.Close();
            }
            return Convert.ToBase64String(cipherTextBytes);
        }

        static string Decrypt(string encryptedText)
        {
            byte[] cipherTextBytes = Convert.FromBase64String(encryptedText);
            byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };

            var decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));

            var memoryStream = new MemoryStream(cipherTextBytes);
            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
            memoryStream.Close();
            cryptoStream.Close();
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
        }

        /// <summary>
        /// Stores the given credentials in the windows credential manager.
        /// This is the original approach. It does ignore every security measures of the 
        /// Windows Credential Manager and stores username an password as generic credentials.
        /// The password is still encrypted with a theoretical insecure encryption key applied with 
        /// a standard AES-256 bit CBC implementation.
        /// </summary>
        /// <param name="creds">The credentials to be stored</param>
        /// <param name="target">A arbitrary string that identifies the credential in the store</param>
        /// <returns>The underlying win32 last error</returns>
        static public int SafeCredentialsToStore(NetworkCredential creds, string target)
        {
            NativeMethods.CREDENTIAL cr = new NativeMethods.CREDENTIAL();
            string encoded = Encrypt(creds.Password);
            cr.targetName = target;
            cr.credentialBlob = Marshal.StringToCoTaskMemUni(encoded);
            cr.credentialBlobSize = encoded.Length * 2;
            cr.attributeCount = 0;
            cr.credAttribute = IntPtr.Zero;
            cr.comment = null;
            cr.flags = 0;
            cr.persist = NativeMethods.CRED_PERSIST.CRED_PERSIST_ENTERPRISE;
            cr.type = NativeMethods.CRED_TYPE.GENERIC;
            cr.userName = creds.UserName;
            cr.targetAlias = null;

            int ret = NativeMethods.CredWrite(ref cr, 0);

            Marshal.ZeroFreeCoTaskMemUnicode(cr.credentialBlob);

            if (ret == 0)
                ret = Marshal.GetLastWin32Error();

            return ret;
        }

        /// <summary>
        /// Retrieves credentials from the windows credential manager.
        /// </summary>
        /// <param name="target">The identifier string of the credentials to be retrieved</param>
        /// <returns>the credentials</returns>
        static public NetworkCredential GetCredentialsFromStore(string target)
        {
            try
            {
                IntPtr pCredential = new IntPtr();
                int ret = NativeMethods.CredRead(target, NativeMethods.CRED_TYPE.GENERIC, 0, out pCredential);
                if (ret < 0 || pCredential == IntPtr.Zero)
                    return null;
                NativeMethods.CREDENTIAL cr = (NativeMethods.CREDENTIAL)Marshal.PtrToStructure(pCredential, typeof(NativeMethods.CREDENTIAL));

                string encoded = Marshal.PtrToStringUni(cr.credentialBlob, cr.credentialBlobSize / 2);
                try
                {
                    string pwd = Decrypt(encoded);

                    return new NetworkCredential(cr.userName, pwd);
                }
                catch (Exception)
                {
                    return new NetworkCredential(cr.userName, "");
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes stored credentials from the windows credential manager
        /// </summary>
        /// <param name="target">The identifier string of the credentials</param>
        /// <returns>The indication wether the credentials were sucessfully deleted.</returns>
        static public int DeleteCredentialsFromStore(string target)
        {
            return NativeMethods.CredDelete(target, NativeMethods.CRED_TYPE.GENERIC, 0);
        }


        /// <summary>
        /// obsolete function for use in XP
        /// </summary>
        [Obsolete]
        static public NetworkCredential GetCredentialsFromUserXP(string target, String pszCaptionText, String pszMessageText, ref bool bSave, Func<NetworkCredential, bool> Validator)
        {
            NativeMethods.CREDUI_FLAGS flags = NativeMethods.CREDUI_FLAGS.EXCLUDE_CERTIFICATES | NativeMethods.CREDUI_FLAGS.SHOW_SAVE_CHECK_BOX | NativeMethods.CREDUI_FLAGS.ALWAYS_SHOW_UI | NativeMethods.CREDUI_FLAGS.PERSIST | NativeMethods.CREDUI_FLAGS.GENERIC_CREDENTIALS;

            StringBuilder Username = new StringBuilder(512);
            StringBuilder Password = new StringBuilder(512);
            NativeMethods.CREDUI_INFO cui = new NativeMethods.CREDUI_INFO();
            cui.cbSize = Marshal.SizeOf(typeof(NativeMethods.CREDUI_INFO));
            cui.hbmBanner = IntPtr.Zero;
            cui.pszMessageText = pszMessageText;
            cui.pszCaptionText = pszCaptionText;
            // Attempting to set up owner is causing exception somewhere
            // in native WinAPI command CredUIPromptForCredentials()
            cui.hwndParent = IntPtr.Zero;
            int i = 0;

            NetworkCredential netCred = new NetworkCredential(Username.ToString(), Password.ToString());
            do
            {
                i = NativeMethods.CredUIPromptForCredentials(ref cui, target, IntPtr.Zero, i, Username, 512, Password, 512, ref bSave, flags);
                if (i == (int)NativeMethods.CredUIReturnCodes.ERROR_CANCELLED)
                    return null;
                netCred = new NetworkCredential(Username.ToString(), Password.ToString());
            }
            while (!Validator(netCred));

            return netCred;
        }

        #endregion

        #region vista+ credui implementation

        /// <summary>
        /// Called if password memory is allocated
        /// </summary>
        /// <param name="p">the pointer to the unicode password</param>
        static SecureString PtrToSecureString(IntPtr p, int length)
        {
            SecureString s = new SecureString();
            for (int i = 0; i < length; i++)
            {
                s.AppendChar((char)Marshal.ReadInt16(p, i * 2));
            }

            s.MakeReadOnly();
            return s;
        }

        static string ConvertToUnsecureString(SecureString securePassword)
        {
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }


        /// <summary>
        /// Vista+ implementation of the windows credential input gui
        /// </summary>
        /// <param name="pszCaptionText">A string that identifies the caption description</param>
        /// <param name="pszMessageText">A string that indentifies message description which should be displayed to the user</param>
        /// <param name="userName">The current user name that should be pre filled</param>
        /// <param name="hwnd">The window handle of the owner window</param>
        static public NetworkCredential GetCredentialsFromUserVista(String pszCaptionText, String pszMessageText, String userName, IntPtr hwnd, int lastError = 0)
        {
            NativeMethods.CREDUI_FLAGS_VISTA flags = NativeMethods.CREDUI_FLAGS_VISTA.CREDUIWIN_GENERIC;
            NativeMethods.CREDUI_INFO cui = new NativeMethods.CREDUI_INFO();
            cui.cbSize = Marshal.SizeOf(typeof(NativeMethods.CREDUI_INFO));
            cui.hbmBanner = IntPtr.Zero;
            cui.pszMessageText = pszMessageText;
            cui.pszCaptionText = pszCaptionText;
            cui.hwndParent = hwnd;

            // get buffer size of the authentification buffer
            int inBufferSize = 0;
            NativeMethods.CredPackAuthenticationBuffer(NativeMethods.CRED_PACK.CRED_PACK_GENERIC_CREDENTIALS, userName, "", IntPtr.Zero, ref inBufferSize);
            // convert the authentification buffer into a pointer
            IntPtr inAuthenticationBuffer = Marshal.AllocCoTaskMem(inBufferSize);
            // encode the identity into the authentification buffer.
            NativeMethods.CredPackAuthenticationBuffer(NativeMethods.CRED_PACK.CRED_PACK_GENERIC_CREDENTIALS, userName, "", inAuthenticationBuffer, ref inBufferSize);


            // pointer to the authentification buffer that should get the result of the prompt
            IntPtr outAuthenticationBuffer = IntPtr.Zero;

            // length of the authentification buffer that should get the result of the prompt
            uint outBufferSize;

            // handling the password SecureString with an unmanaged pointer because standart conversion between unsecure 
            // managed and unmanaged strings is not safe when nulling them after the operation
            // see http://stackoverflow.com/questions/4181463/how-to-convert-securestring-to-system-string

            // allocate memory for the password string
            IntPtr pPassword = Marshal.AllocHGlobal(255 * 2);
            StringBuilder securestringUsername = new StringBuilder(255);
            StringBuilder securestringPassword = new StringBuilder(255);

            int lenUsername = 255;
            int lenDomain = 255;
            int lenPassword = 255;
            try
            {
                uint save = 0;
                uint res = NativeMethods.CredUIPromptForWindowsCredentials(ref cui, lastError, ref save, inAuthenticationBuffer, (uint)inBufferSize, out outAuthenticationBuffer, out outBufferSize, IntPtr.Zero, flags);

                if (res == (uint)NativeMethods.CredUIReturnCodes.ERROR_CANCELLED) // If the user cancelled credentials we will get 0 for save and 0 authentification buffer
                {
                    // let the call go out
                    return null;
                }
                // decode the authentification buffer and return the credentials
                NativeMethods.CredUnPackAuthenticationBuffer(0, outAuthenticationBuffer, outBufferSize, securestringUsername, out lenUsername, securestringPassword, out lenDomain, pPassword, out lenPassword);

                NetworkCredential ret = new NetworkCredential(securestringUsername.ToString(), PtrToSecureString(pPassword, lenPassword - 1)); // the length counts the terminating null
                if (lenPassword > 0)
                    Marshal.ZeroFreeGlobalAllocUnicode(pPassword);
                // return the credentials
                return ret;
            }
            catch (Exception)
            {
                // let the call go out with complete null values
                return null;
            }
            finally
            {
                Marshal.FreeCoTaskMem(inAuthenticationBuffer);
            }

        }


        #endregion

        static public string GetUserEMailFromAD()
        {
            var p = UserPrincipal.Current;
            if (p == null)
                return null;
            return UserPrincipal.Current.EmailAddress;
        }
    }
}

using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ECtiClientLib;
using NLog;
using NLog.Config;

namespace Jallavik.Client.DatabaseAddinCommons
{
    public class ECtiClientLogger : IDisposable
    {
        static object _logPtr;

        public ECtiClientLogger()
        {
            using (var reader = System.Xml.XmlReader.Create(Assembly.GetAssembly(GetType()).GetManifestResourceStream("Jallavik.Client.DatabaseAddinCommons.Resources.NLog_release.config"), new System.Xml.XmlReaderSettings { CloseInput = true }))
                LogManager.Configuration = new XmlLoggingConfiguration(reader, System.Environment.CurrentDirectory);
            var iid = new System.Guid("7f215712-536c-4857-aab2-c7f69969e31b"); //IID_PHOENIXCOMLOGHELPER
            NativeMethods.GetActiveObject(ref iid, System.IntPtr.Zero, out _logPtr);
        }

        public void Dispose()
        {
            LogManager.Flush();
            if (_logPtr != null)
                Marshal.FinalReleaseComObject(_logPtr);
            _logPtr = null;
        }

		/// <summary>
		/// Log a debug message to the JallavikLog
        /// </summary>
		/// <param name="sect">the section</param>
        /// <param name="message">the message</param>
        [System.Diagnostics.DebuggerHidden]
        public static void Debug(string sect, string message)
        {
            if (_logPtr == null)
                return;

            ((ILogHelper)_logPtr).Debug(sect, message);
        }

		/// <summary>
		/// Log a info message to the JallavikLog
        /// </summary>
		/// <param name="sect">the section</param>
        /// <param name="message">the message</param>
        [System.Diagnostics.DebuggerHidden]
        public static void Info(string sect, string message)
        {
            if (_logPtr == null)
                return;
            ((ILogHelper)_logPtr).Info(sect, message);
        }

		/// <summary>
		/// Log a warning message to the JallavikLog
        /// </summary>
		/// <param name="sect">the section</param>
        /// <param name="message">the message</param>
        [System.Diagnostics.DebuggerHidden]
        public static void Warn(string sect, string message)
        {
            if (_logPtr == null)
                return;
            ((ILogHelper)_logPtr).Warn(sect, message);
        }

		/// <summary>
		/// Log a error message to the JallavikLog
        /// </summary>
		/// <param name="sect">the section</param>
        /// <param name="message">the message</param>
        [System.Diagnostics.DebuggerHidden]
        public static void Error(string sect, string message)
        {
            if (_logPtr == null)
                return;
            ((ILogHelper)_logPtr).Error(sect, message);
        }
    }
}

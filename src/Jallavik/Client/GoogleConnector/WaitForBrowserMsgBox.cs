using Google.Apis.Auth.OAuth2;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Jallavik.Client.GoogleConnector
{
    public partial class WaitForBrowserMsgBox : System.Windows.Forms.Form
    {
        private Func<Tuple<string, string>, Task<UserCredential>> _initTask;
        private Tuple<string, string> _clientId;

        /// <summary>
        /// The most recently constructed dialog. EPromptCodeReceiver reads it, so one dialog at a
        /// time is assumed.
        /// </summary>
        public static WaitForBrowserMsgBox _instance;
        public static bool _wasCtrlPressed;

        public WaitForBrowserMsgBox()
        {
            _instance = this;
            StartPosition = FormStartPosition.CenterParent;
            InitializeComponent();
        }

        public WaitForBrowserMsgBox(Func<Tuple<string, string>, Task<UserCredential>> initTask, Tuple<string, string> clientId) : this()
        {
            _initTask = initTask;
            _clientId = clientId;
        }

        private void WaitForBrowserMsgBox_Shown(object sender, EventArgs e)
        {
            this.infolabel.Text = Translations.IDS_GOOGLEADDIN_AUTHMSGBOX;
            this.ID_CANCEL.Text = Translations.ID_CANCEL;

            if (_wasCtrlPressed)
            {
                manualToken.Visible = true;
            }

            // Sign-in runs on a pool thread so the UI thread stays free for the receiver's Invoke
            // calls; the dialog is closed back on the UI thread, with Abort when the sign-in failed.
            Task.Factory.StartNew(() =>
            {
                _initTask(_clientId).Wait();
            }).ContinueWith(t =>
            {
                DialogResult = t.Exception == null ? DialogResult.OK : DialogResult.Abort;
                Close();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}

/*
 * Represents one Google account as a COM search node. It signs the user in through OAuth, builds
 * the contacts and calendar services from the resulting credential, and answers the host's contact
 * searches from the contacts service's cache. A node restored from XML joins the owning
 * connector's NodesToInitialize list with State Unknown. When InitAsync runs, it authorizes the
 * node, sets it Available and adds it to ValidSearchnodes. Tokens are stored in a folder named
 * after the node's Guid, so Id must survive the XML round trip for stored tokens to be reused.
 */
using ECtiClientDatabaseLib;
using ECtiClientLib;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Jallavik.Client.DatabaseAddinCommons;
using NLog;
using Jallavik.Client.GoogleConnector;
using System.Diagnostics.Eventing.Reader;
using Google;
using Google.Apis.PeopleService.v1;

namespace Jallavik.Client.GoogleConnector
{
    class SearchNode : ICOMDatabaseSearchNode
    {
        /// <summary>
        /// Set only by HandleError from Google API exceptions; a non-empty value makes Initialize
        /// throw it as the node's error message.
        /// </summary>
        internal string LastGlobalDisplayError;

        /// <summary>
        /// Connector that tracks this node in its NodesToInitialize and ValidSearchnodes lists; it
        /// is also passed to both services.
        /// </summary>
        private GoogleConnector _owningGoogleConnector;

        /// <summary>
        /// Stays null when Statics.EnableCalendar is off, so callers use null-conditional calls.
        /// </summary>
        private CalendarSvc _calendarService;
        /// <summary>
        /// Stays null when Statics.EnableContacts is off; FindContacts checks for null before use.
        /// </summary>
        private ContactsSvc _contacts;
        /// <summary>
        /// Starts as the constructor argument (Invalid by default). GetFromXML sets Unknown, a
        /// successful authorization sets Available, and a failed one other than an access denial
        /// sets Unknown.
        /// </summary>
        internal GoogleConnectorState State { get; private set; }

        /// <summary>
        /// A new random Guid for each instance, replaced by the stored one in GetFromXML; it names
        /// this node's token folder.
        /// </summary>
        internal Guid Id { get; private set; }
        /// <summary>
        /// Serves as the display name, the folder path suffix and the only identity IsNodeEqual
        /// compares; it is empty when XML parsing failed.
        /// </summary>
        internal string _email = "";

        private static NLog.Logger _log = LogManager.GetCurrentClassLogger();

        public SearchNode(GoogleConnector owningGoogleConnector, GoogleConnectorState state = GoogleConnectorState.Invalid)
        {
            Id = Guid.NewGuid();
            _owningGoogleConnector = owningGoogleConnector;
            State = state;

        }

       
       

        /// <summary>
        /// For a store root of C:\Data\GoogleAuthStore, the result is that root followed by Id in
        /// its default hyphenated form, so each node has its own token folder.
        /// </summary>
        public string GetAuthStorePath()
        {
            return Path.Combine(Statics.GoogleAuthStorePath, Id.ToString());
        }

        public ContactsSvc GetContactsSvc()
        {
            return _contacts;
        }

        public CalendarSvc GetCalendarSvc()
        {
            return _calendarService;
        }

        /// <summary>
        /// Builds the scope list from the enabled features and asks the Google authorization broker
        /// for a credential, storing tokens under GetAuthStorePath. Returns null when the user
        /// denies access or any exception other than a token error occurs; other token errors are
        /// rethrown.
        /// </summary>
        private async Task<UserCredential> GetCredentialsAsync(Tuple<string, string> clientID, WaitForBrowserMsgBox manualBox = null)
        {
            var clientId = clientID.Item1;
            var clientSecret = clientID.Item2;
            // Key under which the FileDataStore saves the credential; each node has its own
            // folder, so the shared key does not collide.
            var user = "default";

            manualBox = WaitForBrowserMsgBox._instance;

            // Capacity 4 covers the most scopes that can be added: one for calendar plus three for
            // contacts.
            var scopes = new List<string>(4);
            if (Statics.EnableCalendar)
            {
                scopes.Add(Google.Apis.Calendar.v3.CalendarService.Scope.CalendarReadonly);
            }

            if (Statics.EnableContacts)
            {
                scopes.Add(PeopleServiceService.Scope.Contacts);
                scopes.Add(PeopleServiceService.Scope.UserinfoProfile);
                scopes.Add(PeopleServiceService.Scope.UserinfoEmail);
            }


            try
            {

                // Holding Ctrl when authorization starts selects the manual-code receiver instead
                // of the local loopback listener. The same static is read by the dialog to decide
                // whether the token text box is shown.
                WaitForBrowserMsgBox._wasCtrlPressed = ((Control.ModifierKeys & Keys.Control) == Keys.Control);

                // With fullPath true, FileDataStore uses the folder exactly as given, and stored
                // tokens there let AuthorizeAsync skip the browser. The connector-wide CancelToken
                // aborts a pending authorization.
                var credential = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                        new ClientSecrets
                        {
                            ClientId = clientId,
                            ClientSecret = clientSecret
                        },
                        scopes,
                        user,
                        GoogleConnector.CancelToken.Token,
                        new FileDataStore(GetAuthStorePath(), true), WaitForBrowserMsgBox._wasCtrlPressed ? new EPromptCodeReceiver(manualBox) : new LocalServerCodeReceiver());

                State = GoogleConnectorState.Available;

                return credential;
            }
            catch (TokenResponseException e)
            {
                // Only an explicit access_denied answer becomes a null return, with State left
                // unchanged; InitAsync then throws.
                if (e.Error.Error == "access_denied")
                {
                    _log.Fatal("User declined access.");
                    return null;
                }
                else
                {
                    throw;
                }
            }
            catch (Exception e)
            {
                // Any other failure, including cancellation through CancelToken, is logged and
                // returns null with State Unknown, which makes Initialize report the
                // waiting-for-authorization message.
                _log.Fatal("Could not get authorization: {0}", e.Message);
                State = GoogleConnectorState.Unknown;
                return null;
            }
        }

        /// <summary>
        /// Keeps only GoogleApiException messages and ignores other exception types; the kept
        /// message surfaces through Initialize.
        /// </summary>
        internal void HandleError(Exception ex)
        {
            if (ex is GoogleApiException gapiex)
            {
                LastGlobalDisplayError = gapiex.Message;
            }
        }

        /// <summary>
        /// Order matters: the services are created first but receive the credential only after
        /// sign-in succeeds, and the node joins ValidSearchnodes last. A failed sign-in therefore
        /// throws before the node is registered.
        /// </summary>
        internal async Task<UserCredential> InitAsync(Tuple<string, string> clientId)
        {
            if (Statics.EnableContacts) _contacts = new ContactsSvc(_owningGoogleConnector, this);
            if (Statics.EnableCalendar) _calendarService = new CalendarSvc(_owningGoogleConnector, this);
            
            var cr = await GetCredentialsAsync(clientId);

            if (cr == null) throw new Exception("Could not get Credentials");


            // Null-conditional calls skip any service whose feature flag was off.
            _calendarService?.InitService(cr);
            _contacts?.InitService(cr);

            State = GoogleConnectorState.Available;

            _owningGoogleConnector.ValidSearchnodes.Add(this);
            return cr;
        }
        #region ICOMDatabaseSearchNode interface Membervariabeln
        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone keeps the same Id, email and State and
        /// references the same service objects, so it shares the original's token folder and cache.
        /// </summary>
        public ICOMDatabaseSearchNode Clone()
        {
            _log.Trace("Cloning "+_email);
            return (SearchNode)MemberwiseClone();
        }

        /// <summary>
        /// Manual code receiver used when Ctrl was held. It uses the out-of-band redirect URI, so
        /// Google shows the authorization code to the user instead of redirecting to a local
        /// listener. The user then types that code into the dialog's text box.
        /// </summary>
        public class EPromptCodeReceiver : ICodeReceiver
        {
            private WaitForBrowserMsgBox manualBox;

            public string RedirectUri => "urn:ietf:wg:oauth:2.0:oob";

            public EPromptCodeReceiver(WaitForBrowserMsgBox manualBox)
            {
                this.manualBox = manualBox;
            }

            
            /// <summary>
            /// Blocks its calling thread until a code is read, then returns an already completed
            /// task.
            /// </summary>
            public Task<AuthorizationCodeResponseUrl> ReceiveCodeAsync(AuthorizationCodeRequestUrl url, CancellationToken taskCancellationToken)
            {
                // With no dialog there is nowhere to type a code, so an empty code is returned at
                // once.
                if (manualBox == null)
                    return Task.FromResult(new AuthorizationCodeResponseUrl { Code = "" });

                // Opening the built absolute URI through the shell launches the default browser on
                // the consent page.
                System.Diagnostics.Process.Start(url.Build().AbsoluteUri);
                string tokenStr = String.Empty;
                // Polls every 100 ms and reads the text box through Invoke, because the control
                // belongs to the UI thread. Any non-empty text ends the wait and is used as the
                // code; a cancelled sign-in ends it with an exception.
                while (String.IsNullOrEmpty(tokenStr))
                {
                    taskCancellationToken.ThrowIfCancellationRequested();
                    System.Threading.Thread.Sleep(100);
                    manualBox.Invoke((Action)(() =>
                    {
                        tokenStr = manualBox.manualToken.Text;
                    }));
                }

                // Closes the dialog with OK on its own UI thread once a code has been read.
                manualBox.Invoke((Action)(() =>
                {
                    manualBox.DialogResult = DialogResult.OK;
                    manualBox.Close();
                }));

                return Task.FromResult(new AuthorizationCodeResponseUrl { Code = tokenStr });
            }
        }

        /// <summary>
        /// Fills the host's contact collection from the contacts cache using one of four searches.
        /// An empty or "*" multifield search lists everything; otherwise the method runs a
        /// multifield, detail or phone search. The finally block releases both COM arguments on
        /// every exit, including the early returns.
        /// </summary>
        public void FindContacts(object pFindOptions, object pContacts, object pFindResponse)
        {
            try
            {


                // A node that is not Available, or has contacts disabled, adds nothing and raises no error.
                if (State != GoogleConnectorState.Available || _contacts == null)
                {
                    _log.Trace("state != available");
                    return;
                }



                AddinContactsCache cache = _contacts.GetCache();

                var findOps = ((IFindOptions4)pFindOptions);
                var conts = ((IECOMContacts4)pContacts);

                // The host's options can exclude this database by name; 1 means included, and any
                // other value ends the search with no results.
                if (findOps.IsDatabaseIncluded(Statics.DatabaseName, 0) != 1)
                {
                    return;
                }


                using (new MeasureExecutionTime(String.Format("Search for lastname:{0}, tel:{1}", findOps.LastName, findOps.PhoneNo)))
                {


                    // Lists the cache in order up to MaxNumEntries. For example, with
                    // MaxNumEntries 50 and 2 contacts already present, at most 48 are added.
                    if (findOps.IsLastNameMultifiedSearch() == 1 && (findOps.IsEmpty() == 1 || findOps.LastName == "*"))
                    {

                        foreach (var item in cache)
                        {

                            if (conts.Count >= findOps.MaxNumEntries)
                                return;

                            conts.Add(item);
                        }
                        return;
                    }

                    // The branches are exclusive: a phone search runs only when the multifield
                    // flag is off, so a request flagged both ways is treated as multifield.
                    if (findOps.IsLastNameMultifiedSearch() == 1)
                        cache.DoMultifieldSearch(findOps, conts);
                    else if (findOps.IsLastNameMultifiedSearch() != 1 && findOps.IsPhoneNumberSearch() != 1)
                        cache.DoDetailSearch(findOps, conts);
                    else if (findOps.IsPhoneNumberSearch() == 1)
                        cache.DoPhoneSearch(findOps, conts);

                }


            }
            finally
            {
                // Drops this side's wrapper reference on every exit path, so the arguments must
                // not be used after this method returns.
                Marshal.ReleaseComObject(pFindOptions);
                Marshal.ReleaseComObject(pContacts);
            }
        }

        /// <summary>
        /// Gives "Google/" followed by the email; an empty email gives just "Google/".
        /// </summary>
        public string GetFolderPath()
        {
            return "Google/" + _email;
        }

        /// <summary>
        /// Expects an element with Email and ID children, which is the shape SetToXML writes. A
        /// parse failure, a missing child or a bad Guid leaves _email empty and State unchanged,
        /// and the node is not queued. HasValidSearchnode is set to true on both paths.
        /// </summary>
        public void GetFromXML(string bstrXMLNode)
        {
            try
            {
                var x = XElement.Parse(bstrXMLNode);

                _email = x.Element("Email").Value;
                Id = Guid.Parse(x.Element("ID").Value);

                _owningGoogleConnector.NodesToInitialize.Add(this);
                // Stays Unknown until InitAsync succeeds, so until then Initialize reports the
                // waiting-for-authorization message.
                State = GoogleConnectorState.Unknown;
            }
            catch (Exception)
            {
                _email = "";
            }

            _owningGoogleConnector.HasValidSearchnode = true;
        }

        public string GetName()
        {
            return _email;
        }

        /// <summary>
        /// Returns a one-element string array, marshalled to COM as a SAFEARRAY, that holds a
        /// single braced GUID string.
        /// </summary>
        public object GetPropertyPages(int lFlags)
        {
            Array ar = Array.CreateInstance(typeof(string), 1);

            ar.SetValue("{0730ECEC-40FD-45CD-B9F0-3A37DC25236E}", 0);

            // Return safearray
            return ar;
        }

        /// <summary>
        /// Only an Available node gets a tooltip: the contact-groups heading plus the line break
        /// added by AppendLine. Any other state gets an empty string.
        /// </summary>
        public string GetToolTipText()
        {
            if (State == GoogleConnectorState.Available)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(Translations.IDS_CONTACTGROUPS);
                return sb.ToString();
            }

            return "";
        }

        /// <summary>
        /// Also the root element name that SetToXML writes, so changing it changes the stored XML.
        /// </summary>
        public string GetXMLNodeName()
        {
            return "GOOGLESEARCHNODE";
        }

        /// <summary>
        /// Reports the node's problem to the host by throwing. The state checks come first, so a
        /// stored API error surfaces only when State is not UserDeclined, DisabledByAdmin or
        /// Unknown. Returning normally means there is no error to show.
        /// </summary>
        public void Initialize()
        {

            if (State == GoogleConnectorState.UserDeclined)
            {
                throw new Exception(Translations.IDS_GOOGLE_E_DECLINED);
            }
            else if (State == GoogleConnectorState.DisabledByAdmin)
            {
                throw new Exception(Translations.IDS_GOOGLE_E_DISABLED);
            }
            else if (State == GoogleConnectorState.Unknown)
            {
                throw new Exception(Translations.IDS_GOOGLE_E_UNKNOWN);
            }
            else if (!string.IsNullOrEmpty(this.LastGlobalDisplayError))
            {
                throw new Exception(LastGlobalDisplayError);
            }

        }

        /// <summary>
        /// Signals inequality by failing with HRESULT -1 instead of returning a value. Nodes are
        /// equal when the other node is a SearchNode with the same email, regardless of Id, so two
        /// nodes with empty emails compare equal.
        /// </summary>
        public void IsNodeEqual(ICOMDatabaseSearchNode pSearchNode)
        {
            if (pSearchNode is SearchNode sn && sn._email == _email)
                return;



            Marshal.ThrowExceptionForHR(-1);
        }

        /// <summary>
        /// Int flag where 0 means no; IsRemovable returns 1 for yes.
        /// </summary>
        public int IsPhoneBook()
        {
            return 0;
        }

        public int IsRemovable()
        {
            return 1;
        }

        /// <summary>
        /// Writes a GOOGLESEARCHNODE element with Email and ID children, which GetFromXML parses;
        /// keeping Id ties the node back to its token folder.
        /// </summary>
        public void SetToXML(out string pbstrXMLNode)
        {
            var x = new XElement(GetXMLNodeName());
            x.Add(new XElement("Email", _email));
            x.Add(new XElement("ID", Id.ToString()));
            pbstrXMLNode = x.ToString();
        }
        #endregion
    }
}

using System;
using System.Linq;

namespace Jallavik.Shared.Common
{
    public static class Constants
    {
        /// <summary>
        /// UCServer default port number
        /// </summary>
        public const int UCServerDefaultPort = 7222;

        /// <summary>
        /// The name of the fallback location, up to VoIP 6.1 always defined a location at least the "Default" location to the user. 
        /// It was possible to dial without having a location defined (or without having "Default" assigned to the user).
        /// The fallback location will have following properties: Extension: "", DestinationIP: "", DestinationPort: '7222', RoutingPrefix: "", SubtractDigits: '0', OldExtension: "", AreacodeIdentifier: "", NationOrInternationalPrefix: "", OldLocationName: ""
        /// </summary>
        public const string UCServerDefaultLocationName = "Default";

        /// <summary>
        /// ProCall Express 2.2 Database
        /// </summary>
        public const string EntryIDDB_ProCallExpress22 = "DB01";

        /// <summary>
        /// Windows Addressbook
        /// </summary>
        public const string EntryIDDB_WindowsAddressbook = "DB02";

        /// <summary>
        /// Exchange (Mapi)
        /// </summary>
        public const string EntryIDDB_MapiExchange = "DB03";

        /// <summary>
        /// Mapi Addressbook (Personal Adressbook)
        /// </summary>
        public const string EntryIDDB_MapiPersonalAddressbook = "DB04";

        /// <summary>
        /// Domino Addressbook (IBM Notes Datasource)
        /// </summary>
        public const string EntryIDDB_LotusNotes = "DB05";

        /// <summary>
        /// ODBC Datasource
        /// </summary>
        public const string EntryIDDB_ODBC = "DB06";

        /// <summary>
        /// LDAP Datasource
        /// </summary>
        public const string EntryIDDB_LDAP = "DB07";

        /// <summary>
        /// LDAP ActiveDirectory
        /// </summary>
        public const string EntryIDDB_LDAPActiveDirectory = "DB08";

        /// <summary>
        /// Tobit David Datasource
        /// </summary>
        public const string EntryIDDB_TobitDavid = "DB09";

        /// <summary>
        /// ADO Datasource
        /// </summary>
        public const string EntryIDDB_ADODatasource = "DB10";

        /// <summary>
        /// UCServer Database
        /// </summary>
        public const string EntryIDDB_UCServer = "DB11";

        /// <summary>
        /// CtiServer Database
        /// </summary>
        [Obsolete("Use the EntryIDDB_UCServer")]
        public const string EntryIDDB_CtiServer = "DB11";

        /// <summary>
        /// Abacus Addressen Database
        /// </summary>
        public const string EntryIDDB_AbacusAddressen = "DB12";

        /// <summary>
        /// Abacus Kontakte Database
        /// </summary>
        public const string EntryIDDB_AbacusKontakte = "DB13";

        /// <summary>
        /// Microsoft CRM 1 (SOAP) Database
        /// </summary>
        public const string EntryIDDB_MicrosoftCRM1_SOAP = "DB14";

        /// <summary>
        /// PCDB Dynamic
        /// </summary>
        public const string EntryIDDB_PCDB_Dynamic = "DB15";

        /// <summary>
        /// PCDB Phonebooks
        /// </summary>
        public const string EntryIDDB_PCDB_Phonebooks = "DB16";

        /// <summary>
        /// PCDB CynoNex
        /// </summary>
        public const string EntryIDDB_PCDB_CynoNex = "DB17";

        /// <summary>
        /// PCDB ClientFunction
        /// </summary>
        public const string EntryIDDB_PCDB_ClientFunction = "DB18";

        /// <summary>
        /// PCDB Datev Olido Compact
        /// </summary>
        public const string EntryIDDB_PCDB_DatevOCompact = "DB19";

        /// <summary>
        /// PCDB Datev Olido Classic
        /// </summary>
        public const string EntryIDDB_PCDB_DatevOClassic = "DB20";

        /// <summary>
        /// PCDB Datev Olido Comfort
        /// </summary>
        public const string EntryIDDB_PCDB_DatevOComfort = "DB21";

        /// <summary>
        /// PCDB PBX (CT-Manager), cttPBX
        /// </summary>
        public const string EntryIDDB_PCDB_PBX = "DB22";

        /// <summary>
        /// CTC Suche
        /// </summary>
        public const string EntryIDDB_Federation = "DB23";

        /// <summary>
        /// PCDB SDK
        /// </summary>
        public const string EntryIDDB_PCDB_SDK = "DB24";

        /// <summary>
        /// PCDB Datev SDD (sdd_server.exe)
        /// </summary>
        public const string EntryIDDB_PCDB_DatevSDD = "DB25";

        /// <summary>
        /// PCDB Favorites
        /// </summary>
        public const string EntryIDDB_PCDB_Favorites = "DB26";

        /// <summary>
        /// PCDB from SQLite storage (Addressbook-Replication Subscriber)
        /// </summary>
        public const string EntryIDDB_PCDB_SQLite = "DB27";

        /// <summary>
        /// PCDB Meta4
        /// </summary>
        public const string EntryIDDB_PCDB_Meta4 = "DB28";

        /// <summary>
        /// PCDB from MobilePhonebook (ProCall Mobile)
        /// </summary>
        public const string EntryIDDB_MobilePhonebook = "DB29";

        /// <summary>
        /// PCDB VCF Filesystem Addressbook
        /// </summary>
        public const string EntryIDDB_VCF = "DB30";

        /// <summary>
        /// PCDB Exact Online
        /// </summary>
        public const string EntryIDDB_PCDB_ExactOnline = "DB31";

        /// <summary>
        /// PCDB ECOMContact_PCDB_DbSrchDyn
        /// </summary>
        public const string EntryIDDB_PCDB_ECOMContact = "DB32";

        /// <summary>
        /// Ferrari-WebService
        /// </summary>
        public const string EntryIDDB_PCDB_FerrariWebService = "DB33";

        /// <summary>
        /// PCDB Merge-Contacts, SPCMRG01
        /// </summary>
        public const string EntryIDDB_PCDB_MERGECONTACTS = "DB34";

        /// <summary>
        /// PCDB AnonymousContact
        /// </summary>
        public const string EntryIDDB_PCDB_ANONYMOUS = "DB35";

        /// <summary>
        /// PCDB Mobile Device (Bluetooth contacts)
        /// </summary>
        public const string EntryIDDB_PCDB_MOBILEDEVICE = "DB36";

        /// <summary>
        /// PCDB EWS AddIn
        /// </summary>
        public const string EntryIDDB_PCDB_EWS = "DB37";

        /// <summary>
        /// PCDB Windows Contacts AddIn (Microsoft Graph API)
        /// </summary>
        public const string EntryIDDB_PCDB_WINDOWSSTORE = "DB38";

        /// <summary>
        /// PCDB Google Contacts AddIn (Google API)
        /// </summary>
        public const string EntryIDDB_PCDB_GOOGLE = "DB39";

        /// <summary>
        /// PCDB Text
        /// </summary>
        public const string EntryIDDB_PCDB_Text = "DB99";

        public static string GetEntryStoreIDFromDBID(string sEntryDBID)
        {
            if (string.IsNullOrWhiteSpace(sEntryDBID))
            {
                return string.Empty;
            }
            string sEntryDBIDUpper = sEntryDBID.Trim().ToUpper();
            switch (sEntryDBIDUpper)
            {
                case EntryIDDB_ProCallExpress22: return "ProCall Express 2.2";
                case EntryIDDB_WindowsAddressbook: return "Windows Addressbook";
                case EntryIDDB_MapiExchange: return "Exchange (Mapi)";
                case EntryIDDB_MapiPersonalAddressbook: return "Mapi Addressbook (Personal Adressbook)";
                case EntryIDDB_LotusNotes: return "IBM Notes Datasource";
                case EntryIDDB_ODBC: return "ODBC Datasource";
                case EntryIDDB_LDAP: return "LDAP Datasource";
                case EntryIDDB_LDAPActiveDirectory: return "LDAP ActiveDirectory";
                case EntryIDDB_TobitDavid: return "Tobit David Datasource";
                case EntryIDDB_ADODatasource: return "ADO Datasource";
                case EntryIDDB_CtiServer: return "CtiServer";
                case EntryIDDB_AbacusAddressen: return "Abacus Addressen";
                case EntryIDDB_AbacusKontakte: return "Abacus Kontakte";
                case EntryIDDB_MicrosoftCRM1_SOAP: return "Microsoft CRM 1 (SOAP)";
                case EntryIDDB_PCDB_Dynamic: return "PCDB DYNAMIC";
                case EntryIDDB_PCDB_Phonebooks: return "PCDB PHONEBOOKS";
                case EntryIDDB_PCDB_CynoNex: return "PCDB CynoNex";
                case EntryIDDB_PCDB_ClientFunction: return "PCDB ClientFunction";
                case EntryIDDB_PCDB_DatevOCompact: return "PCDB DatevOCompact";
                case EntryIDDB_PCDB_DatevOClassic: return "PCDB DatevOClassic";
                case EntryIDDB_PCDB_DatevOComfort: return "PCDB DatevOComfort";
                case EntryIDDB_PCDB_PBX: return "PCDB PBX";
                case EntryIDDB_PCDB_SDK: return "PCDB SDK";
                case EntryIDDB_PCDB_DatevSDD: return "PCDB DatevSDD";
                case EntryIDDB_PCDB_Favorites: return "PCDB Favorites";
                case EntryIDDB_PCDB_SQLite: return "PCDB SQLite";
                case EntryIDDB_PCDB_Meta4: return "PCDB Meta4";
                case EntryIDDB_Federation: return "Federation";
                case EntryIDDB_MobilePhonebook: return "PCDB Mobile Phonebook";
                case EntryIDDB_VCF: return "PCDB VCF";
                case EntryIDDB_PCDB_ExactOnline: return "PCDB ExactOnline";
                case EntryIDDB_PCDB_ECOMContact: return "PCDB IECOMContact";
                case EntryIDDB_PCDB_FerrariWebService: return "PCDB Ferrari-WebService";
                case EntryIDDB_PCDB_MERGECONTACTS: return "PCDB Merge-Contacts";
                case EntryIDDB_PCDB_ANONYMOUS: return "PCDB AnonymousContact";
                case EntryIDDB_PCDB_MOBILEDEVICE: return "PCDB Mobile Device (Bluetooth)";
                case EntryIDDB_PCDB_EWS: return "PCDB EWS AddIn";
                case EntryIDDB_PCDB_WINDOWSSTORE: return "PCDB WindowsContacts AddIn";
                case EntryIDDB_PCDB_GOOGLE: return "PCDB Google AddIn";
                case EntryIDDB_PCDB_Text: return "PCDB Text";
            }
            return "PCDB " + sEntryDBIDUpper;
        }
    }
}

/*
 * Exposes the whole Windows contact store to the host as one fixed search node. FindContacts
 * checks that the host included this database, then either lists the store up to the entry limit
 * or routes to the store's multifield, detail or phone search. Both COM arguments are released in
 * finally on every path. The node keeps no settings: it writes an empty XML element, reads nothing
 * back and counts as equal to any node of its own type.
 */
using ECtiClientDatabaseLib;
using ECtiClientLib;
using Jallavik.Client.DatabaseAddinCommons;
using NLog;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Jallavik.Client.WindowsStoreConnector
{
    [ComVisible(true)]
    [Guid("C6A1ABCE-2D40-4B08-8AE9-A0A3462939CC")]
    partial class SearchNode : ICOMDatabaseSearchNode
    {
        static Logger _log = LogManager.GetCurrentClassLogger();
        WindowsContactsStore _windowsStore;
        public SearchNode(WindowsContactsStore store)
        {
            _windowsStore = store;
        }
        public ICOMDatabaseSearchNode Clone()
        {
            // Returns the same instance rather than a copy, so every clone shares the one store.
            return this;
        }

        public void FindContacts(object pFindOptions, object pContacts, object pFindResponse)
        {
            // Wraps the raw options in COMFindOptions, which is what the store's search methods
            // take.
            var findOptions = new COMFindOptions((IFindOptions4)pFindOptions);
            var contacts = (IECOMContacts4)pContacts;

            try
            {
                // If the database is not included, nothing is added, but finally still releases
                // both arguments.
                if (findOptions.IsDatabaseIncluded(Translations.IDS_WCS_DATABASENAME, 0) != 1)
                {
                    return;
                }
                using (new MeasureExecutionTime("Search for lastname:" + findOptions.LastName + ", tel:" + findOptions.PhoneNo))
                {
                    if (findOptions.IsLastNameMultifiedSearch() == 1)
                    {
                        // An empty search or "*" lists the whole store, stopping when the count
                        // reaches MaxNumEntries. Entries already present are counted, so with a
                        // limit of 100 and 95 present, at most 5 are added.
                        if (findOptions.IsEmpty() == 1 || findOptions.LastName == "*")
                        {
                            foreach (COMContact c in _windowsStore)
                            {
                                if (contacts.Count >= findOptions.MaxNumEntries)
                                {
                                    return;
                                }

                                contacts.Add(c);
                            }
                            return;
                        }
                    }
                    // Multifield is tried first. Detail search runs when neither flag is set, and
                    // phone search runs otherwise.
                    if (findOptions.IsLastNameMultifiedSearch() == 1)
                    {
                        _windowsStore.DoMultifieldSearch(findOptions, contacts, null);
                        _log.Trace("Finished multisearch for {0} RESULT: {1}", findOptions.LastName, contacts.Count);
                    }
                    else if (findOptions.IsLastNameMultifiedSearch() != 1 && findOptions.IsPhoneNumberSearch() != 1)
                    {
                        _windowsStore.DoDetailSearch(findOptions, contacts);
                        _log.Trace("Finished detailsearch for {0} RESULT: {1}", findOptions.LastName, contacts.Count);
                    }
                    else if (findOptions.IsPhoneNumberSearch() == 1)
                    {
                        _windowsStore.DoPhoneSearch(findOptions, contacts);
                        _log.Trace("Finished phonesearch for {0} RESULT: {1}", findOptions.PhoneNo, contacts.Count);
                    }
                }
            }
            finally
            {
                Marshal.ReleaseComObject(pFindOptions);
                Marshal.ReleaseComObject(pContacts);
            }
        }

        public string GetFolderPath()
        {
            return Translations.IDS_WCS_DATABASENAME + "/" + Translations.IDS_CONTACTS;
        }

        /// <summary>
        /// Nothing is read, since SetToXML writes only the bare element.
        /// </summary>
        public void GetFromXML(string bstrXMLNode)
        {
        }

        public string GetName()
        {
            return Translations.IDS_CONTACTS;
        }

        public object GetPropertyPages(int lFlags)
        {
            var propertyPages = Array.CreateInstance(typeof(string), 1);
            propertyPages.SetValue("{0730ECEC-40FD-45CD-B9F0-3A37DC25236E}", 0);
            return propertyPages;
        }

        public string GetToolTipText()
        {
            // Fills the format string with one line per contact list, each being "- " followed by
            // its source display name.
            return string.Format(Translations.IDS_WCS_KONTAKTLISTEN_FORMATSTRING, string.Join("\n", _windowsStore.GetContactLists().Select(x => "- " + x.SourceDisplayName)));
        }

        public string GetXMLNodeName()
        {
            return "WindowsStoreSearchNode";
        }

        public void Initialize()
        {
        }

        public void IsNodeEqual(ICOMDatabaseSearchNode pSearchNode)
        {
            // Any node of this type counts as equal. Any other node makes the call throw E_FAIL.
            if (!(pSearchNode is SearchNode))
            {
                throw Marshal.GetExceptionForHR(unchecked((int)0x80004005));
            }
        }

        public int IsPhoneBook()
        {
            return 0;
        }

        public int IsRemovable()
        {
            return 0;
        }

        public void SetToXML(out string pbstrXMLNode)
        {
            XElement info = new XElement(GetXMLNodeName());
            // Writes only the element name, with no children or attributes.
            pbstrXMLNode = info.ToString();
        }
    }
}

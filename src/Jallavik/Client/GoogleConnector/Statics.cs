/*
 * Holds the Google connector's fixed identifiers, the contacts and calendar feature switches, the
 * People API field mask and settings read from the registry. Each registry-backed property catches
 * exceptions from its read and falls back to a default, so callers get a value instead of an
 * error.
 */
using Jallavik.Client.DatabaseAddinCommons;
using ECtiClientLib;
using NLog;
using System;
using Microsoft.Win32;

namespace Jallavik.Client.GoogleConnector
{
    static class Statics
    {
        internal const string DB_ID = "DB39";
        internal const string DatabaseName = "Google";

        private const int DefaultRefreshFrequency = 5;



        /// <summary>
        /// Mutable switches that SearchNode reads when it picks OAuth scopes and decides which
        /// services to create.
        /// </summary>
        internal static bool EnableContacts = true;

        internal static bool EnableCalendar = true;

        /// <summary>
        /// Defines the person fields to request using <see cref="Google.Apis.PeopleService.v1.PeopleResource.ConnectionsResource.ListRequest.PersonFields"/>.
        /// </summary>
        internal const string PersonRequestMask = "names,addresses,emailAddresses,organizations,phoneNumbers,photos";

        /// <summary>
        /// Prefers a GoogleAuthStore folder under the client's local directory from the registry.
        /// If the read or Path.Combine throws, for example on a null value, the per-user
        /// LocalApplicationData path is used instead.
        /// </summary>
        internal static string GoogleAuthStorePath
        {
            get
            {
                try
                {
                    var storePath = System.IO.Path.Combine(
                        PCObjectModel.GetRegistryString("ClientApplicationLocalDirectory"),
                        "GoogleAuthStore");

                    if (!string.IsNullOrEmpty(storePath))
                        return storePath;
                }
                catch (Exception)
                {
                }

                return System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "jallavik", "ProCall 5", "GoogleAuthStore");
            }
        }

        /// <summary>
        /// True only when the EnableGoogle value, read with default 1, equals 1; any read error
        /// counts as disabled.
        /// </summary>
        public static bool IsGoogleEnabled
        {
            get
            {
                try
                {
                    return PCObjectModel.GetRegistryDWORD("EnableGoogle", 1, true) == 1;
                }
                catch (Exception)
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the GoogleMultiuserForced value; -1 is both the default passed to the read and
        /// the result on any error.
        /// </summary>
        public static int IsMultiUserModeEnforcedInRegistry
        {
            get
            {
                try
                {
                    return PCObjectModel.GetRegistryDWORD("GoogleMultiuserForced", -1, true);
                }
                catch (Exception)
                {
                }

                return -1;
            }
        }


        /// <summary>
        /// Reads GoogleUpdateRate from the client's current-user key, defaulting to 5. A missing
        /// key gives 5; a value that is not a DWORD makes the int cast throw, which is caught and
        /// also gives 5.
        /// </summary>
        public static int GoogleUpdateRate
        {
            get
            {
                try
                {
                    using (RegistryKey clientKey = Registry.CurrentUser.OpenSubKey(Jallavik.Shared.Pcoem.Constants.PCOEM_RegCtiClientMain))
                    if (clientKey != null)
                    {
                        return (int)clientKey.GetValue("GoogleUpdateRate", DefaultRefreshFrequency);
                    }
                }
                catch (Exception)
                {
                    return DefaultRefreshFrequency;
                }
                return DefaultRefreshFrequency;
            }
        }
    }
}

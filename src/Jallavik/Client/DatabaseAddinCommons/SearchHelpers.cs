using ECtiClientLib;
using System;
using System.Linq;
using System.Reflection;

namespace Jallavik.Client.DatabaseAddinCommons
{
    /// <summary>
    /// Contains static methods to help compare wildcarded patterns with distinct 
    /// telephone book entry fields
    /// </summary>
    public static class SearchHelpers
    {
        public const int ENDBF_PHONEBOOKS = 0x2;
        public const int ENDBF_OTHERDBS = 0x4;
        public const int ENDBF_RIGHTSCHECKED = 0x8;
        public const int ENDBF_PHONETICAL = 0x10;
        public const int ENDBF_METADIRECTORY = 0x20;
        public const int ENDBF_SINGLENUMBER = 0x40;
        public const int ENDBF_FORCEMOBILE = 0x80;
        public const int ENDBF_MULTIFIELDNAME = 0x100;
        public const int ENDBF_ONLYCTISERVERUSERS = 0x200;
        public const int ENDBF_MANUALSEARCH = 0x400;
        public const int ENDBF_SORTBYDISPLAYNAME = 0x800;
        public const int ENDBF_USENOCACHE = 0x1000;
        public const int ENDBF_COMPANYSEARCH = 0x2000;
        public const int ENDBF_MANDANTSEARCH = 0x8000;

        /// <summary>
        /// Method to compare a string with simple wildcards
        /// Originally from http://msdn.microsoft.com/en-us/library/3w7df4ks.aspx#c19621321
        /// </summary>
        /// <param name="baseString">The full string to which the pattern is applied</param>
        /// <param name="pattern">The pattern that can contain asterisk or question mark wildcards</param>
        /// <returns>true if the string matches the pattern</returns>
        public static bool WildcardCompare(string baseString, string pattern)
        {
            int baseIdx, patIdx;
            baseIdx = 0;
            patIdx = 0;

            uint dwFlags = 0x100000;

            if (string.IsNullOrEmpty(baseString) || pattern == null)
                return false;
            while (patIdx < pattern.Length)
            {
                if (pattern[patIdx] == '?')
                {
                    patIdx++;
                    if (baseIdx >= baseString.Length)
                        return false;
                    baseIdx++;
                }
                else if (pattern[patIdx] == '*')
                {
                    patIdx++;
                    dwFlags = 0x0;
                }
                else
                {
                    if (baseIdx >= baseString.Length)
                        return false;
                    int patLast = patIdx;
                    do
                    {
                        patIdx++;
                    }
                    while (patIdx < pattern.Length && pattern[patIdx] != '?'
                        && pattern[patIdx] != '*');

                    int lengthMatched;
                    // literal text that ends the pattern after a '*' has to end the string
                    int matchIndex = NativeMethods.FindNLSString(0, 0x3 | (patIdx == pattern.Length && dwFlags == 0x0 ? 0x200000 : dwFlags),
                        baseString.Substring(baseIdx), -1, pattern.Substring(patLast),
                        (patIdx - patLast), out lengthMatched);

                    if (matchIndex < 0)
                    {
                        return false;
                    }
                    baseIdx += matchIndex + lengthMatched;
                }
            }
            if (baseIdx < baseString.Length && dwFlags != 0x0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Method to compare two mail address strings
        /// The method not only compares with String.Equals but also compares if the mail address
        /// in the pattern is contained in a windows ldap name
        /// </summary>
        /// <param name="mail">The mail address distinct from a telephone book entry</param>
        /// <param name="pattern">The pattern that can contain an asterisk wildcard</param>
        /// <returns>true if the strings are equal</returns>
        public static bool EmailCompare(string mail, string pattern)
        {
            string comparePattern = pattern;
            string[] splitField = pattern.Split(':');
            if (pattern.Contains<char>(':'))
            {
                comparePattern = string.Concat(splitField.Skip(1));
            }

            string compareMail = mail;
            splitField = mail.Split(':');
            if (mail.Contains<char>(':'))
            {
                compareMail = string.Concat(splitField.Skip(1));
            }

            return WildcardCompare(compareMail, comparePattern);
        }

        /// <summary>
        /// A function to compare a pattern with a canonicalized phone number
        /// </summary>
        /// <param name="pattern">The pattern that can contain an asterisk wildcard</param>
        /// <param name="number">The number from the entry that needs to be filtered/compared</param>
        /// <param name="ulNumCompanyChars">The number that describs how many chars the company prefix is long -1 if the number does not match the pattern</param>
        public static bool PhoneNumberCompare(string pattern, string number, int ulNumCompanyChars, Func<string, uint, string> numberFormatter)
        {
            if (string.IsNullOrEmpty(pattern))
                return true;
            if (pattern == "*")
                return true;   // Wenn das Muster nur ein * enthält, gibt es einen Treffer, damit kann man auch z.B. alles finden
            if (string.IsNullOrEmpty(number))
                return false;
            string canonicalizeNumber = numberFormatter(number, ulNumCompanyChars > 0 ? 1u : 0u);

            int patIdx, numIdx;
            patIdx=0;
            numIdx = 0;
            while (patIdx < pattern.Length && numIdx < canonicalizeNumber.Length)
            {
                if (pattern[patIdx] == '*' && patIdx == pattern.Length - 1)
                {
                    return true;
                }
                else if (canonicalizeNumber[numIdx] == '-')
                {
                    numIdx++;
                    // Logic for matching '-' prefix number
                    if (canonicalizeNumber.Length - numIdx <= ulNumCompanyChars)
                        return true;
                }
                if (pattern[patIdx] != canonicalizeNumber[numIdx])
                {
                    break;
                }
                patIdx++;
                numIdx++;
            }
            if (numIdx == canonicalizeNumber.Length)
            {
                if (patIdx == pattern.Length || pattern[patIdx] == '*')
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This method compares a given pattern with the entires from a field array.
        /// The pattern and the fields are split at blanks and dashes and compared for each part
        /// </summary>
        /// <param name="pattern">The pattern that can contain an asterisk wildcard</param>
        /// <param name="fields">An array of string containing the fields from a telephone book entry</param>
        /// <returns>true if all parts of the splitted pattern can be found in any of the fields</returns>
        public static bool MultifieldWildcardCompare(string pattern, params string[] fields)
        {
            if (fields.Count() == 0)
                throw new ArgumentException("fields");
            if (string.IsNullOrEmpty(pattern))
                return false;
            string[] patternParts = pattern.Split(' ', '-');
            foreach (string patternPart in patternParts)
            {
                if (!string.IsNullOrEmpty(patternPart))
                {
                    string comparePattern = patternPart;
                    if (!comparePattern.EndsWith("*"))
                        comparePattern += "*";

                    bool bMatch = false;
                    foreach (string field in fields)
                    {
                        if (!string.IsNullOrEmpty(field))
                        {
                            if (bMatch)
                                break;
                            string[] fieldParts = field.Split(' ', '-');
                            foreach (string fieldPart in fieldParts)
                            {
                                if (!string.IsNullOrEmpty(fieldPart))
                                {
                                    if (WildcardCompare(fieldPart, comparePattern))
                                        bMatch = true;
                                }
                            }
                        }
                    }
                    if (!bMatch)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method compares a given pattern with the entires from a email field array.
        /// The pattern and the fields are compared with the extended email compare
        /// </summary>
        /// <param name="pattern">The pattern that can contain an asterisk wildcard</param>
        /// <param name="fields">An array of string containing the fields from a telephone book entry</param>
        /// <returns>true if all parts of the splitted pattern can be found in any of the fields</returns>
        public static bool MultifieldEmailCompare(string pattern, params string[] fields)
        {
            if (fields.Count() == 0)
                throw new ArgumentException("fields.count == 0");
            foreach (string field in fields)
            {
                if (field != null && EmailCompare(field, pattern))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This method does a search for a given pattern in a list of given numbers
        /// </summary>
        /// <param name="pattern">The pattern that can contain an asterisk wildcard</param>
        /// <param name="numbers">An arry of string containing the native numbers from a telephone book entry</param>
        /// <returns>True if the pattern can be found in any of the given numbers</returns>
        public static bool MultifieldPhoneCompare(string pattern, int ulNumCompanyChars, Func<string, uint, string> numberFormatter, params string[] numbers)
        {
            if (numbers.Count() == 0)
                throw new ArgumentException("numbers");
            foreach (string number in numbers)
            {
                if (PhoneNumberCompare(pattern, number, ulNumCompanyChars, numberFormatter))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This method compares a find option detail search pattern with a given contact 
        /// </summary>
        /// <param name="contact">The contact that contains the fields</param>
        /// <param name="findOptions">teh find options that contain the pattern</param>
        /// <returns>True if the search matches and false if not</returns>
        public static bool DoDetailSearch(IECOMContact4 contact, IFindOptions4 findOptions)
        {
            if (!string.IsNullOrEmpty(findOptions.LastName) && !WildcardCompare(contact.LastName, findOptions.LastName))
                return false;
            if (!string.IsNullOrEmpty(findOptions.FirstName) && !WildcardCompare(contact.FirstName, findOptions.FirstName))
                return false;
            if (!string.IsNullOrEmpty(findOptions.Company) && !WildcardCompare(contact.Company, findOptions.Company))
                return false;
            if (!string.IsNullOrEmpty(findOptions.Department) && !WildcardCompare(contact.Department, findOptions.Department))
                return false;
            if (!string.IsNullOrEmpty(findOptions.EMail) && !MultifieldWildcardCompare(findOptions.EMail, contact.EMail, contact.EMail2, contact.EMail3))
                return false;
            string areaCode = "";
            string cityName = "";
            findOptions.GetAreaCodeAndCity(out areaCode, out cityName);
            if (!string.IsNullOrEmpty(areaCode) && !MultifieldWildcardCompare(areaCode, contact.BusinessAddressPostalCode, contact.PrivateAddressPostalCode, contact.OtherAddressPostalCode))
                return false;
            if (!string.IsNullOrEmpty(cityName) && !MultifieldWildcardCompare(cityName, contact.BusinessAddressCity, contact.PrivateAddressCity, contact.OtherAddressCity))
                return false;
            if (!string.IsNullOrEmpty(findOptions.StreetAddress) && !MultifieldWildcardCompare(findOptions.StreetAddress, contact.PrivateAddressStreet, contact.BusinessAddressStreet, contact.OtherAddressStreet))
                return false;
            if (!string.IsNullOrEmpty(findOptions.CustomerID) && !WildcardCompare(contact.CustomerID, findOptions.CustomerID))
                return false;
            if (!string.IsNullOrEmpty(findOptions.UserName) && !MultifieldEmailCompare(findOptions.UserName, contact.EMail, contact.EMail2, contact.EMail3, contact.SIPAddress, contact.CtiServerUserName))
                return false;
            // Compare CustomFields
            if (findOptions.CustomFields is Array)
            {
                if ((findOptions.CustomFields as Array).GetLength(1) > 0)
                {
                    bool bHitsCustomFields = false;
                    Array customFields = findOptions.CustomFields as Array;
                    for (int i = 0; i < customFields.GetLength(1); ++i)
                    {
                        string keyString = customFields.GetValue(0, i) as string; // key
                        string valueString = customFields.GetValue(1, i) as string; // value

                        if (!string.IsNullOrEmpty(keyString) && !string.IsNullOrEmpty(valueString))
                        {
                            string[] keys = keyString.Contains<char>(';') ? keyString.Split(';') : new string[] { keyString };
                            foreach (string key in keys)
                            {
                                string contactFieldData = contact.GetFieldValue(key);
                                if (!string.IsNullOrEmpty(contactFieldData) && WildcardCompare(contactFieldData, valueString))
                                {
                                    bHitsCustomFields = true;
                                }

                                PropertyInfo info = typeof(IECOMContact4).GetProperty(key);
                                if (info != null && WildcardCompare(info.GetValue(contact, null) as string, valueString))
                                {
                                    bHitsCustomFields = true;
                                }
                            }

                        }
                    }
                    if (!bHitsCustomFields)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method compares a find option phone search pattern with a given contact 
        /// </summary>
        /// <param name="contact">The contact that contains the fields</param>
        /// <param name="findOptions">teh find options that contain the pattern</param>
        /// <returns>True if the search matches and false if not</returns>
        public static bool DoPhoneSearch(IECOMContact4 contact, IFindOptions4 findOptions)
        {
            int ulNumCompanyChars = (findOptions.Flags & ENDBF_COMPANYSEARCH) > 0 ? 4 : 0;
            if (MultifieldPhoneCompare(findOptions.PhoneNo, ulNumCompanyChars, LocationManager.FormatNumberSuperCanonic,
                contact.PhoneMobile,
                contact.PhoneHome,
                contact.PhoneHome2,
                contact.PhoneBusiness,
                contact.PhoneBusiness2,
                contact.OtherTelephoneNumber,
                contact.PagerTelephoneNumber,
                contact.RadioTelephoneNumber,
                contact.AssistantTelephoneNumber,
                contact.CarTelephoneNumber,
                contact.CallbackTelephoneNumber,
                contact.CompanyMainTelephoneNumber,
                contact.FaxBusiness,
                contact.FaxHome,
                contact.ISDNTelephoneNumber,
                contact.PrimaryTelephoneNumber,
                contact.TTYTTDTelephoneNumber))
                return true;
            else
                return false;
        }

    }
}

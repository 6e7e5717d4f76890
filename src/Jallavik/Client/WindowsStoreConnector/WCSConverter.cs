/*
 * Extension methods convert contacts and mail between the Windows contact and email types and the
 * application's COM contact and mail objects. FromWinContact reads a Windows Contact into a new
 * COMContact; it blocks until any contact picture has been read into the COMContact's binary photo
 * field. ToWinContact goes the other way, creating Windows entries only for non-empty COM fields
 * and formatting phone numbers for display. ToEmail turns a COM mail into an EmailMessage by
 * splitting its semicolon-separated recipient lists. No state is shared between the methods except
 * the static logger, which only ToWinContact writes to.
 */
using NLog;
using System;
using System.Linq;
using ECtiClientLib;
using Windows.ApplicationModel.Contacts;
using Jallavik.Client.DatabaseAddinCommons;
using Windows.ApplicationModel.Email;
using Windows.Storage.Streams;
using System.Threading.Tasks;

namespace Jallavik.Client.WindowsStoreConnector
{
    static class WCSConverter
    {
        /// <summary>
        /// Logs phone conversion failures in ToWinContact; FromWinContact and ToEmail do not log.
        /// </summary>
        private static Logger _log = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Builds a new COMContact from a Windows contact. Where a Windows collection can hold
        /// several entries of one kind, later entries overwrite earlier ones. The call does not
        /// return until any display picture has been read, so it can block on picture I/O.
        /// </summary>
        public static DatabaseAddinCommons.COMContact FromWinContact(this Contact winContact)
        {
            DatabaseAddinCommons.COMContact output = new DatabaseAddinCommons.COMContact();
            // Id and ContactListId go into the entry and store ids, and the fixed database id and
            // name tag the record as coming from this connector.
            output.EntryID = winContact.Id;
            output.EntryIDStore = winContact.ContactListId;
            output.EntryIDDB = Statics.DB_ID;
            output.DatabaseName = Translations.IDS_WCS_DATABASENAME;

            output.FirstName = winContact.FirstName;
            output.LastName = winContact.LastName;


            output.DisplayName = winContact.DisplayName;
            // A non-empty override replaces the display name. For example, DisplayName "Ann Lee"
            // with override "Boss" yields "Boss"; a null or empty override keeps "Ann Lee".
            if (!string.IsNullOrEmpty(winContact.DisplayNameOverride))
            {
                output.DisplayName = winContact.DisplayNameOverride;
            }
            // Only the first three addresses are mapped, in collection order, to EMail, EMail2 and
            // EMail3; a fourth or later address is dropped.
            if (winContact.Emails.Count > 0)
            {
                output.EMail = winContact.Emails[0].Address;
            }
            if (winContact.Emails.Count > 1)
            {
                output.EMail2 = winContact.Emails[1].Address;
            }
            if (winContact.Emails.Count > 2)
            {
                output.EMail3 = winContact.Emails[2].Address;
            }

            // Each Home, Work or Other address overwrites all five fields of its target group, so
            // with two Home addresses the second wins. Addresses of any other kind are ignored.
            foreach (ContactAddress contactAddress in winContact.Addresses)
            {

                if (contactAddress.Kind == ContactAddressKind.Home)
                {
                    output.PrivateAddressCity = contactAddress.Locality;
                    output.PrivateAddressCountry = contactAddress.Country;
                    output.PrivateAddressPostalCode = contactAddress.PostalCode;
                    output.PrivateAddressState = contactAddress.Region;
                    output.PrivateAddressStreet = contactAddress.StreetAddress;
                }
                else if (contactAddress.Kind == ContactAddressKind.Work)
                {
                    output.BusinessAddressCity = contactAddress.Locality;
                    output.BusinessAddressCountry = contactAddress.Country;
                    output.BusinessAddressPostalCode = contactAddress.PostalCode;
                    output.BusinessAddressState = contactAddress.Region;
                    output.BusinessAddressStreet = contactAddress.StreetAddress;
                }
                else if (contactAddress.Kind == ContactAddressKind.Other)
                {
                    output.OtherAddressCity = contactAddress.Locality;
                    output.OtherAddressCountry = contactAddress.Country;
                    output.OtherAddressPostalCode = contactAddress.PostalCode;
                    output.OtherAddressState = contactAddress.Region;
                    output.OtherAddressStreet = contactAddress.StreetAddress;
                }
            }

            if (winContact.JobInfo.Count > 0)
            {
                // Company and Department are searched independently for the first non-empty value,
                // so they can come from different entries. For example, entries {Company "",
                // Department "Sales"} and {Company "A", Department ""} give Company "A" and
                // Department "Sales". If no entry has a value, the result is null.
                output.Company = winContact.JobInfo.Select(x => x.CompanyName).FirstOrDefault(x => !string.IsNullOrEmpty(x));
                output.Department = winContact.JobInfo.Select(x => x.Department).FirstOrDefault(x => !string.IsNullOrEmpty(x));
            }


            // Each listed kind maps to one field, and a later phone of the same kind overwrites
            // the earlier number. Kinds without a case fall to default and are not copied.
            foreach (ContactPhone phone in winContact.Phones)
            {
                switch (phone.Kind)
                {
                    case ContactPhoneKind.Home:
                        output.PhoneHome = phone.Number;
                        break;
                    case ContactPhoneKind.Mobile:
                        output.PhoneMobile = phone.Number;
                        break;
                    case ContactPhoneKind.Work:
                        output.PhoneBusiness = phone.Number;
                        break;
                    case ContactPhoneKind.Other:
                        output.OtherTelephoneNumber = phone.Number;
                        break;
                    case ContactPhoneKind.Pager:
                        output.PagerTelephoneNumber = phone.Number;
                        break;
                    case ContactPhoneKind.BusinessFax:
                        output.FaxBusiness = phone.Number;
                        break;
                    case ContactPhoneKind.HomeFax:
                        output.FaxHome = phone.Number;
                        break;
                    case ContactPhoneKind.Company:
                        output.CompanyMainTelephoneNumber = phone.Number;
                        break;
                    case ContactPhoneKind.Assistant:
                        output.AssistantTelephoneNumber = phone.Number;
                        break;
                    case ContactPhoneKind.Radio:
                        output.RadioTelephoneNumber = phone.Number;
                        break;
                    default:
                        break;
                }
            }

            // The link is a ms-people: URI whose ContactId query value is the contact id passed
            // through Uri.EscapeUriString.
            output.DirectWebLink = "ms-people:viewcontact?ContactId=" + Uri.EscapeUriString(winContact.Id);

            // Only the first website is used, and only when its Uri is set. The Websites
            // collection is read again on the next line rather than cached.
            if (winContact.Websites != null && winContact.Websites.Count > 0 &&
             winContact.Websites.FirstOrDefault().Uri != null)
            {
                output.WebPageURL = winContact.Websites.FirstOrDefault().Uri.ToString();
            }

            if (winContact.SourceDisplayPicture != null)
            {
                // The picture is read on a thread-pool task, and the task is handed to the
                // COMContact before the Wait below.
                output.SetPictureLoadingTask(Task.Run(async () =>
                {
                    using (IRandomAccessStreamWithContentType s = await winContact.SourceDisplayPicture.OpenReadAsync())
                    using (DataReader reader = new DataReader(s.GetInputStreamAt(0)))
                    {
                        // The reader is asked to load the whole stream, with its size cast to
                        // uint. The buffer is sized by the bytes actually loaded, so ReadBytes
                        // copies exactly that many.
                        uint bytesRead = await reader.LoadAsync((uint)s.Size);
                        byte[] bytes = new byte[bytesRead];
                        reader.ReadBytes(bytes);
                        // The raw picture bytes are stored unchanged under the "jpegPhoto" binary
                        // field.
                        output.SetBinaryFieldValue("jpegPhoto", bytes);
                    }
                }));

                // Waiting here makes the photo present when the method returns. A failure in the
                // task surfaces from Wait as an AggregateException, so it reaches the caller
                // instead of the contact being returned.
                output.GetPictureLoadingTask().Wait();
            }

            return output;
        }

        /// <summary>
        /// Builds a new Windows contact from a COM contact. The COM DisplayName is written to
        /// DisplayNameOverride. Email, job, address and phone entries are added only for non-empty
        /// source values, so an empty COM contact yields a contact with empty collections.
        /// </summary>
        public static Contact ToWinContact(this IECOMContact4 comContact)
        {
            Contact outputContact = new Contact();
            outputContact.FirstName = comContact.FirstName;
            outputContact.LastName = comContact.LastName;
            outputContact.DisplayNameOverride = comContact.DisplayName;
            // Emails are added in EMail, EMail2, EMail3 order. A blank EMail does not stop EMail2
            // from being added; it simply becomes the first entry.
            if (!string.IsNullOrEmpty(comContact.EMail))
            {
                outputContact.Emails.Add(new ContactEmail() { Address = comContact.EMail });
            }
            if (!string.IsNullOrEmpty(comContact.EMail2))
            {
                outputContact.Emails.Add(new ContactEmail() { Address = comContact.EMail2 });
            }
            if (!string.IsNullOrEmpty(comContact.EMail3))
            {
                outputContact.Emails.Add(new ContactEmail() { Address = comContact.EMail3 });
            }

            // A single job entry is created when either value is present, and the other value is
            // copied as it is, possibly null or empty.
            if (!string.IsNullOrEmpty(comContact.Department) || !string.IsNullOrEmpty(comContact.Company))
            {
                outputContact.JobInfo.Add(new ContactJobInfo() { Department = comContact.Department, CompanyName = comContact.Company });
            }

            // An address is added only if at least one of its five parts is non-empty. The Home,
            // Other and Work addresses are appended in that order.
            if (new string[] { comContact.PrivateAddressCity, comContact.PrivateAddressCountry, comContact.PrivateAddressPostalCode, comContact.PrivateAddressState, comContact.PrivateAddressStreet }
                .Any(x => !string.IsNullOrEmpty(x)))
            {
                outputContact.Addresses.Add(new ContactAddress()
                {
                    Kind = ContactAddressKind.Home,
                    Locality = comContact.PrivateAddressCity,
                    Country = comContact.PrivateAddressCountry,
                    PostalCode = comContact.PrivateAddressPostalCode,
                    Region = comContact.PrivateAddressState,
                    StreetAddress = comContact.PrivateAddressStreet
                });
            }

            if (new string[] { comContact.OtherAddressCity, comContact.OtherAddressCountry, comContact.OtherAddressPostalCode, comContact.OtherAddressState, comContact.OtherAddressStreet }
                .Any(x => !string.IsNullOrEmpty(x)))
            {
                outputContact.Addresses.Add(new ContactAddress()
                {
                    Kind = ContactAddressKind.Other,
                    Locality = comContact.OtherAddressCity,
                    Country = comContact.OtherAddressCountry,
                    PostalCode = comContact.OtherAddressPostalCode,
                    Region = comContact.OtherAddressState,
                    StreetAddress = comContact.OtherAddressStreet
                });
            }

            if (new string[] { comContact.BusinessAddressCity, comContact.BusinessAddressCountry, comContact.BusinessAddressPostalCode, comContact.BusinessAddressState, comContact.BusinessAddressStreet }
                .Any(x => !string.IsNullOrEmpty(x)))
            {
                outputContact.Addresses.Add(new ContactAddress()
                {
                    Kind = ContactAddressKind.Work,
                    Locality = comContact.BusinessAddressCity,
                    Country = comContact.BusinessAddressCountry,
                    PostalCode = comContact.BusinessAddressPostalCode,
                    Region = comContact.BusinessAddressState,
                    StreetAddress = comContact.BusinessAddressStreet
                });
            }
            // Every number is passed through FormatNumberToDisplay before it is stored. If any
            // call throws, the numbers already added stay, the remaining ones are skipped, and the
            // contact is still returned.
            try
            {
                if (!string.IsNullOrEmpty(comContact.PhoneBusiness))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Work, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.PhoneBusiness) });
                }
                if (!string.IsNullOrEmpty(comContact.PhoneHome))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Home, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.PhoneHome) });
                }
                if (!string.IsNullOrEmpty(comContact.PhoneMobile))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Mobile, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.PhoneMobile) });
                }
                if (!string.IsNullOrEmpty(comContact.FaxHome))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.HomeFax, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.FaxHome) });
                }
                if (!string.IsNullOrEmpty(comContact.FaxBusiness))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.BusinessFax, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.FaxBusiness) });
                }
                if (!string.IsNullOrEmpty(comContact.RadioTelephoneNumber))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Radio, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.RadioTelephoneNumber) });
                }
                if (!string.IsNullOrEmpty(comContact.PagerTelephoneNumber))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Pager, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.PagerTelephoneNumber) });
                }
                if (!string.IsNullOrEmpty(comContact.AssistantTelephoneNumber))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Assistant, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.AssistantTelephoneNumber) });
                }
                if (!string.IsNullOrEmpty(comContact.OtherTelephoneNumber))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Other, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.OtherTelephoneNumber) });
                }
                if (!string.IsNullOrEmpty(comContact.CompanyMainTelephoneNumber))
                {
                    outputContact.Phones.Add(new ContactPhone() { Kind = ContactPhoneKind.Company, Number = DatabaseAddinCommons.LocationManager.FormatNumberToDisplay(comContact.CompanyMainTelephoneNumber) });
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack or the number that
                // failed.
                _log.Error("Error converting numbers: " + ex.Message);
            }

            return outputContact;
        }

        /// <summary>
        /// Copies the subject and the HTML body into a new EmailMessage, then fills To, CC and Bcc
        /// from the COM recipient strings.
        /// </summary>
        public static EmailMessage ToEmail(this IECOMMail comMail)
        {
            EmailMessage outputEmail = new EmailMessage();
            outputEmail.Subject = comMail.Subject;
            outputEmail.Body = comMail.BodyHTML;

            // Recipient strings are split on ';' and empty pieces are dropped. For example,
            // "a@x;;b@x;" gives two recipients. Pieces are not trimmed, so "a@x; b@x" yields "
            // b@x" with a leading space.
            foreach (EmailRecipient recipient in comMail.GetRecipients().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => new EmailRecipient(x)))
            {
                outputEmail.To.Add(recipient);
            }

            // The CC list is parsed with the same split rules as To.
            foreach (EmailRecipient recipient in comMail.GetRecipientsCc().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => new EmailRecipient(x)))
            {
                outputEmail.CC.Add(recipient);
            }
            // The Bcc list is parsed with the same split rules as To.
            foreach (EmailRecipient recipient in comMail.GetRecipientsBcc().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => new EmailRecipient(x)))
            {
                outputEmail.Bcc.Add(recipient);
            }

            return outputEmail;
        }
    }
}

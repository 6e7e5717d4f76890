// Stand-in for the data classes of the Google People API client library (see PeopleServiceService.cs).
using System.Collections.Generic;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.PeopleService.v1.Data
{
    public abstract class Schema : IDirectResponseSchema
    {
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    public class FieldMetadata
    {
        [JsonProperty("primary")]
        public virtual bool? Primary { get; set; }

        [JsonProperty("sourcePrimary")]
        public virtual bool? SourcePrimary { get; set; }
    }

    public abstract class Field : Schema
    {
        [JsonProperty("metadata")]
        public virtual FieldMetadata Metadata { get; set; }

        [JsonProperty("type")]
        public virtual string Type { get; set; }
    }

    public class Person : Schema
    {
        [JsonProperty("resourceName")]
        public virtual string ResourceName { get; set; }

        [JsonProperty("names")]
        public virtual IList<Name> Names { get; set; }

        [JsonProperty("emailAddresses")]
        public virtual IList<EmailAddress> EmailAddresses { get; set; }

        [JsonProperty("organizations")]
        public virtual IList<Organization> Organizations { get; set; }

        [JsonProperty("phoneNumbers")]
        public virtual IList<PhoneNumber> PhoneNumbers { get; set; }

        [JsonProperty("photos")]
        public virtual IList<Photo> Photos { get; set; }

        [JsonProperty("addresses")]
        public virtual IList<Address> Addresses { get; set; }

        [JsonProperty("imClients")]
        public virtual IList<ImClient> ImClients { get; set; }

        [JsonProperty("urls")]
        public virtual IList<Url> Urls { get; set; }

        [JsonProperty("sipAddresses")]
        public virtual IList<SipAddress> SipAddresses { get; set; }
    }

    public class Name : Field
    {
        [JsonProperty("displayName")]
        public virtual string DisplayName { get; set; }

        [JsonProperty("givenName")]
        public virtual string GivenName { get; set; }

        [JsonProperty("familyName")]
        public virtual string FamilyName { get; set; }
    }

    public class EmailAddress : Field
    {
        [JsonProperty("value")]
        public virtual string Value { get; set; }
    }

    public class Organization : Field
    {
        [JsonProperty("name")]
        public virtual string Name { get; set; }

        [JsonProperty("title")]
        public virtual string Title { get; set; }

        [JsonProperty("department")]
        public virtual string Department { get; set; }
    }

    public class PhoneNumber : Field
    {
        [JsonProperty("value")]
        public virtual string Value { get; set; }
    }

    public class Photo : Field
    {
        [JsonProperty("url")]
        public virtual string Url { get; set; }
    }

    public class Address : Field
    {
        [JsonProperty("streetAddress")]
        public virtual string StreetAddress { get; set; }

        [JsonProperty("city")]
        public virtual string City { get; set; }

        [JsonProperty("region")]
        public virtual string Region { get; set; }

        [JsonProperty("postalCode")]
        public virtual string PostalCode { get; set; }

        [JsonProperty("country")]
        public virtual string Country { get; set; }
    }

    public class ImClient : Field
    {
        [JsonProperty("username")]
        public virtual string Username { get; set; }
    }

    public class Url : Field
    {
        [JsonProperty("value")]
        public virtual string Value { get; set; }
    }

    public class SipAddress : Field
    {
        [JsonProperty("value")]
        public virtual string Value { get; set; }
    }

    public class ContactGroup : Schema
    {
        [JsonProperty("resourceName")]
        public virtual string ResourceName { get; set; }

        [JsonProperty("name")]
        public virtual string Name { get; set; }

        [JsonProperty("memberCount")]
        public virtual int? MemberCount { get; set; }
    }

    public class ListConnectionsResponse : Schema
    {
        [JsonProperty("connections")]
        public virtual IList<Person> Connections { get; set; }

        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        [JsonProperty("totalPeople")]
        public virtual int? TotalPeople { get; set; }
    }

    public class ListContactGroupsResponse : Schema
    {
        [JsonProperty("contactGroups")]
        public virtual IList<ContactGroup> ContactGroups { get; set; }
    }

    public class UpdateContactPhotoRequest : Schema
    {
        [JsonProperty("photoBytes")]
        public virtual string PhotoBytes { get; set; }
    }

    public class UpdateContactPhotoResponse : Schema
    {
        [JsonProperty("person")]
        public virtual Person Person { get; set; }
    }
}

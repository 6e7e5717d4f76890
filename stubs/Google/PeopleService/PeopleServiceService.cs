// Stand-in for the Google People API client library (Google.Apis.PeopleService.v1), which no
// package registry here serves: only the members that the Google add-in calls, built on the served
// Google.Apis core, so that requests, JSON and credentials go through the real client machinery.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.PeopleService.v1.Data;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.PeopleService.v1
{
    public class PeopleServiceService : BaseClientService
    {
        public PeopleServiceService(Initializer initializer) : base(initializer)
        {
            People = new PeopleResource(this);
            ContactGroups = new ContactGroupsResource(this);
        }

        public override string Name { get { return "people"; } }
        public override string BaseUri { get { return "https://people.googleapis.com/"; } }
        public override string BasePath { get { return ""; } }
        public override string BatchUri { get { return "https://people.googleapis.com/batch"; } }
        public override string BatchPath { get { return "batch"; } }
        public override IList<string> Features { get { return new string[0]; } }

        public virtual PeopleResource People { get; }
        public virtual ContactGroupsResource ContactGroups { get; }

        public class Scope
        {
            public static string Contacts = "https://www.googleapis.com/auth/contacts";
            public static string UserinfoEmail = "https://www.googleapis.com/auth/userinfo.email";
            public static string UserinfoProfile = "https://www.googleapis.com/auth/userinfo.profile";
        }
    }

    /// <summary>A request of this service: its method, path, parameters and body.</summary>
    public abstract class PeopleServiceBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        readonly string _method, _httpMethod, _path;
        readonly object _body;

        protected PeopleServiceBaseServiceRequest(IClientService service, string method, string httpMethod, string path, object body = null) : base(service)
        {
            _method = method;
            _httpMethod = httpMethod;
            _path = path;
            _body = body;
            InitParameters();
        }

        public override string MethodName { get { return _method; } }
        public override string HttpMethod { get { return _httpMethod; } }
        public override string RestPath { get { return _path; } }

        protected override object GetBody()
        {
            return _body;
        }

        protected void AddParameter(string name, string type, bool required = false)
        {
            RequestParameters.Add(name, new Parameter { Name = name, IsRequired = required, ParameterType = type });
        }
    }

    public class PeopleResource
    {
        readonly IClientService _service;

        public PeopleResource(IClientService service)
        {
            _service = service;
            Connections = new ConnectionsResource(service);
        }

        public virtual ConnectionsResource Connections { get; }

        public virtual GetRequest Get(string resourceName)
        {
            return new GetRequest(_service, resourceName);
        }

        public virtual CreateContactRequest CreateContact(Person body)
        {
            return new CreateContactRequest(_service, body);
        }

        public virtual UpdateContactPhotoRequest UpdateContactPhoto(Data.UpdateContactPhotoRequest body, string resourceName)
        {
            return new UpdateContactPhotoRequest(_service, body, resourceName);
        }

        public class GetRequest : PeopleServiceBaseServiceRequest<Person>
        {
            public GetRequest(IClientService service, string resourceName) : base(service, "get", "GET", "v1/{+resourceName}")
            {
                ResourceName = resourceName;
                AddParameter("resourceName", "path", true);
                AddParameter("personFields", "query");
            }

            [RequestParameter("resourceName", RequestParameterType.Path)]
            public virtual string ResourceName { get; private set; }

            [RequestParameter("personFields", RequestParameterType.Query)]
            public virtual object PersonFields { get; set; }
        }

        public class CreateContactRequest : PeopleServiceBaseServiceRequest<Person>
        {
            public CreateContactRequest(IClientService service, Person body) : base(service, "createContact", "POST", "v1/people:createContact", body)
            {
            }
        }

        public class UpdateContactPhotoRequest : PeopleServiceBaseServiceRequest<UpdateContactPhotoResponse>
        {
            public UpdateContactPhotoRequest(IClientService service, Data.UpdateContactPhotoRequest body, string resourceName) : base(service, "updateContactPhoto", "PATCH", "v1/{+resourceName}:updateContactPhoto", body)
            {
                ResourceName = resourceName;
                AddParameter("resourceName", "path", true);
            }

            [RequestParameter("resourceName", RequestParameterType.Path)]
            public virtual string ResourceName { get; private set; }
        }

        public class ConnectionsResource
        {
            readonly IClientService _service;

            public ConnectionsResource(IClientService service)
            {
                _service = service;
            }

            public virtual ListRequest List(string resourceName)
            {
                return new ListRequest(_service, resourceName);
            }

            public class ListRequest : PeopleServiceBaseServiceRequest<ListConnectionsResponse>
            {
                public ListRequest(IClientService service, string resourceName) : base(service, "list", "GET", "v1/{+resourceName}/connections")
                {
                    ResourceName = resourceName;
                    AddParameter("resourceName", "path", true);
                    AddParameter("personFields", "query");
                    AddParameter("pageSize", "query");
                    AddParameter("pageToken", "query");
                }

                [RequestParameter("resourceName", RequestParameterType.Path)]
                public virtual string ResourceName { get; private set; }

                [RequestParameter("personFields", RequestParameterType.Query)]
                public virtual object PersonFields { get; set; }

                [RequestParameter("pageSize", RequestParameterType.Query)]
                public virtual int? PageSize { get; set; }

                [RequestParameter("pageToken", RequestParameterType.Query)]
                public virtual string PageToken { get; set; }
            }
        }
    }

    public class ContactGroupsResource
    {
        readonly IClientService _service;

        public ContactGroupsResource(IClientService service)
        {
            _service = service;
        }

        public virtual ListRequest List()
        {
            return new ListRequest(_service);
        }

        public class ListRequest : PeopleServiceBaseServiceRequest<ListContactGroupsResponse>
        {
            public ListRequest(IClientService service) : base(service, "list", "GET", "v1/contactGroups")
            {
            }
        }
    }
}

// Stands in for ServiceStack v3 (ServiceStack.ServiceHost: RouteAttribute, ApiAttribute,
// ApiMemberAttribute, IReturn<T>), which no registry serves. Only the members the WCS service
// model uses; the client posts to json/syncreply and does not read the routes.
using System;

namespace ServiceStack.ServiceHost
{
    /// <summary>A REST path and verb a request DTO is served under.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path, string verbs)
        {
            Path = path;
            Verbs = verbs;
        }

        public string Path { get; set; }
        public string Verbs { get; set; }
    }

    /// <summary>Describes a service for the API documentation.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ApiAttribute : Attribute
    {
        public ApiAttribute() { }

        public ApiAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; set; }
    }

    /// <summary>Describes one request property for the API documentation.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ApiMemberAttribute : Attribute
    {
        public string Name { get; set; }
        public string ParameterType { get; set; }
        public string DataType { get; set; }
        public bool IsRequired { get; set; }
        public string Description { get; set; }
    }

    /// <summary>Marks a request DTO with the response type the service answers it with.</summary>
    public interface IReturn<T> { }
}

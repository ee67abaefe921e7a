// Stands in for ServiceStack v3's JsonDateHandler (ServiceStack.Text), which the served
// ServiceStack.Text renamed to DateHandler; the old name hands on to the new one.
namespace ServiceStack.Text
{
    public static class JsonDateHandler
    {
        public const DateHandler ISO8601 = DateHandler.ISO8601;
    }
}

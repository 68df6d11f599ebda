// A stand-in of the New Relic agent: the API entry point that TracingNamespace calls by reflection.
namespace NewRelic.Api.Agent
{
    public static class NewRelic
    {
        public static object GetAgent()
        {
            return global::NewRelic.Agent.Core.Agent.Instance;
        }
    }
}

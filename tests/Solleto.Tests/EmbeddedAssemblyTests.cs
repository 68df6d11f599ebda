using HarmonyLib;
using Xunit;

namespace Solleto.Tests
{
    public class EmbeddedAssemblyTests
    {
        // The build embeds the SDK's dependencies in Solleto.dll, so the resolve hook that
        // API.StartWithExceptions installs can hand them out when the application does not carry them.
        [Fact]
        public void TheDependenciesAreEmbeddedAndResolvedByTheirFullName()
        {
            EmbeddedAssembly.LoadAll();
            Assert.NotNull(EmbeddedAssembly.Get(typeof(Google.Protobuf.IMessage).Assembly.FullName));
            Assert.NotNull(EmbeddedAssembly.Get(typeof(Harmony).Assembly.FullName));
            Assert.Null(EmbeddedAssembly.Get("Google.Protobuf"));
        }
    }
}

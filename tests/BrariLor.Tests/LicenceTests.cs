using BrariLor.Assemblies;
using BrariLor.Components.Elements;
using Xunit;

namespace BrariLor.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void LoadingThePlugInRunsTheLicenceCheckAndItRefuses()
        {
            Host.Start();
            var component = new CityComponent();

            Assert.Equal("City", component.Name);
            Assert.False(AssemblyGlobals.IsValid);
            Assert.StartsWith("SOMETHING IS WRONG WITH YOUR LICENSE.", AssemblyGlobals.Message);
        }
    }
}

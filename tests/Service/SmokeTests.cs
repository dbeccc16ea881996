using System.Linq;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    [Collection("EService")]
    public class SmokeTests
    {
        private readonly EServiceFixture fixture;
        public SmokeTests(EServiceFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void ValidateUser()
        {
            var proxy = new EServiceProxy.EServiceProxy();
            var response = proxy.ValidateUser(fixture.Connect(), fixture.CreateContext().GetServiceCredentials());
            Assert.True(response.Valid);
        }
    }
}

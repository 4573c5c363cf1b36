using Xunit;

namespace LayersApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void QuickStartOpensTheLayersNearby()
        {
            var phone = TestPhone.Start();
            Assert.Contains("== HomePage ==", phone.Screen);
            var screen = phone.Do("tap \"Discover\"");
            Assert.Contains("LayersPage", screen);
            Assert.Contains("Historisch De Bilt", screen);
            Assert.DoesNotContain("Stadswandeling Groningen", screen);
        }
    }
}

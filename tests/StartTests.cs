/*
 * Checks a first launch on a new save. The title greets the player, plays its sound and posts the
 * profile to the server. About 4.5 seconds in, home shows full energy and a zero balance.
 */
using Xunit;
using static Tests.HostRun;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleGreetsThenHomeShowsFullEnergyAndBalance()
        {
            string output = Run("wait 1\nscreen\nwait 3.5\nscreen\n");
            var screens = Screens(output);
            Assert.Contains("AppStage: titlesScreen", screens[0]);
            Assert.Contains("greetingText \"Hi, I am Kat!\"", screens[0]);
            Assert.Contains("sound: Hi_Kat", output);
            // The profile POST must carry a timestamp, a 32-digit lowercase hex device id and an
            // amount of 0.
            Assert.Matches("server: POST /profile \\{\"RequestTime\":\"\\d{4}-\\d\\d-\\d\\d \\d\\d-\\d\\d-\\d\\d\",\"DeviceID\":\"[0-9a-f]{32}\",\"LymAmount\":0\\}", output);
            Assert.Contains("AppStage: homeView", screens[1]);
            Assert.Contains("homeViewEnergyCount \"3\"", screens[1]);
            Assert.Contains("homeViewEnergyTimeFull \"Full\"", screens[1]);
            Assert.Contains("homeViewBalance \"0\"", screens[1]);
        }
    }
}

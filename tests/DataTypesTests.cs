/*
 * Checks ClientVersion ordering and parsing, the static CommonServiceFactory registry, and when a
 * tournament DTO counts as finalized. The registry test unregisters in a finally block, so a
 * failed assertion leaves no service behind for other tests.
 */
using System;
using TorneVik.Common;
using Xunit;

namespace Dice.Tests
{
    public class DataTypesTests
    {
        [Fact]
        public void ClientVersionComparesPartByPart()
        {
            Assert.True(new ClientVersion("4.26.4") >= new ClientVersion(4, 24));
            Assert.True(new ClientVersion("4.26.4") > new ClientVersion(4, 9, 9));
            // Parts compare as numbers, not text: 9 is below 10, so 4.9 is the smaller version
            // even though "4.9" sorts after "4.10" as a string.
            Assert.True(new ClientVersion("4.9") < new ClientVersion("4.10"));
            // A missing part counts as zero, and text after a hyphen in the last part is expected
            // to be dropped, so 5.0.0-beta equals 5.0.
            Assert.True(new ClientVersion("4.26") == new ClientVersion(4, 26, 0));
            Assert.True(new ClientVersion("5.0.0-beta") == new ClientVersion(5, 0));
            Assert.False(new ClientVersion(99, 99) <= new ClientVersion("4.26.4"));
            Assert.Equal("4.26.4", new ClientVersion(4, 26, 4).VersionString);
        }

        private class RegisteredService { }

        private class UnregisteredService { }

        [Fact]
        public void CommonServiceFactoryFindsOnlyRegisteredServices()
        {
            var service = new RegisteredService();
            CommonServiceFactory.Register(service);
            try
            {
                Assert.Same(service, CommonServiceFactory.GetService<RegisteredService>());
                Assert.True(CommonServiceFactory.ServiceExists<RegisteredService>());
                Assert.Null(CommonServiceFactory.GetService<UnregisteredService>());
                Assert.False(CommonServiceFactory.ServiceExists<UnregisteredService>());
            }
            finally
            {
                CommonServiceFactory.Unregister<RegisteredService>();
            }
            Assert.Null(CommonServiceFactory.GetService<RegisteredService>());
        }

        [Fact]
        public void TournamentDtoIsFinalizedOnlyWhenFetchedAfterItsEnd()
        {
            var end = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var dto = new ClientTournamentDto { TournamentMetadata = new TournamentMetadataModel { End = end } };
            // An update an hour before End leaves it open and one an hour after finalizes it, so
            // the check compares the last update time with End.
            dto.SetLastUpdate(end.AddHours(-1));
            Assert.False(dto.IsFinalized());
            dto.SetLastUpdate(end.AddHours(1));
            Assert.True(dto.IsFinalized());
        }
    }
}

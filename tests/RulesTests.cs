using System.IO;
using System.Text.Json;
using Xunit;

// Mono's Windows Forms is not thread-safe: tests that create controls must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyteTo.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData("1.0.6", true, true)]
        [InlineData("1.1.14", true, false)]
        [InlineData("1.1.13", false, false)]
        [InlineData("FW1.1.14", false, false)]
        public void FirmwareProfileSupportsOnly106AndFrom1114(string version, bool supported, bool uses106)
        {
            var profile = FirmwareCompatibilityProfile.Find(version);
            Assert.Equal(supported, profile != null);
            if (profile != null) Assert.Equal(uses106, profile.UsesFirmware106Configuration);
        }

        [Theory]
        [InlineData("1.0.1", "1.0.0", true)]
        [InlineData("1.0.0", "1.0.0", false)]
        [InlineData("junk", "1.0.0", false)]
        public void UpdateCheckerComparesVersions(string latest, string current, bool newer)
        {
            Assert.Equal(newer, UpdateChecker.IsNewerVersion(latest, current));
        }
    }
}

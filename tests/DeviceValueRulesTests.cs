using System;
using System.Text.Json;
using Xunit;

namespace CyteTo.Tests
{
    /// <summary>How device values are read: firmware versions and JSON numbers.</summary>
    public class DeviceValueRulesTests
    {
        [Theory]
        [InlineData("v2.1", "2.1.0.0")]
        [InlineData(" FW 2.2.0 ", "2.2.0.0")]
        [InlineData("2.1.0.3", "2.1.0.3")]
        [InlineData("2", null)]
        [InlineData(null, null)]
        public void VersionsCompareWithPrefixesAndMissingPartsAsZero(string text, string expected)
        {
            Assert.Equal(expected != null, Form1.TryParseComparableVersion(text, out Version version));
            Assert.Equal(expected, version?.ToString());
        }

        [Theory]
        [InlineData("1.5", true, 1.5)]
        [InlineData("\" -2.5e1 \"", true, -25.0)]
        [InlineData("\"1,5\"", false, 0.0)]
        [InlineData("\"NaN\"", false, 0.0)]
        [InlineData("true", false, 0.0)]
        public void JsonValuesConvertFromNumbersAndNumericStringsOnly(string json, bool converts, double expected)
        {
            using (var document = JsonDocument.Parse(json))
            {
                Assert.Equal(converts, Form1.TryConvertJsonValueToDouble(document.RootElement, out double value));
                Assert.Equal(expected, value);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using ESP32SerialUpload;
using Xunit;

namespace CyteTo.Tests
{
    public class FirmwareUpdateTests
    {
        /// <summary>An app image with the given segments, its checksum byte and no SHA-256.</summary>
        internal static byte[] Image(params byte[][] segments)
        {
            var image = new List<byte> { 0xE9, (byte)segments.Length };
            image.AddRange(new byte[22]);
            byte sum = 0xEF;
            foreach (byte[] data in segments)
            {
                image.AddRange(BitConverter.GetBytes(0x3F400020));
                image.AddRange(BitConverter.GetBytes(data.Length));
                image.AddRange(data);
                foreach (byte b in data) sum ^= b;
            }
            while (image.Count % 16 != 15) image.Add(0);
            image.Add(sum);
            return image.ToArray();
        }

        [Fact]
        public void FramesEscapeC0AndDbAndPacketsCarryTheDataChecksum()
        {
            byte[] packet = { 0x01, 0xC0, 0x02, 0xDB };
            byte[] frame = Esp32RomLoader.SlipEncode(packet);
            Assert.Equal(new byte[] { 0xC0, 0x01, 0xDB, 0xDC, 0x02, 0xDB, 0xDD, 0xC0 }, frame);
            Assert.Equal(packet, Esp32RomLoader.SlipDecode(frame.Skip(1).Take(frame.Length - 2).ToArray()));

            byte[] data = { 0x01, 0x02, 0xC0 };
            uint checksum = Esp32RomLoader.Checksum(data, 0, data.Length);
            Assert.Equal(0xEFu ^ 0x01 ^ 0x02 ^ 0xC0, checksum);
            Assert.Equal(new byte[] { 0x00, 0x03, 0x03, 0x00, (byte)checksum, 0, 0, 0, 0x01, 0x02, 0xC0 },
                Esp32RomLoader.Packet(Esp32RomLoader.FlashData, data, checksum));
        }

        [Fact]
        public void ResponsesCountOnlyForTheirCommandAndReportTheRomStatus()
        {
            byte[] ok = { 0x01, 0x08, 0x04, 0x00, 0, 0, 0, 0, 0x00, 0x00, 0, 0 };
            byte[] failed = { 0x01, 0x03, 0x04, 0x00, 0, 0, 0, 0, 0x01, 0x07, 0, 0 };
            Assert.True(Esp32RomLoader.ParseResponse(ok, Esp32RomLoader.Sync, out _));
            Assert.Null(Esp32RomLoader.ParseResponse(ok, Esp32RomLoader.FlashBegin, out _));
            Assert.False(Esp32RomLoader.ParseResponse(failed, Esp32RomLoader.FlashData, out byte error));
            Assert.Equal(0x07, error);
        }

        [Fact]
        public void ImageCheckRefusesGarbageAndTruncatedFiles()
        {
            byte[] image = Image(new byte[] { 1, 2, 3, 4, 5 }, new byte[40]);
            Assert.Null(Esp32RomLoader.CheckImage(image));
            Assert.NotNull(Esp32RomLoader.CheckImage(new byte[0]));
            Assert.NotNull(Esp32RomLoader.CheckImage(new byte[] { (byte)'M', (byte)'Z' }.Concat(image).ToArray()));
            Assert.NotNull(Esp32RomLoader.CheckImage(image.Take(60).ToArray()));              // cut inside a segment
            Assert.NotNull(Esp32RomLoader.CheckImage(image.Take(image.Length - 1).ToArray())); // checksum byte missing
            image[34] ^= 0xFF;
            Assert.NotNull(Esp32RomLoader.CheckImage(image));                                   // data changed
        }

        [Theory]
        [InlineData("{\"sys\":{\"reply\":\"pong\",\"FW\":\"v1.1.14\"}}", "1.1.14")]
        [InlineData("{\"sys\":{\"reply\":\"FW\",\"fw_ver\":\"1.0.6\"}}", "1.0.6")]
        [InlineData("reply FW1.1.14 build 7", "1.1.14")]
        [InlineData(null, null)]
        [InlineData("{\"sys\":{\"reply\":\"FW\",\"FW\":\"unknown\"}}", null)]
        public void PingReplyYieldsTheCleanVersion(string reply, string expected)
        {
            Assert.Equal(expected != null, Panel_FWUpdate.TryGetFirmwarePingVersion(reply, out string version));
            Assert.Equal(expected, version);
        }
    }
}

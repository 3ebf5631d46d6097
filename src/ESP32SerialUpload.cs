/*
 * Writes an application image to the logger's ESP32 through the chip's ROM serial bootloader, over
 * the same USB-UART the program talks JSON on. The bootloader is entered with the DTR/RTS lines of
 * the usual auto-reset circuit (EN low while RTS=1 and DTR=0, IO0 low while DTR=1 and RTS=0).
 * Packets are SLIP framed: a command is 00, opcode, 16-bit size, 32-bit checksum, data; a response
 * is 01, opcode, 16-bit size, 32-bit value, data ending in the ROM's 4 status bytes (0 = success).
 * All numbers are little-endian.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace ESP32SerialUpload
{
    internal sealed class Esp32RomLoader
    {
        internal const byte FlashBegin = 0x02, FlashData = 0x03, FlashEnd = 0x04, Sync = 0x08, SpiAttach = 0x0D;
        internal const int AppOffset = 0x10000, BlockSize = 0x400;

        private readonly SerialPort _port;

        private Esp32RomLoader(SerialPort port)
        {
            _port = port;
        }

        /// <summary>
        /// Flashes a checked image (see CheckImage) to the app offset and resets the chip into it.
        /// Reports the written share in percent. Throws TimeoutException or IOException on failure.
        /// </summary>
        internal static void Flash(string portName, byte[] image, Action<int> progress)
        {
            using (var port = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One))
            {
                port.WriteTimeout = 3000;
                port.Open();
                var loader = new Esp32RomLoader(port);
                loader.Connect();
                loader.Command(SpiAttach, new byte[8], 0, 3000);
                int blocks = (image.Length + BlockSize - 1) / BlockSize;
                // Erasing takes the ROM about 30 s per MiB.
                loader.Command(FlashBegin, Words(image.Length, blocks, BlockSize, AppOffset), 0,
                    3000 + (int)(image.LongLength * 30000 / 0x100000));
                for (int seq = 0; seq < blocks; seq++)
                {
                    byte[] block = new byte[BlockSize];
                    for (int i = 0; i < BlockSize; i++)
                    {
                        int at = seq * BlockSize + i;
                        block[i] = at < image.Length ? image[at] : (byte)0xFF;
                    }
                    loader.Command(FlashData, Concat(Words(BlockSize, seq, 0, 0), block), Checksum(block, 0, BlockSize), 3000);
                    progress?.Invoke((seq + 1) * 100 / blocks);
                }
                try
                {
                    loader.Command(FlashEnd, Words(0), 0, 1000);
                }
                catch (TimeoutException)
                {
                    // Flag 0 asks the ROM to reboot, which it may do before answering.
                }
                // Hard reset into the new application.
                port.DtrEnable = false;
                port.RtsEnable = true;
                Thread.Sleep(100);
                port.RtsEnable = false;
                // The chip samples IO0 while EN rises: the port is kept until then, so the
                // program's reopen (DTR set before RTS) cannot start the bootloader again.
                Thread.Sleep(100);
            }
        }

        /// <summary>Resets into the bootloader and sends SYNC until it answers (three resets at most).</summary>
        private void Connect()
        {
            byte[] sync = new byte[36];
            sync[0] = 0x07; sync[1] = 0x07; sync[2] = 0x12; sync[3] = 0x20;
            for (int i = 4; i < sync.Length; i++) sync[i] = 0x55;
            for (int attempt = 0; ; attempt++)
            {
                if (attempt % 5 == 0)
                {
                    if (attempt == 15)
                        throw new TimeoutException("The logger did not enter its bootloader.");
                    _port.DtrEnable = false;
                    _port.RtsEnable = true;   // EN low: reset
                    Thread.Sleep(100);
                    _port.DtrEnable = true;
                    _port.RtsEnable = false;  // EN released with IO0 low: download boot
                    Thread.Sleep(50);
                    _port.DtrEnable = false;
                }
                try
                {
                    Command(Sync, sync, 0, 100);
                    break;
                }
                catch (TimeoutException)
                {
                }
            }
            // The ROM answers one SYNC several times; the extra answers are read and dropped.
            try { while (true) ReadFrame(100); }
            catch (TimeoutException) { }
        }

        private uint Command(byte op, byte[] data, uint checksum, int timeoutMs)
        {
            byte[] frame = SlipEncode(Packet(op, data, checksum));
            _port.Write(frame, 0, frame.Length);
            Stopwatch wait = Stopwatch.StartNew();
            while (true)
            {
                byte[] response = ReadFrame(timeoutMs - (int)wait.ElapsedMilliseconds);
                bool? ok = ParseResponse(response, op, out byte error);
                if (ok == false)
                    throw new IOException($"The bootloader refused command 0x{op:X2} (error 0x{error:X2}).");
                if (ok == true)
                    return BitConverter.ToUInt32(response, 4);
            }
        }

        /// <summary>Reads one SLIP frame, skipping anything before its start (such as boot text).</summary>
        private byte[] ReadFrame(int timeoutMs)
        {
            Stopwatch wait = Stopwatch.StartNew();
            var body = new List<byte>();
            bool inFrame = false;
            while (true)
            {
                int left = timeoutMs - (int)wait.ElapsedMilliseconds;
                if (left <= 0)
                    throw new TimeoutException("The bootloader did not answer.");
                _port.ReadTimeout = left;
                int b = _port.ReadByte();
                if (b == 0xC0)
                {
                    if (inFrame && body.Count > 0)
                        return SlipDecode(body.ToArray());
                    inFrame = true;
                    body.Clear();
                }
                else if (inFrame)
                {
                    body.Add((byte)b);
                }
            }
        }

        internal static byte[] Packet(byte op, byte[] data, uint checksum)
        {
            return Concat(new byte[] { 0x00, op, (byte)data.Length, (byte)(data.Length >> 8) },
                BitConverter.GetBytes(checksum), data);
        }

        /// <summary>
        /// Null when the frame is not the response to op; true on success; false on a failure,
        /// with the ROM's error code.
        /// </summary>
        internal static bool? ParseResponse(byte[] frame, byte op, out byte error)
        {
            error = 0;
            if (frame.Length < 8 || frame[0] != 0x01 || frame[1] != op)
                return null;
            int size = frame[2] | frame[3] << 8;
            if (size < 4 || frame.Length < 8 + size)
                return null;
            if (frame[8 + size - 4] == 0)
                return true;
            error = frame[8 + size - 3];
            return false;
        }

        /// <summary>The data checksum: 0xEF XOR every byte.</summary>
        internal static uint Checksum(byte[] data, int offset, int count)
        {
            byte sum = 0xEF;
            for (int i = offset; i < offset + count; i++) sum ^= data[i];
            return sum;
        }

        internal static byte[] SlipEncode(byte[] packet)
        {
            var frame = new List<byte>(packet.Length + 8) { 0xC0 };
            foreach (byte b in packet)
            {
                if (b == 0xC0) { frame.Add(0xDB); frame.Add(0xDC); }
                else if (b == 0xDB) { frame.Add(0xDB); frame.Add(0xDD); }
                else frame.Add(b);
            }
            frame.Add(0xC0);
            return frame.ToArray();
        }

        /// <summary>Undoes the escaping of a frame's body (the bytes between the two 0xC0).</summary>
        internal static byte[] SlipDecode(byte[] body)
        {
            var packet = new List<byte>(body.Length);
            for (int i = 0; i < body.Length; i++)
            {
                if (body[i] == 0xDB && i + 1 < body.Length)
                    packet.Add(body[++i] == 0xDC ? (byte)0xC0 : body[i] == 0xDD ? (byte)0xDB : body[i]);
                else
                    packet.Add(body[i]);
            }
            return packet.ToArray();
        }

        /// <summary>
        /// Null for a whole ESP32 app image: magic 0xE9, a 24-byte header, its segments (8-byte
        /// header and data each), the checksum byte at the end of the next 16-byte row, and the
        /// SHA-256 when the header says it is appended. Otherwise the reason it is refused.
        /// </summary>
        internal static string CheckImage(byte[] image)
        {
            if (image == null || image.Length < 24 || image[0] != 0xE9 || image[1] == 0 || image[1] > 16)
                return "The file is not an ESP32 firmware image.";
            const string damaged = "The firmware image is truncated or damaged.";
            long pos = 24;
            uint sum = 0xEF;
            for (int segment = 0; segment < image[1]; segment++)
            {
                if (pos + 8 > image.Length)
                    return damaged;
                uint length = BitConverter.ToUInt32(image, (int)pos + 4);
                pos += 8;
                if (pos + length > image.Length)
                    return damaged;
                sum ^= Checksum(image, (int)pos, (int)length) ^ 0xEF;
                pos += length;
            }
            long checksumAt = pos | 15;
            long end = checksumAt + 1 + (image[23] == 1 ? 32 : 0);
            if (end > image.Length || image[checksumAt] != sum)
                return damaged;
            return null;
        }

        private static byte[] Words(params int[] words)
        {
            byte[] bytes = new byte[words.Length * 4];
            for (int i = 0; i < words.Length; i++)
                BitConverter.GetBytes(words[i]).CopyTo(bytes, i * 4);
            return bytes;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var all = new List<byte>();
            foreach (byte[] part in parts) all.AddRange(part);
            return all.ToArray();
        }
    }
}

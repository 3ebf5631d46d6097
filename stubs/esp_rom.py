"""Stand-in for the ESP32 ROM serial bootloader, part of the logger simulator (logger_sim.py).

It speaks the ROM loader's SLIP-framed command protocol as Espressif documents it: SYNC,
READ_REG, SPI_ATTACH, SPI_SET_PARAMS, FLASH_BEGIN, FLASH_DATA (checksum 0xEF XOR every data
byte, sequence numbers from 0) and FLASH_END; any other command gets a failed status. Responses
end with the ESP32 ROM's four status bytes (status, error, 0, 0). Written data lands in a 4 MB
flash image kept in memory, from which the simulator boots: app_version() finds the ESP-IDF app
description (esp_app_desc_t) of the app image at APP_OFFSET.
"""
import struct

FLASH_SIZE = 4 * 1024 * 1024
APP_OFFSET = 0x10000            # factory app partition of ESP-IDF's default partition table
APP_DESC_MAGIC = 0xABCD5432
SYNC_DATA = b"\x07\x07\x12\x20" + b"\x55" * 32
SYNC, READ_REG, SPI_SET_PARAMS, SPI_ATTACH = 0x08, 0x0A, 0x0B, 0x0D
FLASH_BEGIN, FLASH_DATA, FLASH_END = 0x02, 0x03, 0x04
INVALID, FAILED, BAD_CRC = 0x05, 0x06, 0x07   # ROM loader error codes
NAMES = {SYNC: "SYNC", READ_REG: "READ_REG", SPI_SET_PARAMS: "SPI_SET_PARAMS", SPI_ATTACH: "SPI_ATTACH",
         FLASH_BEGIN: "FLASH_BEGIN", FLASH_DATA: "FLASH_DATA", FLASH_END: "FLASH_END"}
REGISTERS = {0x40001000: 0x00F01D83}  # chip detection word of the ESP32


def make_image(version, size=256):
    """A minimal app image: image header, one segment whose data starts with the app description."""
    desc = struct.pack("<III", APP_DESC_MAGIC, 0, 0) + b"\0" * 4 + version.encode("ascii")[:31].ljust(32, b"\0")
    data = desc.ljust(size, b"\0")
    return bytes([0xE9, 1, 2, 0x20]) + struct.pack("<I", 0x400D0020) + b"\0" * 16 \
        + struct.pack("<II", 0x3F400020, len(data)) + data


def app_version(flash, offset=APP_OFFSET):
    """Version string of the app description at image offset 24 + 8, or None when there is none."""
    at = offset + 32
    if struct.unpack_from("<I", flash, at)[0] != APP_DESC_MAGIC:
        return None
    raw = bytes(flash[at + 16:at + 48])
    if b"\0" not in raw:
        return None
    version = raw.split(b"\0", 1)[0].decode("ascii", "replace")
    return version or None


def slip(packet):
    return b"\xc0" + packet.replace(b"\xdb", b"\xdb\xdd").replace(b"\xc0", b"\xdb\xdc") + b"\xc0"


class RomLoader:
    """One stay in the ROM loader. feed() takes raw bytes and returns the bytes to send back;
    reboot is set once FLASH_END asks for a reboot. log(text) reports each command."""

    def __init__(self, flash, log):
        self.flash, self.log = flash, log
        self.frame, self.in_frame, self.escape = bytearray(), False, False
        self.synced = self.attached = False
        self.session = None      # [offset, packets, packet size, next sequence number, bytes written]
        self.reboot = False

    def feed(self, data):
        out = b""
        for byte in data:
            if byte == 0xC0:
                if self.in_frame and self.frame:
                    out += self.packet(bytes(self.frame))
                    self.frame.clear()
                self.in_frame, self.escape = True, False
            elif not self.in_frame:
                continue        # bytes between frames (e.g. JSON text) are ignored
            elif self.escape:
                self.frame.append({0xDC: 0xC0, 0xDD: 0xDB}.get(byte, byte))
                self.escape = False
            elif byte == 0xDB:
                self.escape = True
            else:
                self.frame.append(byte)
        return out

    def packet(self, packet):
        if len(packet) < 8 or packet[0] != 0x00:
            return b""
        command, size, checksum = struct.unpack_from("<BHI", packet, 1)
        data = packet[8:]
        if command != SYNC and not self.synced:
            return b""          # the ROM answers nothing before it has synchronised
        value, error = 0, None
        if size != len(data):
            error = INVALID
        elif command == SYNC:
            if data != SYNC_DATA:
                return b""
            self.synced = True
            self.log("ROM SYNC")
            return b"".join(self.response(SYNC, 0x20120707, None) for _ in range(8))
        elif command == READ_REG and size == 4:
            value = REGISTERS.get(struct.unpack("<I", data)[0], 0)
        elif command == SPI_ATTACH and size in (4, 8):
            self.attached = True
        elif command == SPI_SET_PARAMS and size == 24:
            pass
        elif command == FLASH_BEGIN and size in (16, 20):
            error = self.flash_begin(*struct.unpack_from("<IIII", data))
        elif command == FLASH_DATA and size >= 16:
            error = self.flash_data(data, checksum)
        elif command == FLASH_END and size == 4:
            flag = struct.unpack("<I", data)[0]
            if self.session:
                self.log("ROM FLASH_END flag=%d offset=0x%x bytes=%d" % (flag, self.session[0], self.session[4]))
            self.session = None
            self.reboot = flag == 0
        else:
            error = INVALID
        if command != FLASH_DATA or error is not None:
            self.log("ROM %s %s" % (NAMES.get(command, "0x%02x" % command), "ok" if error is None else "error 0x%02x" % error))
        return self.response(command, value, error)

    def flash_begin(self, erase, packets, packet_size, offset):
        if not self.attached:
            return FAILED
        if packet_size == 0 or offset + max(erase, packets * packet_size) > FLASH_SIZE:
            return INVALID
        end = offset + erase
        self.flash[offset:end] = b"\xff" * erase
        self.session = [offset, packets, packet_size, 0, 0]
        self.log("ROM FLASH_BEGIN offset=0x%x erase=%d packets=%d size=%d" % (offset, erase, packets, packet_size))
        return None

    def flash_data(self, data, checksum):
        length, sequence = struct.unpack_from("<II", data)
        block = data[16:]
        session = self.session
        if session is None or length != len(block) or length > session[2]:
            return INVALID
        expected = 0xEF
        for byte in block:
            expected ^= byte
        if checksum != expected:
            return BAD_CRC
        if sequence != session[3] or sequence >= session[1]:
            return INVALID
        at = session[0] + sequence * session[2]
        self.flash[at:at + length] = block
        session[3] += 1
        session[4] += length
        return None

    @staticmethod
    def response(command, value, error):
        status = bytes([0, 0, 0, 0]) if error is None else bytes([1, error, 0, 0])
        return slip(struct.pack("<BBHI", 0x01, command, len(status), value) + status)

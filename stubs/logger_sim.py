#!/usr/bin/env python3
"""Logger simulator: a stand-in for the USB data logger (an ESP32 device) that CyteTo talks to.

It opens a pseudo-terminal, links its slave at /dev/ttyUSB<n> (where Mono's SerialPort finds it)
and answers the logger's JSON protocol from the configuration it holds (loaded from a JSON file,
stubs/logger_config.json by default) and from the time: ping, device/reset info, configuration
read and write, live readings, calibration stores, commands and reboot. With --modem-log it
follows the DTR/RTS lines that stubs/modem_lines.c logs from the PC program and models the
ESP32 auto-reset circuit: EN is low while RTS=1 and DTR=0, IO0 is low while DTR=1 and RTS=0;
EN rising boots the app, or the ROM serial bootloader (esp_rom.py) when IO0 is low then.
--log gets one line per event ("<unix time> <KIND> <text>"), --state the held state as JSON.
Python 3 standard library only; run as root to create the link.
"""
import argparse, json, math, os, select, signal, struct, sys, time, tty, zlib
import esp_rom

HERE = os.path.dirname(os.path.abspath(__file__))
READ_ONLY = {"fw_ver", "fw_version", "hw_id", "hardware_id", "hw_mac", "end"}
STRAP_WINDOW = 0.05     # EN's RC delay: IO0 is sampled this long after EN goes high
DWO_RUNS = {"dwo_mount_xy": 15000, "dwo_mount_z_tilt": 15000, "dwo_mount_z_drive": 30000}
MOUNT = (1.0, -2.0, 12.5)   # simulated mounting: roll, pitch, yaw in degrees
IMU_BIAS = (12, -8, 40)     # raw offsets of the simulated acceleration sensor
BENCH_BASE = {512: 1.2, 2048: 3.6, 4096: 6.1}   # MiB/s of the simulated USB stick


def dumps(obj):
    return json.dumps(obj, separators=(",", ":"), ensure_ascii=True)


def on(value):
    return value not in (False, 0, None, "", "OFF", "off", "false", "0")


class Logger:
    def __init__(self, args):
        self.args = args
        with open(args.config) as f:
            self.defaults = {k: v for k, v in json.load(f).items() if not k.startswith("_")}
        self.config = json.loads(dumps(self.defaults))
        self.flash = bytearray(b"\xff") * esp_rom.FLASH_SIZE
        image = esp_rom.make_image(args.fw)
        self.flash[esp_rom.APP_OFFSET:esp_rom.APP_OFFSET + len(image)] = image
        self.logfile = open(args.log, "a", buffering=1) if args.log else None
        self.chip, self.fw, self.boot_id, self.boots, self.boot_reason = "off", "", "", 0, 1
        self.connected, self.out, self.timers = False, bytearray(), []
        self.dtr = self.rts = 1
        self.en, self.strap_at, self.io0_low = True, None, False
        self.modem_pos = os.path.getsize(args.modem_log) if args.modem_log and os.path.exists(args.modem_log) else 0
        self.modem_rest = b""
        self.text, self.depth, self.in_str, self.esc = [], 0, False, False
        self.rom = None
        self.t_boot = time.monotonic()
        self.clock_offset = 0.0
        self.ping_started = self.msc_started = None
        self.dwo, self.dwo_result = None, None
        self.stop = False

    # ---- output, log and state -------------------------------------------------------------
    def log(self, kind, text=""):
        if self.logfile:
            self.logfile.write("%.3f %s %s\n" % (time.time(), kind, text))

    def save_state(self):
        if not self.args.state:
            return
        state = {"chip": self.chip, "connected": self.connected, "dtr": self.dtr, "rts": self.rts,
                 "fw_ver": self.fw, "boot_id": self.boot_id, "boots": self.boots, "boot_reason": self.boot_reason,
                 "flash_app_version": esp_rom.app_version(self.flash), "clock_offset_s": round(self.clock_offset, 3),
                 "dwo_mount": self.dwo_result, "config": self.config}
        with open(self.args.state + ".tmp", "w") as f:
            json.dump(state, f, indent=1)
        os.replace(self.args.state + ".tmp", self.args.state)

    def send(self, data):
        if self.connected:
            self.out += data

    def line(self, text):
        if self.connected:
            self.log("TX", text)
        self.send(text.encode("ascii", "replace") + b"\r\n")

    def avi(self, obj):
        self.line("@AVI:" + dumps(obj))

    def reply(self, kind, param, status, reply=None, **extra):
        body = {"param": param, "status": status}
        if reply is not None:
            body["reply"] = reply
        body.update(extra)
        self.avi({kind: body})

    def after(self, delay, action):
        self.timers.append((time.monotonic() + delay, action))

    # ---- chip life: reset lines, boot, ROM loader ---------------------------------------------
    def set_lines(self, dtr, rts):
        self.dtr, self.rts = dtr, rts
        en, io0_low = not (rts and not dtr), bool(dtr and not rts)
        self.log("LINES", "DTR=%d RTS=%d EN=%d IO0=%d" % (dtr, rts, en, not io0_low))
        if self.en and not en:
            self.log("RESET", "EN low")
            self.chip, self.timers, self.rom, self.strap_at, self.out = "reset", [], None, None, bytearray()
            self.save_state()
        elif en and not self.en:
            self.strap_at, self.io0_low = time.monotonic() + STRAP_WINDOW, io0_low
        self.en = en
        self.io0_low = self.io0_low or io0_low

    def poll_modem(self):
        path = self.args.modem_log
        if not path or not os.path.exists(path):
            return
        size = os.path.getsize(path)
        if size < self.modem_pos:
            self.modem_pos, self.modem_rest = 0, b""
        if size > self.modem_pos:
            with open(path, "rb") as f:
                f.seek(self.modem_pos)
                chunk = f.read()
            self.modem_pos += len(chunk)
            data = self.modem_rest + chunk
            *lines, self.modem_rest = data.split(b"\n")
            for raw in lines:
                fields = dict(p.split("=", 1) for p in raw.decode("ascii", "replace").split() if "=" in p)
                if "DTR" in fields and "RTS" in fields:
                    self.set_lines(int(fields["DTR"]), int(fields["RTS"]))
        if self.strap_at and time.monotonic() >= self.strap_at:
            self.strap_at = None
            if self.io0_low:
                self.enter_rom()
            else:
                self.boot(2, "rst:0x1 (POWERON_RESET),boot:0x13 (SPI_FAST_FLASH_BOOT)")

    def enter_rom(self):
        self.chip, self.timers, self.rom = "rom", [], esp_rom.RomLoader(self.flash, lambda t: self.log(*t.split(" ", 1)))
        self.log("ROM", "download mode")
        self.line("rst:0x1 (POWERON_RESET),boot:0x3 (DOWNLOAD_BOOT(UART0/UART1/SDIO_REI_REO_V2))")
        self.line("waiting for download")
        self.save_state()

    def boot(self, reason, rst_line):
        """Boots the app in flash: boot log lines at once, the ready event 1.2 s later."""
        self.chip, self.timers, self.rom, self.boot_reason, self.dwo = "booting", [], None, reason, None
        self.ping_started = self.msc_started = None
        self.log("BOOT", "reason=%d" % reason)
        self.line("ets Jun  8 2016 00:22:57")
        self.line(rst_line)
        self.line("I (29) boot: ESP-IDF v5.1.2 2nd stage bootloader")
        version = esp_rom.app_version(self.flash)
        if version is None:
            self.chip = "dead"
            self.log("BOOTFAIL", "no valid app description at 0x%x" % esp_rom.APP_OFFSET)
            self.line("E (62) boot: no valid app description in the image at 0x%x" % esp_rom.APP_OFFSET)
            self.line("E (68) boot: No bootable app partitions in the partition table")
        else:
            self.line("I (62) boot: Loaded app from partition at offset 0x%x" % esp_rom.APP_OFFSET)
            self.after(1.2, lambda: self.ready(version))
        self.save_state()

    def ready(self, version):
        self.chip, self.fw, self.boots = "run", version, self.boots + 1
        self.boot_id = os.urandom(4).hex()
        self.t_boot = time.monotonic()
        self.line("I (1180) app_main: logger firmware %s started" % version)
        self.log("READY", "fw=%s boot_id=%s" % (version, self.boot_id))
        self.avi({"sys": {"event": "ready", "boot_id": self.boot_id, "fw_ver": version}})
        self.save_state()

    # ---- input ---------------------------------------------------------------------------
    def receive(self, data):
        if self.chip == "rom":
            self.send(self.rom.feed(data))
            if self.rom.reboot:
                self.boot(3, "rst:0xc (SW_CPU_RESET),boot:0x13 (SPI_FAST_FLASH_BOOT)")
            return
        if self.chip != "run":
            self.log("DROP", "%d bytes (chip %s)" % (len(data), self.chip))
            return
        for ch in data.decode("latin-1"):
            if self.depth == 0 and ch != "{":
                continue            # bytes between objects (CR/LF, raw text)
            self.text.append(ch)
            if self.in_str:
                self.esc, self.in_str = (False, True) if self.esc else (ch == "\\", ch != '"')
            elif ch == '"':
                self.in_str = True
            elif ch in "{}":
                self.depth += 1 if ch == "{" else -1
                if self.depth == 0:
                    text, self.text = "".join(self.text), []
                    try:
                        self.handle(text)
                    except Exception as error:      # a bad value must not stop the device
                        self.log("ERROR", repr(error))
            if len(self.text) > 262144:
                self.text, self.depth, self.in_str = [], 0, False

    def handle(self, text):
        self.log("RX", text)
        try:
            msg = json.loads(text)
        except ValueError:
            msg = None
        if not isinstance(msg, dict):
            self.log("BAD", "not a JSON object")
            if "cfgWriteAvi" in text:
                self.avi({"cfgWriteAvi": {"status": "parse_error"}})
            return
        for key, body in msg.items():
            if key == "sys" and isinstance(body, dict) and "ping" in body:
                self.line(dumps({"sys": {"reply": "FW " + self.fw, "FW": self.fw, "fw_ver": self.fw, "deviceinfo": True}}))
            elif key == "cfgReadAvi" and isinstance(body, dict):
                self.read(str(body.get("param", "")))
            elif key == "cfgWriteAvi":
                self.write(body)
            elif key == "cfgCmdAvi" and isinstance(body, dict):
                for name, value in body.items():
                    self.command(name, value)
            elif key == "cfgRebootAvi":
                self.reply("cfgRebootAvi", "all", "ok")
                self.log("REBOOT", "command")
                self.chip, self.timers = "booting", []
                self.after(0.8, lambda: self.boot(3, "rst:0xc (SW_CPU_RESET),boot:0x13 (SPI_FAST_FLASH_BOOT)"))

    def write(self, body):
        if not isinstance(body, dict):
            self.avi({"cfgWriteAvi": {"status": "parse_error"}})
            return
        changes = {k: v for k, v in body.items() if v is not None and k not in READ_ONLY}
        if isinstance(changes.get("en_st_ip"), bool):
            changes["en_st_ip"] = "true" if changes["en_st_ip"] else "false"
        reboot = any(k in changes and str(changes[k]) != str(self.config.get(k)) for k in ("module_ver", "connector_board"))
        self.config.update(changes)
        self.log("WRITE", "%d keys, reboot_required=%s" % (len(changes), str(reboot).lower()))
        self.save_state()
        self.avi({"cfgWriteAvi": {"status": "ok", "reboot_required": reboot}})

    # ---- readings ------------------------------------------------------------------------
    def uptime(self):
        return time.monotonic() - self.t_boot

    def num(self, key, default=0.0):
        try:
            return float(self.config.get(key, default))
        except (TypeError, ValueError):
            return default

    def online(self):
        return on(self.config.get("wifi_pwr")) and bool(self.config.get("wifi_ssid")) or on(self.config.get("lte_pwr"))

    def gps(self):
        return any(on(self.config.get("rs232%s_en" % p)) and self.config.get("rs232%s_protocol" % p) == 1 for p in "ab")

    def read(self, param):
        c, t = self.config, self.uptime()
        us = int(t * 1e6)
        ok = lambda reply: self.reply("cfgReadAvi", param, "ok", reply)
        if param == "all":
            self.line(dumps({"cfgReply-Avi": dict(c, fw_ver=self.fw, hw_id=c.get("hw_id", ""), end="final")}))
        elif param == "deviceinfo":
            ok({"fw_ver": self.fw, "hw_id": c.get("hw_id", ""), "module_ver": c.get("module_ver", ""),
                "connector_board": c.get("connector_board", "")})
        elif param == "resetinfo":
            ok({"boot": self.boot_reason, "ready": on(c.get("sys_rv3032_en")), "stored": 0, "current": False})
        elif param == "Analog":
            if not on(c.get("ads1115_en")):
                return self.reply("cfgReadAvi", param, "error", reason="disabled")
            mode = c.get("analog_input_mode") if c.get("analog_input_mode") in (0, 1, 2) else 0
            volts = [round(self.num("analog_offset_%d" % (k + 1)) + self.num("analog_slope_%d" % (k + 1), 1.0)
                           * (1.65 + 1.2 * math.sin(2 * math.pi * 0.1 * t + k * math.pi / 2)), 4) for k in range(4)]
            for i in ((0, 2) if mode == 2 else (0,)):
                ok({"v": volts[i:i + 2], "t": us, "i": i, "m": mode})
        elif param in ("PT100", "PT100_R"):
            if not on(c.get("pt100_en")):
                return self.reply("cfgReadAvi", param, "error", reason="disabled")
            temp = 23.5 + 1.5 * math.sin(2 * math.pi * t / 120)
            raw = 100 * (1 + 3.9083e-3 * temp - 5.775e-7 * temp * temp)
            if param == "PT100_R":
                ok({"raw_resistance_ohms": round(raw, 3), "timestamp_us": us})
            else:
                ok({"corrected_resistance_ohms": round(raw * self.num("pt100_slope", 1.0) + self.num("pt100_offset"), 3),
                    "timestamp_us": us})
        elif param == "IMUacc":
            if not on(c.get("imu_en")):
                return self.reply("cfgReadAvi", param, "error", reason="disabled")
            lsb = 32768 / max(1.0, self.num("imu_acc_g", 2))
            roll, pitch = math.radians(MOUNT[0]), math.radians(MOUNT[1])
            g = (-math.sin(pitch), math.sin(roll) * math.cos(pitch), math.cos(roll) * math.cos(pitch))
            axes = []
            for k, a in enumerate("xyz"):
                raw = (g[k] + 0.01 * math.sin(7 * t + k)) * lsb + IMU_BIAS[k]
                axes.append(int(round(raw)))    # raw counts: the PC applies the stored offset and gain
            ok({"x": axes[0], "y": axes[1], "z": axes[2], "temp_c": round(31.5 + 0.5 * math.sin(t / 60), 2),
                "wake": on(c.get("imu_en"))})
        elif param == "systemstatus":
            fix = self.gps()
            reply = {"f": "G3" if fix else "NF", "gps": fix, "a": int(t * 1000) % 1000 if fix else 0,
                     "wake": on(c.get("imu_en"))}
            if fix:
                reply.update(lat=round(48.1374 + 0.0001 * math.sin(t / 30), 6), lon=round(11.5755 + 0.0001 * math.cos(t / 30), 6))
            ok(reply)
        elif param == "wifiinfo":
            if not (on(c.get("wifi_pwr")) and c.get("wifi_ssid")):
                return self.reply("cfgReadAvi", param, "not_connected")
            h = zlib.crc32(str(c["wifi_ssid"]).encode())
            ok({"bssid": ":".join("%02X" % b for b in struct.pack(">IH", h, h & 0xFFFF)), "rssi": -60 + int(round(4 * math.sin(t / 10))),
                "channel": 1 + h % 11})
        elif param == "internet_ping":
            if self.ping_started is None:
                status = "idle"
            elif time.monotonic() - self.ping_started < 2:
                status = "pending"
            else:
                status = "success" if self.online() else "failed"
            self.reply("cfgReadAvi", param, status)
        elif param == "bufferinfo":
            sinks = sum(on(c.get(k)) for k in ("log_usb_serial_en", "log_file_storage_en", "log_wifi_en", "can_int_en", "can_ext_en"))
            ok({"maxUsedBuffers": int(2 + 3 * sinks + 4 * abs(math.sin(t / 45))), "totalBuffers": 64})
        elif param == "can1lossinfo":
            ok({"v": [int(t // 2), 0, 0, 0] if on(c.get("can_int_en")) else [0, 0, 0, 0]})
        elif param == "devicetime":
            clock = time.time() + self.clock_offset
            ok({"utc": time.strftime("%Y-%m-%d %H:%M:%S", time.gmtime(clock)), "sok": on(c.get("time_sntp_en")) and self.online(),
                "sd": int(round(self.clock_offset)), "gok": on(c.get("time_gps_en")) and self.gps(), "gd": int(round(self.clock_offset))})
        elif param == "usbstickinfo":
            if not on(c.get("usb_pwr")):
                return self.reply("cfgReadAvi", param, "no_device")
            ok({"manufacturer": "SimStick", "product": "USB Flash 32GB", "serialNumber": "SIM0001", "vendorId": "0781",
                "productId": "5581", "capacityMB": 30000, "sectorSize": 512, "flushCacheKnown": True, "flushCache": True,
                "connected": True})
        elif param == "usb_msc_diagnostic":
            self.msc_poll()
        else:
            self.reply("cfgReadAvi", param, "unsupported_param")

    def msc_poll(self):
        if self.msc_started is None:
            return self.reply("cfgReadAvi", "usb_msc_diagnostic", "idle")
        ms = int((time.monotonic() - self.msc_started) * 1000)
        total = 6000
        done = min(ms, total) * 4096 // total          # 4096 blocks of 512 bytes over 6 s
        status = "queued" if ms < 500 else "running" if ms < total else "ok"
        self.reply("cfgReadAvi", "usb_msc_diagnostic", status,
                   {"p": min(3, 1 + ms * 3 // total), "pt": 3, "pc": min(100, ms * 100 // total), "r": done, "e": 0,
                    "k": done // 2, "ms": min(ms, total), "mx": 12, "ss": 512, "crc": zlib.crc32(b"\0" * (done % 4096 + 1))})

    # ---- commands ------------------------------------------------------------------------
    def command(self, name, value):
        c = self.config
        done = lambda status="ok", **kw: self.reply("cfgCmdAvi", name, status, **kw)
        self.log("CMD", "%s=%s" % (name, dumps(value)))
        if name == "time_set_epoch" and isinstance(value, (int, float)):
            self.clock_offset = value - time.time()
            self.save_state()
            done()
        elif name == "buzzer_test":
            done() if on(c.get("buzzer_en")) else done("error", reply={"reason": "disabled"})
        elif name == "config_reset_defaults":
            self.config = json.loads(dumps(self.defaults))
            self.save_state()
            done()
        elif name == "internet_ping":
            self.ping_started = time.monotonic()
            done("pending")
        elif name == "ftp_test_upload":
            if not (on(c.get("sftp_en")) and c.get("ftp_server")):
                done("error", reply={"reason": "disabled"})
            else:
                done("ok" if self.online() else "error", reply={} if self.online() else {"reason": "not_connected"})
        elif name == "usb_write_benchmark":
            self.benchmark()
        elif name == "usb_msc_diagnostic":
            if not on(c.get("usb_pwr")):
                return done("error", reply={"reason": "no_device"})
            self.msc_started = time.monotonic()
            done("queued")
        elif name in DWO_RUNS:
            self.dwo_start(name, value)
        elif name.endswith("_status") and name[:-7] in DWO_RUNS:
            self.dwo_status(name[:-7])
        else:
            done("unsupported_param")

    def benchmark(self):
        push = lambda status, reply: self.reply("cfgCmdAvi", "usb_write_benchmark", status, reply)
        if not on(self.config.get("usb_pwr")):
            return push("error", {"reason": "no_device"})
        each, blocks = 1000, sorted(BENCH_BASE)
        push("started", {"mode": "file", "phases": len(blocks), "duration_each_ms": each})
        for i, block in enumerate(blocks):
            self.after(i * each / 1000, lambda i=i, block=block: push("progress", {"mode": "file", "phase": i + 1,
                                                                                 "phases": len(blocks), "block": block}))

        def finish():
            result = {"mode": "file", "phases": len(blocks), "duration_each_ms": each}
            for block in blocks:
                mib_s = round(BENCH_BASE[block] * (1 + 0.05 * math.sin(time.time())), 2)
                size = int(mib_s * 1048576 * each / 1000) // block * block
                result["b%d" % block] = {"mib_s": mib_s, "bytes": size, "writes": size // block, "ms": each,
                                         "max_ms": 6 + block // 512, "s10_pct": 0.5, "s50_pct": 0.0, "s100_pct": 0.0}
            push("ok", result)
        self.after(len(blocks) * each / 1000, finish)

    def dwo_start(self, name, value):
        c, verify, duration = self.config, value == "verify", DWO_RUNS[name]
        if str(c.get("global_fn", "")).upper() != "DWO":
            return self.reply("cfgCmdAvi", name, "error", {"reason": "not_dwo"})
        if self.dwo is not None and "result" not in self.dwo:
            return self.reply("cfgCmdAvi", name, "error", {"reason": "calibration_busy"})
        if not on(c.get("imu_en")):
            return self.reply("cfgCmdAvi", name, "error", {"reason": "imu_unavailable"})
        run = self.dwo = {"param": name, "start": time.monotonic(), "verify": verify}

        def finish():       # the run ends and saves whether or not the PC polls
            run["result"] = dict(MountResultX=MOUNT[0], MountResultY=MOUNT[1]) if name == "dwo_mount_xy" else \
                dict(MountResultZ=MOUNT[2], OrientationLong=0, OrientationLat=2)
            if not verify:
                self.dwo_result = dict(self.dwo_result or {}, **run["result"])
                self.save_state()
        self.after(duration / 1000 + 1, finish)
        self.reply("cfgCmdAvi", name, "started", {"elapsed_ms": 0, "duration_ms": duration, "verify_only": verify})

    def dwo_status(self, name):
        run = self.dwo
        if run is None or run["param"] != name:
            return self.reply("cfgCmdAvi", name, "error", {"reason": "not_ready_or_busy"})
        duration, elapsed = DWO_RUNS[name], int((time.monotonic() - run["start"]) * 1000)
        reply = {"elapsed_ms": min(elapsed, duration), "duration_ms": duration, "verify_only": run["verify"]}
        if name == "dwo_mount_z_drive":
            share = min(1.0, elapsed / duration)
            phase = 0 if share < 0.2 else 1 if share < 0.6 else 2
            speed = 0.0 if phase == 0 else 40 * (share - 0.2) / 0.4 if phase == 1 else 40 * (1 - share) / 0.4
            reply.update(drive_phase=phase, speed_kmh=round(speed, 1))
        if "result" in run:
            self.reply("cfgCmdAvi", name, "ok", dict(reply, **run["result"]))
        else:
            self.reply("cfgCmdAvi", name, "progress" if elapsed < duration else "saving", reply)

    # ---- main loop -----------------------------------------------------------------------
    def run(self):
        master, slave = os.openpty()
        tty.setraw(slave)
        pts = os.ttyname(slave)
        os.close(slave)
        os.set_blocking(master, False)
        link = self.args.port if not self.args.port.isdigit() else "/dev/ttyUSB" + self.args.port
        if os.path.islink(link) and not os.path.exists(link):
            os.unlink(link)     # left behind by a simulator that was killed
        if os.path.lexists(link):
            sys.exit("logger_sim: %s exists already" % link)
        os.symlink(pts, link)
        self.log("START", "link=%s pts=%s fw=%s" % (link, pts, self.args.fw))
        self.boot(1, "rst:0x1 (POWERON_RESET),boot:0x13 (SPI_FAST_FLASH_BOOT)")
        poller = select.poll()
        try:
            while not self.stop:
                self.poll_modem()
                now = time.monotonic()
                for due, action in [t for t in self.timers if t[0] <= now]:
                    if (due, action) in self.timers:
                        self.timers.remove((due, action))
                        action()
                poller.register(master, select.POLLIN | (select.POLLOUT if self.out else 0))
                events = dict(poller.poll(10)).get(master, 0)
                if events & select.POLLIN:
                    try:
                        data = os.read(master, 65536)
                    except OSError:     # EIO: no process has the port open
                        data, events = b"", events | select.POLLHUP
                    if data:
                        if not self.connected:
                            self.connect(True)
                        self.receive(data)
                if events & select.POLLHUP:
                    if self.connected:
                        self.connect(False)
                    time.sleep(0.01)
                elif not self.connected:
                    self.connect(True)
                if self.out and self.connected:
                    try:
                        del self.out[:os.write(master, self.out)]
                    except BlockingIOError:
                        pass
                    except OSError:
                        self.connect(False)
        finally:
            if os.path.realpath(link) == pts:
                os.unlink(link)
            self.log("STOP")

    def connect(self, connected):
        self.connected, self.out = connected, bytearray()
        self.text, self.depth, self.in_str = [], 0, False
        self.log("CONNECT" if connected else "DISCONNECT")
        if not connected:
            self.set_lines(0, 0)    # a closed port drops DTR and RTS
        self.save_state()


def main():
    parser = argparse.ArgumentParser(description=__doc__.split("\n\n")[0])
    parser.add_argument("config", nargs="?", default=os.path.join(HERE, "logger_config.json"),
                        help="configuration JSON the logger starts with and resets to")
    parser.add_argument("--port", default="0", help="n for /dev/ttyUSB<n>, or a link path (default 0)")
    parser.add_argument("--fw", default="2.2.0", help="firmware version of the image in flash (default 2.2.0)")
    parser.add_argument("--modem-log", help="file that modem_lines.so appends DTR/RTS lines to (FAKE_MODEM_LOG)")
    parser.add_argument("--log", help="event log, one line per event")
    parser.add_argument("--state", help="JSON file rewritten after each change of the held state")
    logger = Logger(parser.parse_args())

    def stop(*_):
        logger.stop = True
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    logger.run()


if __name__ == "__main__":
    main()

/*
 * Builds a two-column settings grid with read-only broker, port, username and password boxes and
 * one editable send-interval box. The constructor lays out the rows, then calls ResetConfiguration
 * to fill in defaults. ApplyConfiguration can then replace the interval from a JSON root, and
 * ShowFtpCredentials fills in the derived username and a masked password. ValidationError reads
 * the interval back through Interval, checks the logger ID passed to it, and returns a message, or
 * null when both pass.
 */
using System.Drawing;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CyteTo
{
    internal sealed class Panel_MqttCora : UserControl
    {
        private readonly TableLayoutPanel _fields;
        private readonly TextBox _broker = new TextBox { ReadOnly = true, BackColor = SystemColors.Control };
        private readonly TextBox _port = new TextBox { ReadOnly = true, BackColor = SystemColors.Control };
        private readonly TextBox _username = new TextBox { ReadOnly = true, BackColor = SystemColors.Control };
        private readonly TextBox _password = new TextBox { ReadOnly = true, BackColor = SystemColors.Control, UseSystemPasswordChar = true };
        /// <summary>
        /// MaxLength 4 still allows values up to 9999 to be typed, so the 1..3600 range is enforced
        /// by ValidationError, not by this box.
        /// </summary>
        private readonly TextBox _interval = new TextBox { MaxLength = 4 };

        internal Panel_MqttCora()
        {
            Size = new Size(560, 270);
            AutoScroll = true;

            _fields = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Location = new Point(14, 14)
            };
            _fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160));
            _fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 209));

            AddField("Broker", _broker, 0);
            AddField("Port", _port, 1, true);
            AddField("Username", _username, 2);
            AddField("Password", _password, 3);
            AddField("Send interval (seconds)", _interval, 4, true);

            var note = new Label
            {
                AutoSize = true,
                Text = "Uses unencrypted MQTT (4.0 compatible).\n" +
                       "Username is the FTP username without its first 10 characters.\n" +
                       "Password is taken from the FTP client settings.",
                Margin = new Padding(3, 10, 3, 3)
            };
            _fields.Controls.Add(note, 0, 5);
            _fields.SetColumnSpan(note, 2);

            Controls.Add(_fields);
            // Called last, so every box already holds its default before any ApplyConfiguration or
            // ShowFtpCredentials call.
            ResetConfiguration();
        }

        /// <summary>
        /// Puts the label in column 0 and the box in column 1 of the row. Compact boxes anchor left
        /// and are sized to fit "65535" plus 10 pixels; the others stretch across the 209-pixel
        /// column.
        /// </summary>
        private void AddField(string text, TextBox field, int row, bool compact = false)
        {
            _fields.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            field.Anchor = compact
                ? AnchorStyles.Left
                : AnchorStyles.Left | AnchorStyles.Right;
            if (compact)
            {
                field.Width = TextRenderer.MeasureText("65535", field.Font).Width + 10;
            }
            _fields.Controls.Add(field, 1, row);
        }

        internal void ResetConfiguration()
        {
            _broker.Text = "cora-mqtt.example";
            _port.Text = "1883";
            _username.Clear();
            _password.Clear();
            _interval.Text = "5";
        }

        /// <summary>
        /// Only the interval is read. It must be a JSON number that fits Int32 and lies in 1..3600,
        /// otherwise the current text stays; for example 0, 5000, 2.5 or the string "10" all leave
        /// it unchanged.
        /// </summary>
        internal void ApplyConfiguration(JsonElement root)
        {
            if (root.TryGetProperty("cora_mqtt_interval", out var interval) &&
                interval.ValueKind == JsonValueKind.Number &&
                interval.TryGetInt32(out var value) && value >= 1 && value <= 3600)
            {
                _interval.Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        internal void ShowFtpCredentials(string user, bool hasPassword)
        {
            // Drops the first 10 characters, so "abcdefghijWXYZ" shows "WXYZ"; a name of 10 or
            // fewer characters shows nothing.
            _username.Text = user.Length > 10 ? user.Substring(10) : string.Empty;
            // Only whether a password exists is shown, as a fixed mask, never its text.
            _password.Text = hasPassword ? "********" : string.Empty;
        }

        /// <summary>
        /// NumberStyles.None rejects signs, spaces and separators, so "-5", " 5", "1,0" and empty
        /// text all give 0, which ValidationError then rejects as below 1.
        /// </summary>
        private static int ReadNumberInput(TextBox field)
            => int.TryParse(field.Text, NumberStyles.None, CultureInfo.InvariantCulture, out var value) ? value : 0;

        internal int Interval => ReadNumberInput(_interval);

        internal string ValidationError(string loggerId)
        {
            if (Interval < 1 || Interval > 3600)
                return "Send interval must be a whole number between 1 and 3600 seconds.";
            // \A and \z anchor the whole string, so a trailing newline or a 17th character fails
            // the match.
            if (!Regex.IsMatch(loggerId, @"\A[A-Za-z0-9_-]{1,16}\z"))
                return "Set a CORA ID (1–16 letters, digits, hyphens or underscores) in Conti CORA.";
            // Null signals that both checks passed.
            return null;
        }
    }
}

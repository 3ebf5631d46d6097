using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

namespace CyteTo.Tests
{
    public class HugTests
    {
        private static HugSettings FromJson(string json, int schema)
        {
            using (var document = JsonDocument.Parse(json))
                return HugSettings.FromJson(document.RootElement, schema);
        }

        [Fact]
        public void FromJsonAppliesSchemaRules()
        {
            var legacy = FromJson("{\"config_name\":\"a\",\"config_version\":1,\"files\":[{\"filename\":\"LOG\",\"enabled\":true,\"can_id\":5}]}", 1);
            Assert.Equal("YYMM_LOG", legacy.files[0].filename);
            Assert.Throws<InvalidDataException>(() => FromJson("{\"config_name\":\"a\",\"config_version\":1,\"files\":[{\"filename\":\"#2\",\"enabled\":true,\"can_id\":5}]}", 2));
            Assert.Throws<InvalidDataException>(() => FromJson("{\"config_name\":\"a\",\"config_version\":1,\"files\":[{\"entry\":13,\"filename\":\"A\",\"enabled\":true,\"can_id\":5}]}", 3));
            Assert.Throws<InvalidDataException>(() => FromJson("{\"config_name\":\"a\",\"config_version\":1,\"files\":[{\"entry\":1,\"filename\":\"A\",\"enabled\":true,\"can_id\":5},{\"entry\":2,\"filename\":\"A\",\"enabled\":true,\"can_id\":6}]}", 3));
            Assert.Throws<InvalidDataException>(() => FromJson("{\"config_name\":\"a\",\"files\":[]}", 4));
        }

        [Fact]
        public void PanelExportLoadsBackWithGeneralSettings()
        {
            string path = Path.GetTempFileName();
            var settings = new HugSettings { config_name = "Fleet", config_version = 7 };
            settings.files.Add(new HugFileSettings { entry = 1, filename = "ENGINE", enabled = true, can_id = 0x123 });
            settings.files.Add(new HugFileSettings { entry = 2, filename = "#1", enabled = true, can_id = 0x124 });
            using (var source = new Panel_HUG())
            {
                source.ApplyConfiguration(settings);
                source.GeneralConfigurationProvider = () => new HugGeneralSettings { FolderName = "HUGLOG", Can1Bitrate = 250000, Can1Termination = true };
                source.SaveConfigurationFile(path);
            }
            HugGeneralSettings loaded = null;
            using (var target = new Panel_HUG())
            {
                target.GeneralConfigurationLoaded = general => loaded = general;
                target.LoadConfigurationFile(path);
                Assert.True(target.TryGetConfiguration(out HugSettings read, out string error), error);
                Assert.Equal("Fleet", read.config_name);
                Assert.Equal(7u, read.config_version);
                Assert.Equal("ENGINE", read.GetRow(1).filename);
                Assert.Equal("#1", read.GetRow(2).filename);
                Assert.Equal(0x124u, read.GetRow(2).can_id);
            }
            Assert.Equal("HUGLOG", loaded.FolderName);
            Assert.Equal(250000u, loaded.Can1Bitrate);
            Assert.True(loaded.Can1Termination);

            File.WriteAllText(path, "{\"cfgWriteAvi\":{\"customer\":{\"type\":\"HUG\",\"version\":3,\"settings\":{\"config_version\":1,\"files\":[]}},\"twai_speed\":12345}}");
            using (var target = new Panel_HUG())
                Assert.Throws<InvalidDataException>(() => target.LoadConfigurationFile(path));
            File.WriteAllText(path, "{\"pad\":\"" + new string('x', 40000) + "\"}");
            using (var target = new Panel_HUG())
                Assert.Throws<InvalidDataException>(() => target.LoadConfigurationFile(path));
            File.Delete(path);
        }
    }
}

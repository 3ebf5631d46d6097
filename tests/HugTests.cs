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
        public void PanelImportRefusesBadFiles()
        {
            string path = Path.GetTempFileName();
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

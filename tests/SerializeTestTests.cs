/*
 * Writes a one-entry map with SerializeTest.Serialize, reads it back with DeSerialize, and expects
 * null from a file that holds other text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _Update;
using Xunit;

namespace Tests
{
    public class SerializeTestTests
    {
        [Fact]
        public void SerializeThenDeSerializeGivesBackTheMapAndOtherFilesGiveNull()
        {
            // GetTempFileName creates an empty file, which Serialize then overwrites.
            string path = Path.GetTempFileName();
            var written = new SerializeTest { Map_list = new Dictionary<string, DateTime> { { "A.dll", new DateTime(2025, 1, 2, 3, 4, 5) } } };

            SerializeTest.Serialize(path, written);
            Assert.Equal(written.Map_list, SerializeTest.DeSerialize(path).Map_list);

            // Overwriting the same file with plain text makes DeSerialize return null instead of
            // throwing.
            File.WriteAllText(path, "not the map");
            Assert.Null(SerializeTest.DeSerialize(path));
            File.Delete(path);
        }
    }
}

/*
 * Stores a map of file name to last write time as XML with DataContractSerializer; OnlineUpdateMgr
 * writes it and OnlineUpdate reads it back to find outdated files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace _Update
{
    [DataContract]
    public class SerializeTest
    {
        /// <summary>
        /// Recreated on each call, so it carries no state between calls.
        /// </summary>
        private static DataContractSerializer serializer;
        [DataMember]
        public Dictionary<string, DateTime> Map_list { get; set; }
        public SerializeTest()
        {
            Map_list = new Dictionary<string, DateTime>();
        }

        public static void Serialize(string filePath, SerializeTest sTest)
        {
            serializer = new DataContractSerializer(typeof(SerializeTest));
            // FileMode.Create truncates an existing file, so the new map replaces the old one.
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                serializer.WriteObject(stream, sTest);
            }
        }

        public static SerializeTest DeSerialize(string filePath)
        {
            serializer = new DataContractSerializer(typeof(SerializeTest));
            SerializeTest sTest;
            // FileMode.Open throws when the file is missing; only content that cannot be read as a
            // SerializeTest yields null.
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    sTest = serializer.ReadObject(stream) as SerializeTest;
                }
                catch(Exception)
                {
                    return null;
                }
            }
            return sTest;
        }
    }
}

/*
 * Loads keyword exclusion definitions from XML. The keywords root holds keyword elements, each
 * with a name attribute and any number of exclusion child strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace BuildsKeyWordSearchTool
{
    [XmlType]
    [XmlRoot("keywords")]
    public class StringExclusionDefinitions
    {
        [XmlElement("keyword")]
        public List<StringExclusion> StringExclusions { get; set; }
    }

    public class StringExclusion
    {
        [XmlAttribute("name")]
        public string name { get; set; }

        [XmlElement("exclusion")]
        public List<string> exclusions { get; set; }
    }

    public static class StringExclusionsParser
    {
        /// <summary>
        /// A missing file gives definitions with a null StringExclusions list, which callers must
        /// check. Read or deserialize errors from an existing file are not caught.
        /// </summary>
        public static StringExclusionDefinitions ParseXml(String file)
        {
            if (File.Exists(file))
            {
                var exclusionDefinitions = new StringExclusionDefinitions();
                var serializer = new XmlSerializer(typeof(StringExclusionDefinitions));
                using (var rdr = XmlReader.Create(file))
                {
                    exclusionDefinitions = serializer.Deserialize(rdr) as StringExclusionDefinitions;
                }
                return exclusionDefinitions;
            }

            return new StringExclusionDefinitions();
        }
    }
}

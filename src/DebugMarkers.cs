/*
 * Loads start and end marker pairs from XML. The root is DebugMarkers, holding repeated
 * DebugMarker elements, each with StartMarker and EndMarker children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace BuildsKeyWordSearchTool
{
    public class DebugMarker
    {
        [XmlElement("StartMarker")]
        public String startMarker {get; set;}

        [XmlElement("EndMarker")]
        public String endMarker { get; set; }
    }

    [XmlType]
    [XmlRoot("DebugMarkers")]
    public class DebugMarkers
    {
        [XmlElement("DebugMarker")]
        public List<DebugMarker> FileDebugMarkers { get; set; }
    }

    public static class DebugMarkersParser
    {
        /// <summary>
        /// A missing file gives an empty DebugMarkers whose FileDebugMarkers is null, so callers
        /// must check the list. Errors from reading or deserializing an existing file reach the
        /// caller.
        /// </summary>
        public static DebugMarkers ParseXml(String file)
        {
            if (File.Exists(file))
            {
                var debugMarkers = new DebugMarkers();
                var serializer = new XmlSerializer(typeof(DebugMarkers));
                using (var rdr = XmlReader.Create(file))
                {
                    debugMarkers = serializer.Deserialize(rdr) as DebugMarkers;
                }
                return debugMarkers;
            }

            return new DebugMarkers();
        }
    }
}

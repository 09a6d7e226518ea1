/*
 * Maps the thumb XML element onto fields for XmlSerializer. Elements bind to fields by the names
 * in the attributes, not by the field names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace NicoNico.API.Request
{
    [XmlRoot("thumb")]
    [Serializable]
    public struct ThumbnailInfoDataSet
    {
        [XmlElement(ElementName = "video_id", IsNullable = false)]
        public string VideoId;

        [XmlElement(ElementName = "title", IsNullable = false)]
        public string Title;

        [XmlElement(ElementName = "description", IsNullable = false)]
        public string Description;

        [XmlElement(ElementName = "thumbnail_url", IsNullable = false)]
        public string ThumbnailUrl;

        /// <summary>
        /// XmlSerializer expects the xs:dateTime format here; other text makes deserialization
        /// fail.
        /// </summary>
        [XmlElement(ElementName = "first_retrieve", IsNullable = false)]
        public DateTime FirstRetrieve;

        /// <summary>
        /// Kept as raw text; XmlSerializer never fills the TimeSpan Length below, which is marked
        /// XmlIgnore.
        /// </summary>
        [XmlElement(ElementName = "length", IsNullable = false)]
        public string _Length;

        /// <summary>
        /// A non-integer value in any of these count elements makes deserialization fail.
        /// </summary>
        [XmlElement(ElementName = "view_counter", IsNullable = false)]
        public int ViewCounter;

        [XmlElement(ElementName = "comment_num", IsNullable = false)]
        public int CommentNum;

        [XmlElement(ElementName = "mylist_counter", IsNullable = false)]
        public int MylistCounter;

        [XmlElement(ElementName = "last_res_body", IsNullable = false)]
        public string LastResBody;

        [XmlElement(ElementName = "watch_url", IsNullable = false)]
        public string WatchUrl;

        [XmlElement(ElementName = "thumb_type", IsNullable = false)]
        public string ThumbType;

        /// <summary>
        /// The tag children of the tags element are read into this array; the List Tags below is
        /// ignored by the serializer.
        /// </summary>
        [XmlArray(ElementName = "tags", IsNullable = false)]
        [XmlArrayItem(ElementName = "tag", Type = typeof(string))]
        public string[] _Tags;

        [XmlIgnore]
        public List<string> Tags;

        [XmlIgnore]
        public TimeSpan Length;

        /// <summary>
        /// Collects the child elements that no field above matches.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Any;
    }
}

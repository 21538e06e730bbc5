/*
 * XML-serialized holder for the assignment list's submission and term filters, each written as its
 * XmlRepresentation text through SerializableEnum.
 */
using PandA.Controls;
using PandA.Controls.Assignments;
using System;
using System.Xml.Serialization;

namespace PandA.Config.App
{
    [Serializable]
    public sealed class AssignmentFilterConfig
    {
        [XmlElement("submission")]
        public SerializableEnum<SubmissionFilterType> Submission { get; set; }

        [XmlElement("term")]
        public SerializableEnum<TermFilterType> Term { get; set; }
    }
}

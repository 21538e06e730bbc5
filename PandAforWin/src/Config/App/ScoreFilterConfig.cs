/*
 * Stores the score list's filter choices, the score filter and the term filter, as XML elements
 * named score and term.
 */
using System;
using System.Xml.Serialization;

namespace PandA.Config.App
{
    /// <summary>
    /// 成績一覧の絞り込み設定を保持します。
    /// </summary>
    [Serializable]
    public sealed class ScoreFilterConfig
    {
        [XmlElement("score")]
        public SerializableEnum<Controls.Scores.ScoreFilterType> Score { get; set; }

        [XmlElement("term")]
        public SerializableEnum<Controls.TermFilterType> Term { get; set; }

        public ScoreFilterConfig() { }
    }
}

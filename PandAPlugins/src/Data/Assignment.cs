using System;

namespace PandA.Plugins.Data
{
    /// <summary>
    /// アプリケーション内部の課題と対応する構造体です。
    /// </summary>
    public struct Assignment
    {
        /// <summary>
        /// 提出状況。
        /// </summary>
        public bool Submitted { get; }

        /// <summary>
        /// 課題のタイトル。
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// 授業名。
        /// </summary>
        public string Lecture { get; }

        /// <summary>
        /// 期限。
        /// </summary>
        public DateTime DueTime { get; }

        /// <summary>
        /// <see cref="Assignment"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="submitted">提出したかどうか。</param>
        /// <param name="title">課題のタイトル。</param>
        /// <param name="lecture">授業名。</param>
        /// <param name="due">提出期限。</param>
        public Assignment(bool submitted, string title, string lecture, DateTime due)
        {
            Submitted = submitted;
            Title = title;
            Lecture = lecture;
            DueTime = due;
        }
    }
}

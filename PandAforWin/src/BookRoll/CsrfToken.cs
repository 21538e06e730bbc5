using System;

namespace PandA.BookRoll
{
    /// <summary>
    /// CSRF トークンを表すクラス
    /// </summary>
    internal sealed class CsrfToken
    {
        #region constant
        internal const double EXPIRATION_TIME_MINUTES = 25;
        #endregion

        #region property
        /// <summary>
        /// CSRF トークン
        /// </summary>
        internal string Token { get; private set; }

        /// <summary>
        /// 授業テーブルの ID
        /// </summary>
        /// <remarks>
        /// 要は授業の ID
        /// </remarks>
        internal string LectureId { get; }

        /// <summary>
        /// 作成日時
        /// </summary>
        internal DateTime Created { get; private set; }

        /// <summary>有効期限</summary>
        internal DateTime ExpirationTime => Created.AddMinutes(EXPIRATION_TIME_MINUTES);

        /// <summary>有効期限が切れていたら true</summary>
        internal bool Expired => DateTime.UtcNow >= ExpirationTime;
        #endregion

        #region constructor
        /// <summary>
        /// CSRF トークンのコンストラクタ
        /// </summary>
        /// <param name="token">トークン</param>
        /// <param name="lecture">授業 ID</param>
        internal CsrfToken(string token, string lecture)
        {
            Token = token;
            LectureId = lecture;
            Created = DateTime.UtcNow;
        }
        #endregion

        #region method
        /// <summary>
        /// CSRF トークンを更新する
        /// </summary>
        /// <param name="token">新しいトークン</param>
        /// <returns>自分自身</returns>
        internal CsrfToken Update(string token)
        {
            Token = token;
            Created = DateTime.UtcNow;
            return this;
        }

        public override string ToString() => Token;
        #endregion
    }
}

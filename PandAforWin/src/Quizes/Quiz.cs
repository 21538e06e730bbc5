/*
 * Quiz record for the application, converted from a deserialized JsonQuiz. The conversion returns
 * null for a quiz whose OwnerSiteId is not a key of Lecture.LectureNames.
 */
using PandA.Lectures;
using PandA.Quizes.Json;
using PandA.Utils;
using System;

namespace PandA.Quizes
{
  /// <summary>
  /// 小テスト
  /// </summary>
  internal sealed class Quiz {

    /// <summary>
    /// 提出期限
    /// </summary>
    internal DateTime DueDate { get; set; }

    /// <summary>
    /// 最終編集日時
    /// </summary>
    internal DateTime LastModifiedDate { get; set; }

    /// <summary>
    /// 講義情報
    /// </summary>
    internal Lecture Lecture { get; set; }

    /// <summary>
    /// 小テストのタイトル
    /// </summary>
    internal string Title { get; set; }

    /// <summary>
    /// Copied from the JSON submittedCount.
    /// </summary>
    internal int Submitted { get; set; }

    /// <summary>
    /// JsonQuiz 形式なオブジェクトから <see cref="PandA.Quizes.Quiz" />オブジェクトに再構成します。
    /// </summary>
    /// <param name="quiz">
    /// 再構成する JsonQuiz オブジェクト。
    /// </param>
    /// <returns>
    /// <see cref="PandA.Quizes.Quiz" />オブジェクト。未知のキーを参照した場合は <c>null</c> 参照。
    /// </returns>
    /// <seealso href="https://learn.microsoft.com/ja-jp/dotnet/api/system.text.json.serialization.jsonserializer.deserialize?view=net-7.0">
    /// Deserialize(Stream, JsonSerializerOptions)
    /// </seealso>
    public static explicit operator Quiz( JsonQuiz quiz ) {
      // default is null for this class, so the QuizCollection conversion can receive null entries.
      if( !Lecture.LectureNames.ContainsKey( quiz.OwnerSiteId ) ) return default;

      // DueDate holds milliseconds as a long such as 1680987301000, which TimeConverter reads as
      // such. LastModifiedDate is a string and uses the other overload.
      return new Quiz {
        DueDate = TimeConverter.ToDateTime( quiz.DueDate ),
        LastModifiedDate = TimeConverter.ToDateTime( quiz.LastModifiedDate ),
        Lecture = new Lecture( quiz.OwnerSiteId ),
        Title = quiz.EntityTitle,
        Submitted = quiz.SubmittedCount
      };
    } 
  } // class Quiz
}

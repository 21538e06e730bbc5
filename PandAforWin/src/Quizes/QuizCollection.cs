/*
 * A list of Quiz built from a deserialized JsonQuizes response. The explicit conversion walks
 * Contents in order, applies Quiz's own explicit conversion to each JsonQuiz, and adds whatever
 * comes back. A response without Contents gives an empty list rather than an exception.
 */
using PandA.Quizes.Json;

using System.Collections.Generic;

namespace PandA.Quizes
{
  /// <summary>
  /// Elements can be null: Quiz's conversion returns null for quizzes whose site is not in
  /// Lecture.LectureNames, and nothing here filters them out. Count includes those entries, so each
  /// element must be checked before its members are read.
  /// </summary>
  internal sealed class QuizCollection : List<Quiz> {

    /// <summary>
    /// JsonQuizes形式なオブジェクトから <see cref="PandA.Quizes.QuizCollection" />オブジェクトに再構成します。
    /// </summary>
    /// <param name="json">
    /// 再構成する JsonQuizes オブジェクトを記録したコレクションオブジェクト。
    /// </param>
    /// <returns>
    /// <see cref="PandA.Quizes.QuizCollection" />オブジェクト。
    /// </returns>
    /// <example>
    /// <code><![CDATA[
    /// using System.Text.Json;
    /// 
    /// var json = @"{
    ///   ""entityPrefix"": ""search"",
    ///   ""sam_pub_collection"": [
    ///     {
    ///       ""activeStatus"": true,
    ///       ""assessment"": null,
    ///       ""assessmentAccessControl"": null,
    ///       ""assessmentAttachmentList"": null,
    ///       ""assessmentAttachmentSet"": null,
    ///       ""assessmentBaseId"": null,
    ///       ""assessmentFeedback"": null,
    ///       ""assessmentId"": null,
    ///       ""assessmentMetaDataMap"": null,
    ///       ""assessmentMetaDataSet"": null,
    ///       ""assessmentTemplateId"": null,
    ///       ""categoryId"": null,
    ///       ""comments"": null,
    ///       ""createdBy"": ""john_doe"",
    ///       ""createdDate"": null,
    ///       ""data"": null,
    ///       ""description"": null,
    ///       ""dueDate"": 1680987301000,
    ///       ""enrolledStudentCount"": 12,
    ///       ""evaluationModel"": null,
    ///       ""feedbackAuthoring"": null,
    ///       ""feedbackComponentOption"": null,
    ///       ""feedbackDate"": null,
    ///       ""feedbackDelivery"": null,
    ///       ""feedbackEndDate"": null,
    ///       ""feedbackScoreThreshold"": null,
    ///       ""groupCount"": 0,
    ///       ""hasAssessmentGradingData"": false,
    ///       ""hasMetaDataForQuestions"": null,
    ///       ""inProgressCount"": null,
    ///       ""instructorNotification"": null,
    ///       ""isTemplate"": false,
    ///       ""lastModifiedBy"": ""john_doe"",
    ///       ""lastModifiedDate"": ""1679473820208"",
    ///       ""lastModifiedDateForDisplay"": null,
    ///       ""lastNeedResubmitDate"": null,
    ///       ""lateHandling"": null,
    ///       ""multipartAllowed"": null,
    ///       ""ownerSite"": ""Django PandA Project_test"",
    ///       ""ownerSiteId"": ""12f67e64-46d8-44dd-8367-5b84fd4d9898"",
    ///       ""parentId"": null,
    ///       ""publishedAssessmentId"": 97665,
    ///       ""releaseTo"": ""Anonymous Users,Authenticated Users"",
    ///       ""releaseToGroups"": null,
    ///       ""retractDate"": null,
    ///       ""scoringType"": null,
    ///       ""sectionSet"": null,
    ///       ""securedIPAddressSet"": null,
    ///       ""startDate"": 1680874860000,
    ///       ""status"": null,
    ///       ""submissionSize"": 2,
    ///       ""submissionsAllowed"": 1,
    ///       ""submittedCount"": 1,
    ///       ""testeeNotification"": null,
    ///       ""timeLimit"": 0,
    ///       ""title"": ""数学基礎_第4回-その1-小テスト"",
    ///       ""type"": null,
    ///       ""typeId"": null,
    ///       ""unlimitedSubmissions"": null,
    ///       ""selected"": false,
    ///       ""entityReference"": ""home/main_page"",
    ///       ""entityURL"": ""/portal/directtool/5fc7ed1a-73b0-4618-a71c-db6d9d22a623/sam_pub/97665?readOnly=false"",
    ///       ""entityTitle"": ""数学基礎_第4回-その1-小テスト""
    ///     }
    ///   ]
    /// }";
    /// var result = JsonSerializer.Deserialize<JsonQuizes>(json);
    /// var quizes = (QuizCollection)result;
    /// Console.WriteLine($"needs {quizes.Count} areas, but allocates only {quizes.Capacity} areas.");
    /// ]]></code>
    /// </example>
    /// <seealso href="https://learn.microsoft.com/ja-jp/dotnet/api/system.text.json.serialization.jsonserializer.deserialize?view=net-7.0">
    /// Deserialize(Stream, JsonSerializerOptions)
    /// </seealso>
    public static explicit operator QuizCollection( JsonQuizes json ) {
      var assignments = new QuizCollection();
      // JSON with no sam_pub_collection, or with it set to null, leaves Contents null. This check
      // makes both cases return an empty collection.
      if( json.Contents is not null ) {
        foreach( var data in json.Contents ) {
          // Each element goes through Quiz's explicit operator. With the example above, if the
          // single entry's ownerSiteId is not in Lecture.LectureNames, the result has Count 1 and
          // holds null. An exception thrown while converting any element propagates and discards
          // the partly filled list.
          assignments.Add( (Quiz)data );
        }
      }

      // Element order matches the JSON array. Capacity can exceed Count because List grows in
      // steps, which is what the example prints.
      return assignments;
    }
  } // class QuizCollection
}

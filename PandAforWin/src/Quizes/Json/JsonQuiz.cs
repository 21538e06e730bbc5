/*
 * Shape of one quiz entry in the JSON response, read by System.Text.Json. Each property maps to
 * the key named in its JsonPropertyName attribute, matched case-sensitively under default options.
 * Quiz's conversion reads ownerSiteId, dueDate, lastModifiedDate, entityTitle and submittedCount.
 * Properties typed object receive a JsonElement for any non-null value and null otherwise, so code
 * reading them must use JsonElement methods rather than casts.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PandA.Quizes.Json
{
  /// <summary>
  /// A key missing from the JSON leaves its property at the default: null for references, 0 or
  /// false for value types.
  /// </summary>
  public sealed class JsonQuiz {
    /// <summary>
    /// A bool cannot take JSON null. A null here, or in any int or long property of this class,
    /// makes Deserialize throw JsonException.
    /// </summary>
    [JsonPropertyName("activeStatus")]
    public bool ActiveStatus { get; set; }

    /// <summary>
    /// Any JSON value lands here as a JsonElement; null stays null.
    /// </summary>
    [JsonPropertyName("assessment")]
    public object Assessment { get; set; }

    [JsonPropertyName("assessmentAccessControl")]
    public object AssessmentAccessControl { get; set; }

    /// <summary>
    /// A JSON array fills the list with JsonElement items; JSON null leaves the list null.
    /// </summary>
    [JsonPropertyName("assessmentAttachmentList")]
    public List<object> AssessmentAttachmentList { get; set; }

    [JsonPropertyName("assessmentAttachmentSet")]
    public object AssessmentAttachmentSet { get; set; }

    [JsonPropertyName("assessmentBaseId")]
    public object AssessmentBaseId { get; set; }

    [JsonPropertyName("assessmentFeedback")]
    public object AssessmentFeedback { get; set; }

    [JsonPropertyName("assessmentId")]
    public object AssessmentId { get; set; }

    [JsonPropertyName("assessmentMetaDataMap")]
    public Dictionary<string, object> AssessmentMetaDataMap { get; set; }

    [JsonPropertyName("assessmentMetaDataSet")]
    public object AssessmentMetaDataSet { get; set; }

    [JsonPropertyName("assessmentTemplateId")]
    public object AssessmentTemplateId { get; set; }

    [JsonPropertyName("categoryId")]
    public string CategoryId { get; set; }

    [JsonPropertyName("comments")]
    public string Comments { get; set; }

    [JsonPropertyName("createdBy")]
    public string CreatedBy { get; set; }

    [JsonPropertyName("createdDate")]
    public object CreatedDate { get; set; }

    [JsonPropertyName("data")]
    public object Data { get; set; }

    [JsonPropertyName("description")]
    public object Description { get; set; }

    /// <summary>
    /// 提出期限
    /// </summary>
    [JsonPropertyName("dueDate")]
    public long DueDate { get; set; }

    /// <summary>
    /// The JSON number must fit in 32 bits, such as 12 in the example, or deserialization throws.
    /// </summary>
    [JsonPropertyName("enrolledStudentCount")]
    public int EnrolledStudentCount { get; set; }

    [JsonPropertyName("evaluationModel")]
    public object EvaluationModel { get; set; }

    [JsonPropertyName("feedbackAuthoring")]
    public object FeedbackAuthoring { get; set; }

    [JsonPropertyName("feedbackComponentOption")]
    public object FeedbackComponentOption { get; set; }

    [JsonPropertyName("feedbackDate")]
    public object FeedbackDate { get; set; }

    [JsonPropertyName("feedbackDelivery")]
    public object FeedbackDelivery { get; set; }

    [JsonPropertyName("feedbackEndDate")]
    public object FeedbackEndDate { get; set; }

    [JsonPropertyName("feedbackScoreThreshold")]
    public object FeedbackScoreThreshold { get; set; }

    [JsonPropertyName("groupCount")]
    public int GroupCount { get; set; }

    [JsonPropertyName("hasAssessmentGradingData")]
    public bool HasAssessmentGradingData { get; set; }

    [JsonPropertyName("hasMetaDataForQuestions")]
    public object HasMetaDataForQuestions { get; set; }

    [JsonPropertyName("inProgressCount")]
    public object InProgressCount { get; set; }

    [JsonPropertyName("instructorNotification")]
    public object InstructorNotification { get; set; }

    [JsonPropertyName("isTemplate")]
    public bool IsTemplate { get; set; }

    [JsonPropertyName("lastModifiedBy")]
    public string LastModifiedBy { get; set; }

    /// <summary>
    /// The JSON holds this value as a quoted string, "1679473820208" in the example, so it is typed
    /// string. Under default options, a bare number here throws JsonException, as would a quoted
    /// number in a long property.
    /// </summary>
    [JsonPropertyName("lastModifiedDate")]
    public string LastModifiedDate { get; set; }

    [JsonPropertyName("lastModifiedDateForDisplay")]
    public object LastModifiedDateForDisplay { get; set; }

    [JsonPropertyName("lastNeedResubmitDate")]
    public object LastNeedResubmitDate { get; set; }

    [JsonPropertyName("lateHandling")]
    public object LateHandling { get; set; }

    [JsonPropertyName("multipartAllowed")]
    public object MultipartAllowed { get; set; }

    [JsonPropertyName("ownerSite")]
    public string OwnerSite { get; set; }

    /// <summary>
    /// Quiz's conversion looks this id up in Lecture.LectureNames and returns null when it is
    /// absent.
    /// </summary>
    [JsonPropertyName("ownerSiteId")]
    public string OwnerSiteId { get; set; }

    [JsonPropertyName("parentId")]
    public object ParentId { get; set; }

    /// <summary>
    /// An int, such as 97665 in the example; a larger number throws during deserialization.
    /// </summary>
    [JsonPropertyName("publishedAssessmentId")]
    public int PublishedAssessmentId { get; set; }

    [JsonPropertyName("releaseTo")]
    public string ReleaseTo { get; set; }

    [JsonPropertyName("releaseToGroups")]
    public object ReleaseToGroups { get; set; }

    [JsonPropertyName("retractDate")]
    public object RetractDate { get; set; }

    [JsonPropertyName("scoringType")]
    public object ScoringType { get; set; }

    [JsonPropertyName("sectionSet")]
    public object SectionSet { get; set; }

    [JsonPropertyName("securedIPAddressSet")]
    public object SecuredIPAddressSet { get; set; }

    /// <summary>
    /// 開始日時
    /// </summary>
    [JsonPropertyName("startDate")]
    public long StartDate { get; set; }

    [JsonPropertyName("status")]
    public object Status { get; set; }

    [JsonPropertyName("submissionSize")]
    public int SubmissionSize { get; set; }

    /// <summary>
    /// Typed object even though the example holds 1, so a numeric value arrives as a JsonElement of
    /// kind Number.
    /// </summary>
    [JsonPropertyName("submissionsAllowed")]
    public object SubmissionsAllowed { get; set; }

    /// <summary>
    /// Copied into Quiz.Submitted.
    /// </summary>
    [JsonPropertyName("submittedCount")]
    public int SubmittedCount { get; set; }

    [JsonPropertyName("testeeNotification")]
    public object TesteeNotification { get; set; }

    [JsonPropertyName("timeLimit")]
    public object TimeLimit { get; set; }

    /// <summary>
    /// Quiz takes its title from entityTitle, not from this property.
    /// </summary>
    [JsonPropertyName("title")]
    public string Title { get; set; }

    [JsonPropertyName("type")]
    public object Type { get; set; }

    [JsonPropertyName("typeId")]
    public object TypeId { get; set; }

    [JsonPropertyName("unlimitedSubmissions")]
    public object UnlimitedSubmissions { get; set; }

    [JsonPropertyName("selected")]
    public bool Selected { get; set; }

    [JsonPropertyName("entityReference")]
    public string EntityReference { get; set; }

    [JsonPropertyName("entityURL")]
    public string EntityURL { get; set; }

    /// <summary>
    /// Source of Quiz.Title.
    /// </summary>
    [JsonPropertyName("entityTitle")]
    public string EntityTitle { get; set; }
  }
}

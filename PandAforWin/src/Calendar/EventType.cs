/*
 * Lists calendar event kinds, each with a Japanese display label and, for all but one, the JSON
 * string the calendar data uses; values are laid out so that related kinds share a high byte.
 */
using PandA.Utils;

namespace PandA.Calendar
{
	enum EventType
	{
		/// <summary>
		/// Others is 0, the enum's default value, and is the only member with no JSON string.
		/// </summary>
		[DisplayRepresentation("その他")] Others = 0x0000,
		[DisplayRepresentation("ウェブ課題"), JsonPropertyValue("Web Assignment")] WebAssignment = 0x0100,
		/// <summary>
		/// The high byte names the main kind and the low byte a subtype: the four class sections
		/// run 0x0201 to 0x0204 under Class 0x0200, so masking ClassLab 0x0202 with 0xFF00 gives
		/// 0x0200, which is Class.
		/// </summary>
		[DisplayRepresentation("クラス"), JsonPropertyValue("Class session")] Class = 0x0200,
		[DisplayRepresentation("クラス (ディスカッション)"), JsonPropertyValue("Class section - Discussion")] ClassDiscussion = 0x0201,
		[DisplayRepresentation("クラス (実験)"), JsonPropertyValue("Class section - Lab")] ClassLab = 0x0202,
		[DisplayRepresentation("クラス (小グループ)"), JsonPropertyValue("Class section - Small Group")] ClassSmallGroup = 0x0203,
		[DisplayRepresentation("クラス (講義)"), JsonPropertyValue("Class section - Lecture")] ClassLecture = 0x0204,
		/// <summary>
		/// From here to Exam each kind steps the high byte by one, from 0x0300 to 0x1000, and
		/// leaves the low byte zero.
		/// </summary>
		[DisplayRepresentation("コンピュータ"), JsonPropertyValue("Computer Session")] ComputerSession = 0x0300,
		[DisplayRepresentation("チュートリアル"), JsonPropertyValue("Tutorial")] Tutorial = 0x0400,
		[DisplayRepresentation("クイズ"), JsonPropertyValue("Quiz")] Quiz = 0x0500,
		[DisplayRepresentation("ワークショップ"), JsonPropertyValue("Workshop")] Workshop = 0x0600,
		[DisplayRepresentation("予定"), JsonPropertyValue("Activity")] Activity = 0x0700,
		[DisplayRepresentation("取消"), JsonPropertyValue("Cancellation")] Cancellation = 0x0800,
		[DisplayRepresentation("学事カレンダー"), JsonPropertyValue("Academic Calendar")] AcademicCalendar = 0x0900,
		[DisplayRepresentation("学会"), JsonPropertyValue("Multidisciplinary Conference")] MultidisciplinaryConference = 0x0A00,
		[DisplayRepresentation("形成的評価"), JsonPropertyValue("Formative Assessment")] FormativeAssessment = 0x0B00,
		[DisplayRepresentation("打合せ"), JsonPropertyValue("Meeting")] Meeting = 0x0C00,
		[DisplayRepresentation("提出日時"), JsonPropertyValue("Submission Date")] SubmissionDate = 0x0D00,
		[DisplayRepresentation("特別なイベント"), JsonPropertyValue("Special event")] SpecialEvent = 0x0E00,
		[DisplayRepresentation("締切"), JsonPropertyValue("Deadline")] Deadline = 0x0F00,
		[DisplayRepresentation("試験"), JsonPropertyValue("Exam")] Exam = 0x1000,
	}
}

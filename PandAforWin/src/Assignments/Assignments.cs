/*
 * Defines the assignment setting enums; each member carries the strings for its display label and
 * XML token, and for grade scale and submission type a JSON constant too.
 */
using PandA.Utils;

namespace PandA.Assignments
{
	public enum GradeScale
	{
		[DisplayRepresentation("採点しない"), XmlRepresentation("ungrade"), JsonPropertyValue("UNGRADED_GRADE_TYPE")] Ungrade,
		[DisplayRepresentation("点数"), XmlRepresentation("score"), JsonPropertyValue("SCORE_GRADE_TYPE")] Score,
		[DisplayRepresentation("文字成績"), XmlRepresentation("letter"), JsonPropertyValue("LETTER_GRADE_TYPE")] Letter,
		[DisplayRepresentation("合格/不合格"), XmlRepresentation("pass-or-fail"), JsonPropertyValue("PASS_FAIL_GRADE_TYPE")] PassOrFail,
		[DisplayRepresentation("チェックマーク"), XmlRepresentation("check"), JsonPropertyValue("CHECK_GRADE_TYPE")] Check,
	}
	/// <summary>
	/// Each numeric value equals the hour count in its label, so H12 is 12 and casting to int gives
	/// the hours; None is 0, the enum's default. Japanese labels are marked default, with English
	/// ones tied to en-us.
	/// </summary>
	public enum RemindTime
	{
		[XmlRepresentation("none"), DisplayRepresentation("なし", CultureName = "ja-jp", IsDefault=true), DisplayRepresentation("Never", CultureName = "en-us")] None = 0,
		[XmlRepresentation("1hr"), DisplayRepresentation("1時間前", CultureName = "ja-jp", IsDefault=true), DisplayRepresentation("1 hour", CultureName = "en-us")] H1 = 1,
		[XmlRepresentation("12hrs"), DisplayRepresentation("12時間前", CultureName = "ja-jp", IsDefault=true), DisplayRepresentation("12 hours", CultureName = "en-us")] H12 = 12,
		[XmlRepresentation("24hrs"), DisplayRepresentation("24時間前", CultureName = "ja-jp", IsDefault=true), DisplayRepresentation("24 hours", CultureName = "en-us")] H24 = 24,
		[XmlRepresentation("48hrs"), DisplayRepresentation("48時間前", CultureName = "ja-jp", IsDefault=true), DisplayRepresentation("48 hours", CultureName = "en-us")] H48 = 48};
	/// <summary>
	/// TextAndAttachment is 0x11, the OR of TextOnly 0x1 and AttachmentOnly 0x10, while
	/// NonElectronic 0x100 and SingleAttachment 0x200 take separate bits; there is no Flags
	/// attribute, so no other combination has a named member.
	/// </summary>
	public enum SubmisstionType
	{
		[DisplayRepresentation("インラインだけ"), XmlRepresentation("text-only"), JsonPropertyValue("TEXT_ONLY_ASSIGNMENT_SUBMISSION")] TextOnly = 0x1,
		[DisplayRepresentation("添付だけ"), XmlRepresentation("attachment-only"), JsonPropertyValue("ATTACHMENT_ONLY_ASSIGNMENT_SUBMISSION")] AttachmentOnly = 0x10,
		[DisplayRepresentation("インラインと添付"), XmlRepresentation("text-and-attachment"), JsonPropertyValue("TEXT_AND_ATTACHMENT_ASSIGNMENT_SUBMISSION")] TextAndAttachment = 0x11,
		[DisplayRepresentation("非電子的"), XmlRepresentation("non-electronic"), JsonPropertyValue("NON_ELECTRONIC_ASSIGNMENT_SUBMISSION")] NonElectronic = 0x100,
		[DisplayRepresentation("アップロードされた一つのファイルだけ"), XmlRepresentation("single-attachment"), JsonPropertyValue("SINGLE_ATTACHMENT_SUBMISSION")] SingleAttachment = 0x200,};
}

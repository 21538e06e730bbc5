using PandA.Score.Json;

namespace PandA.Score {
	internal sealed class Score {
		/// <summary>
		/// 採点済みの場合は点数、未採点の場合は NaN を返します。
		/// </summary>
		internal float Grade { get; set; }
		/// <summary>
		/// 満点の場合の得点
		/// </summary>
		internal float MaxScore { get; set; }
		/// <summary>
		/// 得点の百分率
		/// </summary>
		internal float Percentage => Grade / MaxScore * 100;
		/// <summary>
		/// 百分率を小数第 1 位までの文字列に変換したものを返します。未採点の場合は "-" を返します。
		/// </summary>
		internal string PercentageAsString => !float.IsNaN(Percentage) ? Percentage.ToString("0.0") : "-";

		/// <summary>
		/// 科目名
		/// </summary>
		internal string Lecture { get; set; }
		/// <summary>
		/// 授業 ID
		/// </summary>
		internal string LectureId { get; set; }
		/// <summary>
		/// 項目名
		/// </summary>
		internal string Title { get; set; }
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="grade">得点</param>
		/// <param name="maxScore">最大点数</param>
		/// <param name="lecture">科目名</param>
		/// <param name="lectureId">授業 ID</param>
		internal Score(object grade, float maxScore, string lecture, string lectureId, string title) {
			this.Grade = grade == null ? float.NaN : float.Parse(grade.ToString());
			this.MaxScore = maxScore;
			this.Lecture = lecture;
			this.LectureId = lectureId;
			this.Title = title;
		}
		/// <summary>
		/// 文字列に変換して返します。
		/// ex) 30/50
		/// ※未採点の場合は - になります。
		/// </summary>
		public override string ToString() {
			return !float.IsNaN(Grade) ? $"{Grade}/{MaxScore}" : "-";
		}
	}
}

using System.Collections.Generic;

using PandA.Score.Json;

namespace PandA.Score {
	internal sealed class Scores : System.Collections.IEnumerable {
		internal List<Score> ScoreList { get; set;}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal Scores() {
			this.ScoreList = new List<Score>();
		}

		/// <summary>
		/// PandA から取得した Json を Scores 型に変換することができる explicit 演算子です。
		/// </summary>
		/// <param name="jsonScores">キャストする Json オブジェクト</param>
		public static explicit operator Scores(JsonScores jsonScores) {
			Scores scores = new Scores();

			foreach (var lecture in jsonScores.Assignments) { // 科目
				foreach (var assignment in lecture.Assignments) { // 項目
					scores.ScoreList.Add(new Score(assignment.Grade, assignment.Points, lecture.SiteName, lecture.SiteId, assignment.ItemName));
				}
			}
			return scores;
		}

		/// <summary>
		/// foreach 文の本体が実行されるたびに現在の要素を返します。
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return this.ScoreList.GetEnumerator();
		}
	}
}

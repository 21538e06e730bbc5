/*
 * Builds the server data the tests run against: one user enrolled in six sites, site titles
 * carrying term and period prefixes, assignments, gradebook entries, one announcement and one text
 * file, plus helpers for the current term prefix and a free local port. Due and modified times are
 * computed from the clock when Make runs, so the assignments stay open whenever the tests run.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LmsServer;

namespace PandA.Tests;

/// <summary>The stand-in server's data for the tests: due times are relative to now.</summary>
internal static class TestData
{
  internal const string Site1 = "2026-110-0001-000", Site2 = "2026-110-0002-000", Site3 = "2026-110-0003-000";
  internal static readonly string Report = "5f0c2a44-8a1e-4d7e-9a0b-2c9d1b7e0a01", Exercise = "5f0c2a44-8a1e-4d7e-9a0b-2c9d1b7e0a02", Program = "5f0c2a44-8a1e-4d7e-9a0b-2c9d1b7e0a03", Statistics = "5f0c2a44-8a1e-4d7e-9a0b-2c9d1b7e0a05", Report2 = "5f0c2a44-8a1e-4d7e-9a0b-2c9d1b7e0a06", Intensive = "5f0c2a44-8a1e-4d7e-9a0b-2c9d1b7e0a07";

  /// <summary>
  /// Builds the bracket prefix for the current academic term, which starts in April: January to
  /// March belong to the previous year's 後期, April to September are 前期, the rest 後期. For example,
  /// in February 2027 Term("月", "1") gives [2026後期月1].
  /// </summary>
  internal static string Term(string day, string period)
  {
    var now = DateTime.Now;
    var year = now.Month < 4 ? now.Year - 1 : now.Year;
    return $"[{year}{(now.Month is > 3 and <= 9 ? "前期" : "後期")}{day}{period}]";
  }

  /// <summary>
  /// Several entries cover edge cases: Site3's period is a full-width digit, the 2026-999 site
  /// title has no bracket, the intensive site uses 集 and 中 in place of a day and period, one grade
  /// has no value and another stores its value as a JSON string.
  /// </summary>
  internal static Data Make() => new()
  {
    Users = [new User { Username = "alice", Password = "alice-pw", Sites = [Site1, Site2, Site3, "2026-999-0005-000", "2025-110-0006-000", "2026-120-0007-000"], Submissions = new() { [Exercise] = "提出日時 2026/12/01" } }],
    Sites =
    [
      new Site { Id = Site1, Title = Term("月", "1") + "情報学基礎" },
      new Site { Id = Site2, Title = Term("火", "3") + "線形代数" },
      new Site { Id = Site3, Title = Term("金", "５") + "プログラミング演習" },
      new Site { Id = "2026-999-0005-000", Title = "学生便覧 & お知らせ" },
      new Site { Id = "2025-110-0006-000", Title = "[2025前期火2]統計学" },
      new Site { Id = "2026-120-0007-000", Title = Term("集", "中") + "特論" },
    ],
    Assignments =
    [
      new Item { Id = Report, Site = Site1, Title = "レポート1", Due = DateTime.UtcNow.AddDays(3), Instructions = "<p>A4で<b>2枚</b>以内。</p>" },
      new Item { Id = Report2, Site = Site1, Title = "レポート2", Due = DateTime.UtcNow.AddDays(6), Instructions = "<p>続き</p>" },
      new Item { Id = Exercise, Site = Site2, Title = "演習問題3", Due = DateTime.UtcNow.AddDays(10), Instructions = "<p>問1から問5まで。</p>" },
      new Item { Id = Program, Site = Site3, Title = "課題プログラム", Due = DateTime.UtcNow.AddDays(20), Instructions = "" },
      new Item { Id = Intensive, Site = "2026-120-0007-000", Title = "特論レポート", Due = DateTime.UtcNow.AddDays(15), Instructions = "<p>集中講義</p>" },
      new Item { Id = Statistics, Site = "2025-110-0006-000", Title = "統計レポート", Due = DateTime.UtcNow.AddDays(30), Instructions = "<p>前年度の課題</p>" },
    ],
    Gradebook =
    [
      new Grade { Site = Site1, Item = "小テスト1", Points = 10, Value = System.Text.Json.JsonDocument.Parse("8.5").RootElement },
      new Grade { Site = Site2, Item = "期末試験", Points = 100 },
      new Grade { Site = "2025-110-0006-000", Item = "統計小テスト", Points = 20, Value = System.Text.Json.JsonDocument.Parse("\"15\"").RootElement },
    ],
    Announcements = [new Notice { Site = Site1, Title = "休講のお知らせ", Body = "<p>12月21日は<b>休講</b>です。</p>", Created = DateTime.UtcNow.AddDays(-1) }],
    Resources = [new FileItem { Site = Site1, Name = "第1回.txt", Type = "text/plain", Modified = DateTime.UtcNow.AddDays(-30), Text = "第1回の資料です。\n" }],
  };

  /// <summary>
  /// Port 0 lets the system pick an unused port; the listener is stopped before returning, so
  /// nothing listens there afterwards.
  /// </summary>
  internal static int FreePort()
  {
    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    var port = ((IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();
    return port;
  }
}

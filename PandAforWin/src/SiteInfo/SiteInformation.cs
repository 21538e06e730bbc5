/*
 * Application-side view of one site, built from JsonSiteInformation by an explicit conversion. The
 * conversion turns the numeric timestamps into DateTime, wraps the description in HtmlContent,
 * takes id, reference and title from the entity fields and converts the page list. The three page
 * properties find a page by either its Japanese or its English title.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PandA.Net;
using PandA.Utils;
using PandA.SiteInfo.Json;

namespace PandA.SiteInfo {
	internal sealed class SiteInformation {
		internal DateTime CreatedDate { get; set; }
		internal HtmlContent Description { get; set; }
		internal string Id { get; set; }
		internal DateTime LastModified { get; set; }
		internal string Owner { get; set; }
		internal string ProviderGroupId { get; set; }
		internal string Reference { get; set; }
		internal Dictionary<string, string> SiteOwner { get; set; }
		internal PageInformationList Pages { get; set; }
		internal string Title { get; set; }
		internal string Type { get; set; }

		// 「お知らせ」ページ
		internal PageInformation AnnouncementsPage {
			get {
				return GetPage("お知らせ", "Announcements");
			}
		}
		// 「課題」ページ
		internal PageInformation AssignmentPage {
			get {
				return GetPage("課題", "Assignments");
			}
		}
		// 「成績簿」ページ
		internal PageInformation GradebookPage {
			get {
				return GetPage("成績簿", "Gradebook");
			}
		}

		internal SiteInformation() { }

		/// <summary>
		/// Returns the first page, in list order, whose Title equals any of the given names, or
		/// null when none matches. Pages must be set first, as the conversion does, or Where throws
		/// on null.
		/// </summary>
		private PageInformation GetPage(params string[] title) {
			var t = Pages.Where(page => title.Contains(page.Title));
			return t.Any() ? t.First() : null;
		}

		public static explicit operator SiteInformation(JsonSiteInformation jsonInfo) {
			return new SiteInformation() {
				CreatedDate = TimeConverter.ToDateTime(jsonInfo.CreatedDate),
				Description = new HtmlContent(jsonInfo.Description),
				Id = jsonInfo.EntityId,
				LastModified = TimeConverter.ToDateTime(jsonInfo.LastModified),
				Owner = jsonInfo.Owner,
				ProviderGroupId = jsonInfo.ProviderGroupId,
				Reference = jsonInfo.EntityReference,
				SiteOwner = jsonInfo.SiteOwner,
				Pages = (PageInformationList)jsonInfo.SitePages,
				Title = jsonInfo.EntityTitle,
				Type = jsonInfo.Type
			};
		}
	}
}

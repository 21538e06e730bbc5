/*
 * Converts a deserialized site collection into a list of SiteInformation, applying the per-site
 * explicit conversion in JSON order; SiteInformationList starts out empty.
 */
using System.Collections.Generic;

using PandA.SiteInfo.Json;

namespace PandA.SiteInfo {
	internal sealed class SitesInformation {
		internal List<SiteInformation> SiteInformationList { get; set; } = new List<SiteInformation>();

		internal SitesInformation() { }

		public static explicit operator SitesInformation(JsonSitesInformation json) {
			SitesInformation info = new SitesInformation();

			foreach (var item in json.SiteInformation) info.SiteInformationList.Add((SiteInformation)item);

			return info;
		}
	}
}

/*
 * Lists two HTTP verbs, Get as 0 and Post as 1, with display strings matching the wire names.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using PandA.Alerts.Json;
using PandA.Utils;
using static PandA.Diagnostics.NetworkMonitoring;
using Path = System.IO.Path;

namespace PandA.Net.Server
{
	enum HttpRequestMethod : int
	{
		[DisplayRepresentation("GET")] Get,
		[DisplayRepresentation("POST")] Post,
	}
}

using System.Net.Http;
using System.Management;
using PandA.Net.Api;
using PandA.Net.Api.Events;
using PandA.Net.Api.Zoom;
using PandA.Utils;

namespace PandA.Zoom
{
	enum TargetTypes
	{
		Upcoming = 0,
		Previous = 1,
	}
}

/*
 * Selects upcoming or previous items, numbered 0 and 1.
 */
using System.Net.Http;
using System.Management;
using PandA.Utils;

namespace PandA.Zoom
{
	enum TargetTypes
	{
		Upcoming = 0,
		Previous = 1,
	}
}

/*
 * Log severities from Critical upward, with Error, Info and Verbose as aliases.
 */
namespace PandA
{
	enum LogLevel : byte
	{
		Critical    = 0x00,
		Warning     = 0x01,
		Information = 0x02,
		Debug       = 0x03,
		All         = 0xff,
		Error       = Critical,
		Info        = Information,
		Verbose     = All,
	}
}

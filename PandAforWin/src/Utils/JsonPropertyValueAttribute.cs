/*
 * An attribute that carries a string through StringValueAttribute under a JSON-specific name.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Xsl;

namespace PandA.Utils
{
	public class JsonPropertyValueAttribute : StringValueAttribute
	{
		public JsonPropertyValueAttribute(string value) : base(value)
		{
		}
	}
}

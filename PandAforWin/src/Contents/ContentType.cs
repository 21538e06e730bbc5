/*
 * Names the four kinds of course content: directory, file, BookRoll, URL.
 */
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using PandA.Contents;
using PandA.Utils;

namespace PandA.Contents
{
	enum ContentType { Directory, File, BookRoll, Url }
}

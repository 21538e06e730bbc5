using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using PandA.Contents;
using PandA.Net.Api;
using PandA.Net.Api.Events;
using PandA.Utils;

namespace PandA.Contents
{
	enum ContentType { Directory, File, BookRoll, Url }
}

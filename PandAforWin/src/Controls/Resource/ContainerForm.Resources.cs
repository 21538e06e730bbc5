/*
 * Declares the handler delegate for events that carry NodeEventArgs.
 */
using System.Windows.Forms;
using PandA.Contents;
using PandA.Net.Api;
using PandA.Net.Api.Events;
using PandA.Utils;
using PandA.Net.Server;

namespace PandA.Controls.Resource
{
	delegate void NodeEventHandler(object sender, NodeEventArgs e);
}

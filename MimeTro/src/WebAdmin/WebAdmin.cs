/*
 * A handler gets the sender and an array of user names.
 */
namespace MimeTro.WebAdmin
{
	public delegate void OnUserNamesSaveEventHandler(object Sender, string[] UserNames);
}

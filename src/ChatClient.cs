/// <summary>
/// The game's chat client: a Node chat connection to the socket.io chat server at the given
/// address, authenticated with the PlayFab session ticket.
/// </summary>
public class ChatClient : Node.ChatClient<ChatMessage>, IChatClient
{
    public ChatClient(string serverAddress) : base(serverAddress)
    {
    }
}

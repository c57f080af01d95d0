/// <summary>
/// The chat connection as the game uses it: the Node chat transport carrying the game's
/// ChatMessage.
/// </summary>
public interface IChatClient : Node.IChatClient<ChatMessage>
{
}

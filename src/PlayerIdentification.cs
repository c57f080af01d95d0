/// <summary>
/// Identifies a player's object by its PhotonView: the id is the view's id and the owner object is
/// the view's GameObject.
/// </summary>
public class PlayerIdentification : Identification
{
    public IPlayer Player { get; private set; }

    public PlayerIdentification(PhotonView view, IPlayer player)
        : base(view.viewID, view.gameObject.name, view.gameObject)
    {
        Player = player;
    }
}

// Stand-in for PUN's PhotonPlayer: one player of this process's rooms, with an actor number and custom properties.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name;
    }

    public int ID { get; internal set; }
    public bool isLocal { get; private set; }
    public Hashtable customProperties { get; } = new Hashtable();

    public string name { get; set; }

    public bool isMasterClient
    {
        get { return PhotonNetwork.room != null && PhotonNetwork.masterClient == this; }
    }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        // expectedValues are compared with the local copy and webForward is ignored, where PUN
        // leaves both to the server.
        if (propertiesToSet == null || !customProperties.Matches(expectedValues)) return;
        customProperties.MergeFrom(propertiesToSet);
        if (PhotonNetwork.room != null && PhotonNetwork.room.players.Contains(this))
            PhotonNetwork.SendToAll("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, name);
    }
}

// The older create button of the track list: it hosts the room the same way as the Photon one.
public class ButtonMultiplayerCreate : PhotonCreateRoomButton
{
}

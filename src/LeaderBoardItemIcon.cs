using System.Collections;
using LitJson;
using UnityEngine;

/// One leaderboard row: its flag, the player's avatar (asked from the game server once per player and kept in the
/// view's avatarImages) and the join/watch button for a friend who is playing.
public class LeaderBoardItemIcon : MonoBehaviour
{
    public UITexture avatar;
    public UITexture flag;
    public LeaderBoardJoinWatchButton joinWatchButton;
    public LeaderBoardView2 lview;
    public string CurrentProfileId;

    public void fillFlag()
    {
        flag = utiles.findChildByName<UITexture>(gameObject, "flag", false);
    }

    public void SetAvatar(Texture2D texture)
    {
        if (avatar == null) return;
        Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
        m.mainTexture = texture;
        avatar.material = m;
    }

    public void LoadAvatarFor(string guid)
    {
        string id = string.IsNullOrEmpty(CurrentProfileId) ? guid : CurrentProfileId;
        Texture2D known;
        if (lview != null && lview.avatarImages.TryGetValue(id, out known))
        {
            SetAvatar(known);
            return;
        }
        if (gameObject.activeInHierarchy) StartCoroutine(LoadAvatar(id));
    }

    IEnumerator LoadAvatar(string id)
    {
        WWWForm form = new WWWForm();
        form.AddField("userID", id);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp", form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) yield break;
        PlayerInfoReply reply = JsonMapper.ToObject<PlayerInfoReply>(www.text);
        if (!string.IsNullOrEmpty(reply.error) || string.IsNullOrEmpty(reply.avatar_url)) yield break;
        WWW image = new WWW(reply.avatar_url);
        yield return image;
        if (!string.IsNullOrEmpty(image.error)) yield break;
        if (lview != null) lview.avatarImages[id] = image.texture;
        // The row may show another player by now.
        if (id == CurrentProfileId) SetAvatar(image.texture);
    }
}

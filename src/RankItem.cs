/*
 * Fills one leaderboard row from a Photon player, a NetworkRigidbody or an AI player, and clears
 * it for reuse. Each Setup overload sets the highlight background, rank, name, scores, badge and
 * flag or face picture. The Photon overloads also fetch the avatar through LoadImageUrl and then
 * LoadImage, which register finished pictures with DownloadManager so other rows reuse them. A
 * static dictionary keyed by player ID stops rows from requesting the same player twice.
 * shownPlayerId keeps a late download off a row that has moved on to another player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;


public class RankItem : MonoBehaviour {
    public UITextureDynamic bgTexture;
    public UITextureDynamic bgTexture_me;
    public UITexture avatar;
    public UITextureDynamic vipTexture;
    public UITextureDynamic flagTexture;
    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel countLabel;
    public UILabel scoreLabel;
    public UISlider powerSlider;

    GameSession session;

    bool avatarImageIsLoaded = false; // if avatar image is loaded
    string avatarPlayerId = string.Empty; // the player ID of the loaded avatar image
    string shownPlayerId = string.Empty; // the player ID this row currently shows

    // Checks if given playerId==avatarPlayerId and if avatarImageIsLoaded=TRUE
    bool IsAvatarLoadedForPlayerId (string playerId) { return (avatarImageIsLoaded && avatarPlayerId == playerId); }
    
    // Sets avatarImageIsLoaded to TRUE, and avatarPlayerId to playerId
    void SetAvatarLoadedForPlayerId (string playerId) { 
        avatarPlayerId = playerId;
        avatarImageIsLoaded = true;
    }

    // Use this for initialization
    void Start () {
        // defaultAvatar is static, so the material of the first row that starts with an avatar
        // becomes the fallback every row restores in Clear, SetAvatar and failed downloads.
        if (defaultAvatar == null && avatar) 
            defaultAvatar = avatar.material;

        session = GameSession.Instance;
        avatarImageIsLoaded = false; // Initially there's no image to load, will start loading first image on Setup

        avatarPlayerId = string.Empty; // Initially there's no loaded avatar image
	}
	
	/// <summary>
	/// Blanks the row for reuse by hiding both backgrounds, the badge, the flag and the slider and
	/// emptying every label. The avatar returns to the shared default and the loaded flag and ID
	/// are reset, so the next Setup looks the avatar up again. Without a default material the
	/// avatar and its loaded state stay as they were.
	/// </summary>
	public void Clear()
	{
		if(bgTexture)
			bgTexture.gameObject.SetActive(false);

        if (bgTexture_me)
            bgTexture_me.gameObject.SetActive(false);

        // Cleared so that a download still running for the previous player is not applied to this
        // row.
        shownPlayerId = string.Empty;
        if (avatar) {
            if (defaultAvatar) {
                avatar.material = defaultAvatar;
                avatarImageIsLoaded = false; // reset downloading, coz if not size is default

                avatarPlayerId = string.Empty;
            }
        }

            
		if(vipTexture) vipTexture.File = string.Empty;
		if(vipTexture) vipTexture.SetEnabled(false);

		if(flagTexture) flagTexture.File = string.Empty;
		if(flagTexture) flagTexture.SetEnabled(false);
		
		if(rankLabel) rankLabel.text = string.Empty;
		if(nameLabel) nameLabel.text = string.Empty;
		if(countLabel) countLabel.text = string.Empty;
		if(scoreLabel) scoreLabel.text = string.Empty;
		
		if(powerSlider) powerSlider.sliderValue = 0;
		
		if(powerSlider) powerSlider.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Rally variant of Setup that shows elapsed rally time in place of a score and returns
	/// nothing. The avatar, badge and flag steps mirror Setup(PhotonPlayer, int), but there is no
	/// watcher badge here.
	/// </summary>
	public void SetupWithTime(PhotonPlayer pInfo, int rank)
	{	
		if(bgTexture)
			bgTexture.gameObject.SetActive(!pInfo.isLocal);
		if (bgTexture_me)
			bgTexture_me.gameObject.SetActive(pInfo.isLocal);
		
		// A missing time is stored back as 0.0 so the cast below finds a boxed double; a value
		// stored as any other numeric type would make that cast throw.
		if (!pInfo.customProperties.ContainsKey("rallytime")) {
			double rallytime = 0.0;
			pInfo.customProperties["rallytime"] = rallytime;
		}
		
		double rallyTime = (double)pInfo.customProperties["rallytime"];
		// A time of zero or less means no finished rally and shows dashes. Otherwise the format
		// "#.#" keeps one decimal, so 12.36 shows as "12.4", and a negative rank leaves the rank
		// label blank.
		if (rallyTime <= 0) {
			rankLabel.text = "-";
			countLabel.text = "-";
		} else {
			rankLabel.text = (rank < 0)? string.Empty : "" + rank;
			countLabel.text = rallyTime.ToString("#.#");
		}
		
		
		// When ConfigFile.underDebugging is set, the room's master client gets a trailing
		// asterisk.
		if(ConfigFile.underDebugging) nameLabel.text = pInfo.name + (pInfo.isMasterClient? "*":string.Empty);
		else nameLabel.text = pInfo.name;

		// check avatar
		string playerId = string.Empty;
		// The ID property may hold any type, and concatenating it with an empty string gives its
		// string form. A row without an ID skips the avatar step.
		if( pInfo.customProperties.ContainsKey("ID") )
			playerId = "" + pInfo.customProperties["ID"];
		shownPlayerId = playerId;

		if(!string.IsNullOrEmpty(playerId)) {
			// A download already registered for this user is shown, not fetched again, once for
			// each player the row shows; an id this row already finished is not fetched again.
			DownloadTask downloadTask = DownloadManager.GetByUserId(playerId);			
			if(downloadTask != null && !IsAvatarLoadedForPlayerId(playerId))
			{
				SetAvatar(downloadTask.texture);
				SetAvatarLoadedForPlayerId(playerId);
			}
			if(downloadTask == null && !IsAvatarLoadedForPlayerId(playerId))
			{
				StartCoroutine(LoadImageUrl(playerId));
			}
		}
		
		if(vipTexture)
		{
			// Badges are checked in a fixed order and the first true flag wins, so a player who is
			// both VIP and SandKing shows the VIP badge. Each key is tested before the bool cast,
			// which needs a boxed bool.
			if(pInfo.customProperties.ContainsKey("SessionVip") && (bool)pInfo.customProperties["SessionVip"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "VIP_badge32X32";
			}
			else if(pInfo.customProperties.ContainsKey("SessionSandKing") && (bool)pInfo.customProperties["SessionSandKing"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "SK_badge32X32";
			}
			else if(pInfo.customProperties.ContainsKey("SessionBeast") && (bool)pInfo.customProperties["SessionBeast"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "BEAST_badge32X32";			
			}
			else if(pInfo.customProperties.ContainsKey("SessionClubCar") && (bool)pInfo.customProperties["SessionClubCar"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "Club_badge32X32";			
			}
			else
			{
				vipTexture.SetEnabled(false);
			}
		}
		
		if(flagTexture)
		{
			// A custom face picture takes priority over the country flag. It is decoded once from
			// the Image bytes and cached on the player's NetworkRigidbody so later refreshes reuse
			// it. If no rigidbody is found, the flag keeps its previous state.
			if(pInfo.customProperties.ContainsKey("Image"))
			{
				NetworkRigidbody rigidbody = NetworkRigidbody.Get(pInfo);
				if(rigidbody != null)
				{
					if(rigidbody.faceImage != null)
					{
						flagTexture.SetTexture(rigidbody.faceImage);
					}
					else
					{
						byte[] facedata = (byte[])pInfo.customProperties["Image"];
						// LoadImage replaces the 2x2 size with the size of the decoded picture.
						Texture2D faceImage = new Texture2D(2, 2);
						faceImage.LoadImage(facedata);
						flagTexture.SetTexture(faceImage);
						rigidbody.faceImage = faceImage;
					}
				}
			}
			else if(pInfo.customProperties.ContainsKey("Country"))
			{
				flagTexture.SetEnabled(true);
				string country = (string)pInfo.customProperties["Country"];
				// For example, Country "DE" loads the file "flags/flag_DE".
				flagTexture.File = "flags/flag_" + country;			
			}
			else
			{
				flagTexture.SetEnabled(false);
			}
		}
	}
	
	/// <summary>
	/// Fills the row for a match scoreboard and returns the player's score, with a watcher's -1
	/// returned as 0. Missing score values are written back into the player's local custom
	/// properties so later reads and casts find ints.
	/// </summary>
	public int Setup(PhotonPlayer pInfo, int rank)
	{
		if(bgTexture)
			bgTexture.gameObject.SetActive(!pInfo.isLocal);

        if (bgTexture_me)
            bgTexture_me.gameObject.SetActive(pInfo.isLocal);
		
		rankLabel.text = (rank < 0)? string.Empty	: "" + rank;
		
		int ping = 0;
		if(pInfo.customProperties.ContainsKey("ping"))
			ping = (int)pInfo.customProperties["ping"];

        // Debug builds also append the ping property, e.g. "Player*(85)" for a master client with
        // ping 85.
        if (ConfigFile.underDebugging)
            nameLabel.text = pInfo.name + (pInfo.isMasterClient ? "*" : string.Empty) + "(" + ping + ")";
        else nameLabel.text = pInfo.name;


        // A watcher is forced to -1 in both score properties, which blanks both score labels and
        // makes the method return 0.
        if (pInfo.customProperties.ContainsKey("watcher") && (bool)pInfo.customProperties["watcher"]) {
            pInfo.customProperties["score"] = -1;
            pInfo.customProperties["stats_score"] = -1;
        }
        else if (!pInfo.customProperties.ContainsKey("score")) {
            pInfo.customProperties["score"] = 0;
        }
        
		// This cast and the one for stats_score need boxed ints. The defaults written above
		// guarantee that both keys exist.
		int score = (int)pInfo.customProperties["score"];
		if(score == -1) countLabel.text = string.Empty;
		else countLabel.text = "" + score;


        if (!pInfo.customProperties.ContainsKey("stats_score")) {
            pInfo.customProperties["stats_score"] = 0;
        }

		int score2 = (int)pInfo.customProperties["stats_score"];
		
		if(scoreLabel)
		{
			if(score2 == -1)
				scoreLabel.text = string.Empty;
			else
				scoreLabel.text = "" + score2;
		}

        string playerId = string.Empty;
        if (pInfo.customProperties.ContainsKey("ID"))
            playerId = "" + pInfo.customProperties["ID"];
        shownPlayerId = playerId;
		
        // A coroutine cannot be started on an inactive GameObject, so an inactive row skips the
        // avatar step and picks it up on a later Setup.
        if (!string.IsNullOrEmpty(playerId) && gameObject.activeInHierarchy) {

            DownloadTask downloadTask = DownloadManager.GetByUserId(playerId);
            if (downloadTask != null && !IsAvatarLoadedForPlayerId(playerId)) {
                SetAvatar(downloadTask.texture);
                SetAvatarLoadedForPlayerId(playerId);
            }

            if (downloadTask == null && !IsAvatarLoadedForPlayerId(playerId)) {
                StartCoroutine(LoadImageUrl(playerId));
            }
        }
		
		if(vipTexture)
		{
			// Watchers show the eye icon ahead of any session badge; the remaining order matches
			// SetupWithTime.
			if(pInfo.customProperties.ContainsKey("watcher") && (bool)pInfo.customProperties["watcher"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "eye_icon";
			}
			else if(pInfo.customProperties.ContainsKey("SessionVip") && (bool)pInfo.customProperties["SessionVip"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "VIP_badge32X32";
			}
			else if(pInfo.customProperties.ContainsKey("SessionSandKing") && (bool)pInfo.customProperties["SessionSandKing"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "SK_badge32X32";
			}
			else if(pInfo.customProperties.ContainsKey("SessionBeast") && (bool)pInfo.customProperties["SessionBeast"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "BEAST_badge32X32";			
			}
			else if(pInfo.customProperties.ContainsKey("SessionClubCar") && (bool)pInfo.customProperties["SessionClubCar"])
			{
				vipTexture.SetEnabled(true);
				vipTexture.File = "Club_badge32X32";			
			}
			else
			{
				vipTexture.SetEnabled(false);
			}
		}
		
		if(flagTexture)
		{
			if(pInfo.customProperties.ContainsKey("Image"))
			{
				NetworkRigidbody rigidbody = NetworkRigidbody.Get(pInfo);
				if(rigidbody != null)
				{
					if(rigidbody.faceImage != null)
					{
						flagTexture.SetTexture(rigidbody.faceImage);
					}
					else
					{
						byte[] facedata = (byte[])pInfo.customProperties["Image"];
						Texture2D faceImage = new Texture2D(2, 2);
						faceImage.LoadImage(facedata);
						flagTexture.SetTexture(faceImage);
						rigidbody.faceImage = faceImage;
					}
				}
			}
			else if(pInfo.customProperties.ContainsKey("Country"))
			{
				flagTexture.SetEnabled(true);
				string country = (string)pInfo.customProperties["Country"];
				flagTexture.File = "flags/flag_" + country;			
			}
			else
			{
				flagTexture.SetEnabled(false);
			}
		}

        // -1 is returned as 0; any other score, negative ones included, is returned unchanged.
        if (score == -1) return 0;
        return score;
	}
	
	
	/// <summary>
	/// Fills the row from a NetworkRigidbody and highlights it when it is the session's own
	/// rigidPlayer. The avatar, badge and flag are left as they are, and the score is returned with
	/// -1 mapped to 0.
	/// </summary>
	public int Setup(NetworkRigidbody pInfo, int rank)
	{
        
		// Setup can run before Start has fetched the session, so the session is looked up here
		// when still missing.
		if(session == null) session = GameSession.Instance;
		
		if(bgTexture)
			bgTexture.gameObject.SetActive(pInfo != session.rigidPlayer);
		
		if(bgTexture_me)
			bgTexture_me.gameObject.SetActive(pInfo == session.rigidPlayer);
		
		rankLabel.text = (rank < 0)? string.Empty	: "" + rank;
		nameLabel.text = pInfo.name;
		
		int score = pInfo.score;
		if(score == -1) countLabel.text = string.Empty;
		else countLabel.text = "" + score;
		
		int score2 = pInfo.stats_score;
		if(scoreLabel)
		{
			if(score2 == -1) scoreLabel.text = string.Empty;
			else scoreLabel.text = "" + score2;
		}

        if (score == -1) return 0;
        return score;
	}
	
	
	/// <summary>
	/// Fills the row for an AI player with the plain background and hides the avatar, badge, flag
	/// and slider. The rank is printed even when negative, and the score is returned unchanged.
	/// </summary>
	public int Setup(FollowCone.AIPlayerInfo pInfo, int rank)
	{
		if(bgTexture)
			bgTexture.gameObject.SetActive(true);
		if(bgTexture_me)
			bgTexture_me.gameObject.SetActive(false);
		
		rankLabel.text = "" + rank;
		nameLabel.text = pInfo.name;
		
		countLabel.text = "" + pInfo.score;
		
		if(avatar)
			avatar.gameObject.SetActive(false);
		
		vipTexture.SetEnabled(false);
		flagTexture.SetEnabled(false);
		
		powerSlider.gameObject.SetActive(false);
		
		return pInfo.score;
	}

    // Use this static material as default avatar image
    private static UnityEngine.Material defaultAvatar = null;

    // static imges
	static private Dictionary<string, string> images = new Dictionary<string, string>();
    /// <summary>
    /// First stage of the avatar fetch: posts the player ID to the server's get_player_info
    /// endpoint and passes the returned avatar URL to LoadImage. The static images map marks the ID
    /// before the request, so any row asking for that ID meanwhile or later returns at once.
    /// </summary>
    IEnumerator LoadImageUrl(string id) {
        
        string image_url = string.Empty;
        if(images.ContainsKey(id))
		{
			yield break;
		}

		images[id] = "downloading";
        
        Debug.Log("======================== LoadImageUrl " + id);
        WWWForm form = new WWWForm();
        // The user ID is sent joined to the bundle identifier by a fixed separator, and the bundle
        // is also sent as its own field.
        id = id + "_#$_" + GameConfig.bundleIdentifier;
        form.AddField("userID", id);
		form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW imageUrlFinder = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp", form);
        yield return imageUrlFinder;
        
        // The joined ID goes through utiles.GetFirstPartId before it is used as a key and passed
        // on.
        id = utiles.GetFirstPartId(id);
		
		if(string.IsNullOrEmpty(imageUrlFinder.error))
		{
            PlayerInfoReply replay = JsonMapper.ToObject<PlayerInfoReply>(imageUrlFinder.text);
            if (string.IsNullOrEmpty(replay.error)) {
                // The "downloading" marker is replaced by the URL, which may be empty; LoadImage
                // then falls back to a profile lookup.
                images[id] = replay.avatar_url;

                StartCoroutine(LoadImage(id, replay.avatar_url));
            }
            else {
                // A reply carrying an error drops the map entry so that a later request may try
                // again. This row is still marked loaded, so it won't request the ID again itself.
                images.Remove(id);
                SetAvatarLoadedForPlayerId(id); // set as loaded since no image to load
            }
		}
	}
	
	/// <summary>
	/// Second stage: downloads the picture and shows it only if this row still displays that ID. It
	/// registers the texture with DownloadManager for other rows and marks the ID loaded for this
	/// row. Failures are also marked loaded, so a row never retries a player it has already tried.
	/// </summary>
	IEnumerator LoadImage(string id, string image_url) {

        id = utiles.GetFirstPartId(id);
		
		// An empty URL falls back to the image field of a web profile lookup that uses
		// ConfigFile.APIKey.
		if(string.IsNullOrEmpty(image_url))
		{
			string url = "https://www.googleapis.com/plus/v1/people/" + id + "?fields=image&key=" + ConfigFile.APIKey;
            WWW wwwGoogleImgUrl = new WWW(url);
            yield return wwwGoogleImgUrl;
            
            if (string.IsNullOrEmpty(wwwGoogleImgUrl.error) == true) {
                GoogleImage av = JsonMapper.ToObject<GoogleImage>(wwwGoogleImgUrl.text); // parse google JSON
                
                int imgsize = 32;
                // Rewrites the "sz=50" part of the returned URL to "sz=" plus imgsize, here
                // "sz=32"; a URL without that text is used unchanged.
                av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);
				
                WWW www = new WWW(av.image.url);
				yield return www;
				
				if(string.IsNullOrEmpty(www.error) == true)
				{
					// The row may have been cleared or given another player while the download
					// ran; the texture is then kept only in DownloadManager.
					if (id == shownPlayerId) SetAvatar(www.texture);
                    SetAvatarLoadedForPlayerId(id); // this will prevent second reference to google image load
                    DownloadManager.AddTexture(av.image.url, www.texture, id );	
				}
				else{
					// A failed picture or lookup restores the shared default material.
					if (avatar) avatar.material = defaultAvatar;
                    SetAvatarLoadedForPlayerId(id);
                }
            } else {
                if (avatar) avatar.material = defaultAvatar;
                SetAvatarLoadedForPlayerId(id);
            }
		}
		else
		{
			WWW www = new WWW(image_url);
			yield return www;
			
			if(string.IsNullOrEmpty(www.error) == true)
			{
				if (id == shownPlayerId) SetAvatar(www.texture);
				DownloadManager.AddTexture(image_url, www.texture, id);
			}
            SetAvatarLoadedForPlayerId(id); // add to loaded, so there won't be second call f this image
        }
    }
	
	/// <summary>
	/// Wraps the texture in a new material using the "Unlit/Transparent Colored" shader and assigns
	/// it to the avatar; a null texture restores the shared default instead.
	/// </summary>
	void SetAvatar(Texture2D texture)
	{
		if(texture != null)
		{
			Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
			material.mainTexture = texture;
			if (avatar) avatar.material = material;
		}
		else
		{
			if (avatar) avatar.material = defaultAvatar;
		}			
	}
}

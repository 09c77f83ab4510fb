/*
 * Uploads a profile's recorded action file to the server and applies the scores that come back.
 * The Start coroutine waits while another upload holds the same Profile, then claims it through
 * Uploading and waits for Writing to clear. It then flushes the profile, reads the whole .data
 * file and posts it with the user's credentials. On success it deletes the file, maps the first
 * reply line onto PostGameDataReturn, passes it to GameData.Current.SetData when Error is empty,
 * spawns high-score getter objects and fires OnSucceed. Every failure path fires OnFailed, and
 * each outcome destroys the uploader's own GameObject, so one instance performs one upload.
 */
using System;
using System.IO;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mirrors the JSON object the server returns; JsonMapper fills these public fields by name, so a
/// renamed field is no longer populated.
/// </summary>
public class PostGameDataReturn
{
    public int           score;
    public int           day_score;
    public int           week_score;
    public int           month_score;
    public int           easy_score;
    public int           hard_score;
    public int           medium_score;
    public int           multi_score;
    public int           competition_score;
    public Achivements   achivements;
    public bool          need_avatar;
    public int           gold_medals;
    public int           silver_medals;
    public int           bronze_medals;
    public int           ad_video_watched_max;
    public int           rank;
    /// <summary>
    /// A non-empty Error makes Start skip SetData, but the upload still counts as succeeded.
    /// </summary>
    public string        Error;
}



/// <summary>
/// Nested achievement counters inside the reply; like PostGameDataReturn, each field is matched to
/// a JSON key by its exact name.
/// </summary>
public class Achivements
{
    public int 	free_goal_max = 0;
    public int 	online_goal = 0;
    public int 	online_goal_max = 0;
    public int	supply_used = 0;
    public int	moga_play;

    public string			userID = string.Empty;

    //for football
    public int football_win;
    public int football_lose;
    public int football_draw;
    public int football_complete_game;
    public int football_highest_score;
    public int football_hot_trick;
    public int football_save_goal;
    public int football_shame_goal;
    public int football_pool_shot_goal;
    public int football_overtime_goal;
    public int football_long_goal;
    public int football_extra_time_added;
    public int football_goal_count;

    public int football_score;
    //end FOOTBALL

    public bool           done_goal = false;
 
    public int            goal_count;
    public int            easy_cones;
    public int            medium_cones;
    public int            hard_cones;
    public int            multi_cones;
    public int            fire_drift_solo;
    public int            fire_drift_multi;
    public int            fire_drift_multi_5;
    public int            _360_1;
    public int            _360_10;
    public int            _360_20;
    public int            _360_50;
    public int            wheelie_v1;
    public double            wheelie;
    public double            football_wall_walk;

    public int            wheelie_1;
    public int            wheelie_2;
    public int            wheelie_3;
    public int            wheelie_4;
    public int            wheelie_front;
    public int            wheelie_rear;
    public int            wheelie_side;

    public int            one_tyres_burst;
    public int            two_tyres_burst;
    public int            four_tyres_burst;
    public int            airport_burst_1;
    public int            airport_burst_5;
    public int            airport_burst_20;
    public int            airport_burst_200;

    public int            video_recorded;

    public int            credit_visit;
    public int            nos_used;

    public double            dune;
    public int            smoke_used;
    public int            effect_used;
 
    public int            ad_video_watched;
    public int            ad_video_watched_v1;
    /// <summary>
    /// Starts as an empty dictionary, whereas items further down starts null.
    /// </summary>
    public Dictionary<string,int>  car_ad_video_watched = new Dictionary<string, int>();
    public int            profile_page_visited;
    public int            application_started;
    public bool           failed;
    public int            snowman_hit;
    public int            snowman_hat_off;
 
    public int            dune_5_seconds;
    public int            dune_4_seconds;
    public int            dune_3_seconds;
    public int            dune_2_seconds;
    public int            dune_1_seconds;

    public int            falcon_sits_on_car_hood;
    public int            tiger_hits;

    public double            race;
    public double            race2;
    public double            air_time_best;
    public double            air_time_total;

    public double  			 online_nos_time_total;
    public double  			 online_nos_time_max;
    public double			 online_jump_time_total;
    public double			 online_jump_time_max;

    public double 			 online_wallwalk = 0;

    public int 				online_game_count;
    public int 				online_day_count;
    public int 				online_night_count;
    public int 				online_win;

    public int 				save_decal;

    public int 				fly_save_count;
    public int 				fly_kick_count;

    public int 				lone_ranger_count;



    public SessionAchivements session;
    public Dictionary<string,int>  items;
    public bool           done_wheeldeal;
    public bool           done_TigerHits;
    public bool           done_FalconSitsOnCarHood;
    public bool           done_HatsOff;
    public bool           done_SnowManBursted;
    public bool           done_BulbBurstSingle;
    public bool           done_BlownTire;
    public bool           done_RecordVideo;
    public bool           done_Doughnut;
    public bool           done_Wheelie;
    public bool           done_SideWheel;
}

public class SessionAchivements
{      
}

public class GameDataUploader : MonoBehaviour {

    /// <summary>
    /// Shape of the first reply line from the avatar endpoint; only Error is checked.
    /// </summary>
    private class UploadAvaterReturn
    {
        public string Message;

        public string Error;
    }

    /// <summary>
    /// OnSucceed and OnFailed are invoked without a null check, so both must be assigned before
    /// Start runs.
    /// </summary>
    public System.Action OnSucceed;

    public System.Action OnFailed;

    /// <summary>
    /// Must be set before Start runs; its Uploading, Writing, Guid, FileSize and TotalUploaded
    /// members drive the whole upload.
    /// </summary>
    public GameData Profile;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.2f);
        // Polls once a second while another uploader has marked this Profile as uploading, then
        // claims it by setting the flag.
        while (Profile.Uploading)
        {
            yield return new WaitForSeconds(1.0f);
        }

        Profile.Uploading = true;

        // Polls every 0.1 s until Writing is false, then calls FlushAndClose before the file is
        // opened for reading.
        while (Profile.Writing)
        {
            yield return new WaitForSeconds(0.1f);
        }

        Profile.FlushAndClose();

        String url = ConfigFile.SERVER_URL + "PostGameData";

        byte[] Data = null;
        BinaryReader reader = null;

        try
        {
            // OpenOrCreate means a missing file is created empty and then caught by the
            // zero-length branch below instead of throwing.
            FileStream file = new FileStream(Application.persistentDataPath + "/" + Profile.Guid + ".data", FileMode.OpenOrCreate);
            Profile.FileSize = file.Length;
            if (Profile.FileSize == 0)
            {
                file.Close();

                Debug.LogError("Empty File");

                OnFailed();

                Destroy(gameObject);

                yield break;
            }

            reader = new BinaryReader(file);

            // Reads the whole file in a single call, with Length cast to int for ReadBytes.
            Data = reader.ReadBytes((int)file.Length);
        }
        catch (Exception e)
        {
            Debug.LogException(e);

            OnFailed();

            Destroy(gameObject);

            // reader is non-null only if the exception came after the BinaryReader was built, so
            // only then is it closed here.
            if (reader != null)
            {
                reader.Close();
            }

            yield break;
        }

        try
        {
            // Closing the reader also closes the underlying FileStream, which releases the file
            // before it is deleted after a successful post.
            reader.Close();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        WWWForm form = new WWWForm();
        // Exceptions while adding fields are only logged, so the request is still sent with
        // whatever fields were added.
        try
        {
            form.AddField("user", ConfigFile.UserId);
            form.AddField("accessToken", ConfigFile.UserToken);
            string playerName = PlayerPrefsWrapper.GetString("playerName", string.Empty);
            form.AddField("userName", playerName);
            string guid = PlayerPrefsWrapper.GetString("GUI", string.Empty);
            form.AddField("guid", guid);
            form.AddField("version", 15);
            form.AddField("bundle", GameConfig.bundleIdentifier);

            form.AddBinaryData("actions", Data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        WWW www = new WWW(url, form);

        // Suspends the coroutine until the request completes or fails.
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);

            OnFailed();

            Destroy(gameObject);

            // Destroy takes effect only at the end of the frame, so this SaveProfile call still
            // runs; on this path the data file stays on disk.
            GameData.Current.SaveProfile();
        }
        else
        {
            try
            {
                // The file is deleted as soon as the post succeeds, before the reply is parsed,
                // and a failed delete is only logged.
                File.Delete(Application.persistentDataPath + "/" + Profile.Guid + ".data");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            PostGameDataReturn postReply = null;
            try
            {
                // Only the first line of the response is parsed; anything after the first newline
                // is ignored.
                postReply = JsonMapper.ToObject<PostGameDataReturn>  (www.text.Split(new char[] { '\n' })[0]);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                OnFailed();
                Destroy(gameObject);
                GameData.Current.SaveProfile();

                yield break;
            }
            if (string.IsNullOrEmpty(postReply.Error))
            {
                GameData.Current.SetData(postReply);
            }

            //Get HighScore
            var getDuneScoreObject = new GameObject();
            var getRaceScoreObject = new GameObject();
            getDuneScoreObject.name = "(selfdestruct)dunescoregetter";
            getRaceScoreObject.name = "(selfdestruct)racescoregetter";
            getDuneScoreObject.AddComponent<GetDuneHighscore>();
            getRaceScoreObject.AddComponent<GetRaceHighscore>();

            // Adds the byte count of the uploaded file, so a 2048-byte file raises TotalUploaded
            // by 2048.
            Profile.TotalUploaded += Data.Length;

            OnSucceed();

            Destroy(gameObject);

            Debug.Log("Uploading Data Succeed");
        }
    }

    /// <summary>
    /// Posts the authenticated social user's avatar, and returns without a request if the user is
    /// not authenticated or has no image.
    /// </summary>
    IEnumerator uploadImage()
    {
        if (!Social.localUser.authenticated)
        {
            yield break;
        }

        if (Social.localUser.image == null)
        {
            yield break;
        }

        String url = ConfigFile.SERVER_URL + "post_avatar.jsp";
        WWWForm form = new WWWForm();

        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);

        form.AddField("bundle", GameConfig.bundleIdentifier);

        Debug.Log("GAMEDATAUPLOADER : POSTING AVATAR");

        // The image is attached only when both sides exceed 76 pixels, so 76×76 is skipped but
        // 77×77 is sent; otherwise the form goes out without an image field.
        if (Social.localUser.image != null && Social.localUser.image.width > 76 && Social.localUser.image.height > 76)
        {
            Debug.Log("Posting avatar : width = " + Social.localUser.image.width + " height = " + Social.localUser.image.height);
            form.AddBinaryData("image", Social.localUser.image.EncodeToJPG());
        }
        else
        {
            Debug.Log("Posting avatar : NOT UPLOADING EITHER IMAGE IS NULL OR LESS THAN 76");
        }

        WWW www = new WWW(url, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
        }
        else
        {
            // Parses the first reply line and logs a server Error; no callbacks fire in either
            // outcome.
            UploadAvaterReturn reply = JsonMapper.ToObject<UploadAvaterReturn>(www.text.Split(new char[] { '\n' })[0]);

            if (!string.IsNullOrEmpty(reply.Error))
            {
                Debug.LogError(reply.Error);
            }
        }

        yield return null;
    }
}

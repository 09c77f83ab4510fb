/*
 * Holds one news entry as strings, along with its downloaded texture and read and download flags.
 * Its two timestamps are parsed to long on first request and then cached.
 */
using LitJson;
using System;

public class IMNews
{
    public string createTime;
    public string updateTime;
    public string expireTime;
    public string header;
    public string icon;
    public string detail;

    public string image;
    public string link;

    public string linkLabel;

    private UnityEngine.Texture2D _texture;
    

    public bool imageDownloaded = false;
    public bool imageDownloading = false;

    public bool read = false;

    /// <summary>
    /// -1 means not yet parsed. A timestamp that really parses to -1 is parsed again on every call,
    /// and a non-numeric string throws FormatException each time.
    /// </summary>
    private long _creationTime = -1;
    private long _updateTime = -1;

    public IMNews()
    {
        
    }

    public UnityEngine.Texture2D getImageTexture()
    {
        return _texture;
    }

    public void setImageTexture(UnityEngine.Texture2D texture)
    {
        _texture = texture;
    }

    /// <summary>
    /// The ID is just createTime, so two entries created at the same time share an ID.
    /// </summary>
    public string id
    {
        get
        {
            return createTime;
        }
    }

    public long creationTimeInLong()
    {
        if (_creationTime == -1)
        {
            _creationTime = Convert.ToInt64(createTime);
        }

        return _creationTime;
    }

    public long updateTimeInLong()
    {
        if (_updateTime == -1)
        {
            _updateTime = Convert.ToInt64(updateTime);
        }

        return _updateTime;
    }

    public string ToJson()
    {
        return JsonMapper.ToJson(this);
    }
}

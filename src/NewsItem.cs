using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NewsItem : BetterListItem
{
    public UITexture icon;
    public UITextureDynamic unreadBg;
    public UILabel subject;
    public UILabel time;

    public IMNews news;

    private int index = -1;

    /// <summary>
    /// Shared by all rows: the first row to wake stores the scene's icon material as the fallback
    /// for missing or failed icons.
    /// </summary>
    private static Material defaultAvatar = null;

    protected void Awake()
    {
        base.Awake();
        if (defaultAvatar == null)
        {
            defaultAvatar = icon.material;
        }
    }

    /// <summary>
    /// A download flagged as running but unfinished was stopped when this row was disabled, so the
    /// flag is cleared to let Setup start it again.
    /// </summary>
    protected void OnEnable()
    {
        if (news != null && news.imageDownloading && !news.imageDownloaded)
        {
            news.imageDownloading = false;
        }
        
        if (news != null && news.imageDownloaded)
        {
            this.SetAvatar(news.getImageTexture());
        }

        
    }

    /// <summary>
    /// Coroutines stop with the object, so an unfinished download is un-flagged rather than left as
    /// running forever.
    /// </summary>
    protected void OnDisable()
    {
        if (news != null && news.imageDownloading && !news.imageDownloaded)
        {
            news.imageDownloading = false;
        }
    }

    /// <summary>
    /// Pressing or dragging a row pauses camera rotation briefly (0.2 s on press, 0.1 s on drag) so
    /// scrolling the list does not also turn the scene.
    /// </summary>
    void OnPress(bool pressed)
    {

        if (pressed)
        {
            CameraRotate camRotate = CameraRotate.instance;
            if (camRotate == null)
            {
                camRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
            }

            if (camRotate == null)
            {
                return;
            }

            if (camRotate.DisableRotating < 0.2f)
            {
                camRotate.DisableRotating = 0.2f;
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        CameraRotate camRotate = CameraRotate.instance;
        if (camRotate == null)
        {
            camRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;


        }

        if (camRotate == null)
        {
            return;
        }

        if (camRotate.DisableRotating < 0.1f)
        {
            camRotate.DisableRotating = 0.1f;
        }
    }

    void OnClick()
    {
        Debug.Log("OnClick");
    }

    /// <summary>
    /// Populate the item's data using the news entry.
    /// </summary>

    public void Setup(IMNews n, int itemIndex)
    {
        // Rows may be set up before Unity calls Awake, so it is run here to get the fallback
        // material first.
        if (!inited) { Awake(); }
        news = n;

        index = itemIndex;

        if (news != null)
        {
            this.transform.localScale = targetScale;

            subject.text = news.header;

            long epoch = Convert.ToInt64(news.createTime);
            DateTime time = utiles.UnixTimeStampToDateTime(epoch);
            this.time.text = time.ToString("MMMM dd, yyyy");

            // The unread marker shows only for posts not yet read.
            unreadBg.gameObject.SetActive(!news.read);

            if (news.imageDownloaded && news.getImageTexture() != null)
            {
                this.SetAvatar(news.getImageTexture());
            }
            else if (!news.imageDownloading)
            {
                this.SetAvatar(null);
                StartCoroutine(LoadImage(news.icon, icon, news));
            }
            else
            {
                this.SetAvatar(null);
            }
            
        }
        else
        {
            // A null entry hides the row by squashing its height to zero instead of disabling it.
            this.transform.localScale = new Vector3(this.transform.localScale.x, 0, this.transform.localScale.z);
        }
    }

    void OnView()
    {
        NewsUIHandler.instance.OpenNews(news);
    }

    

    IEnumerator LoadImage(string image_url, UITexture tex, IMNews newsItem)
    {
        if (string.IsNullOrEmpty(image_url))
        {
            yield break;
        }
        WWW www = new WWW(image_url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
            m.mainTexture = www.texture;
            tex.material = m;

            // The row may have been reused for another post while downloading, so only the post it
            // still shows gets the picture; the texture is cached on the post either way.
            if (newsItem == news)
            {
                this.SetAvatar(www.texture);
            }

            newsItem.setImageTexture(www.texture);
            newsItem.imageDownloaded = true;
        }
        else
        {
            Debug.LogError(www.error);
            if (newsItem == news)
            {
                this.icon.material = defaultAvatar;
            }
        }
    }

    private void SetAvatar(Texture2D texture)
    {
        if (texture != null)
        {
            Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
            m.mainTexture = texture;
            icon.material = m;
        }
        else
        {
            this.icon.material = defaultAvatar;
        }
    }
}

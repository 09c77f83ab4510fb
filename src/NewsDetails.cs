/*
 * Fills a detail view from one IMNews: header, body text, formatted creation date, an optional
 * link button with its label, and an image downloaded in a coroutine. Long body text turns on a
 * CreditScrollUp on the view camera. Half a second later the camera is moved back to its default
 * position. OnView opens the entry's link, and disabling the view stops any pending download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NewsDetails : MonoBehaviour {
    public UITexture icon;
    public UITexture image;
    public UILabel subject;
    public UILabel details;
    public UILabel link;
    public UILabel time;
    public GameObject button;
    public UILabel linkLabel;

    public UIDraggableCamera viewCamera = null;
    public Vector3 viewCameraDefaultPosition;

    public int scrollTextLength = 600;

    /// <summary>
    /// Captured in Awake from the label's initial text, so an entry with no linkLabel shows that
    /// text rather than the previous entry's label.
    /// </summary>
    private string defaultLinkText = "";

    private void Awake()
    {
        defaultLinkText = linkLabel.text;
    }

    private void Start()
    {
        
    }

    void OnDisable()
    {
        //To stop scroll text coroutine

        StopAllCoroutines();
    }

    private IMNews news = null;

    public void Setup(IMNews n)
    {
        news = n;
        subject.text = news.header;
        details.text = news.detail;
        // Parsed directly here, so a non-numeric createTime throws before the view is activated.
        long epoch = Convert.ToInt64(news.createTime);
        DateTime time = utiles.UnixTimeStampToDateTime(epoch);
        // Shows the full month name, a two-digit day and a four-digit year.
        this.time.text = time.ToString("MMMM dd, yyyy");

        gameObject.SetActive(true);
        // The image stays hidden until LoadImage succeeds, so a failed download leaves no image
        // showing.
        image.gameObject.SetActive(false);
        if (string.IsNullOrEmpty(news.link))
        {
            button.SetActive(false);
        }
        else
        {
            button.SetActive(true);
        }

        if (!string.IsNullOrEmpty(news.linkLabel))
        {
            this.linkLabel.text = news.linkLabel;
        }
        else
        {
            this.linkLabel.text = defaultLinkText;
        }

        StartCoroutine(LoadImage(news.image, image));

        //Enabled scroll text if it's too long
        if (details.text.Length > scrollTextLength)
        {
            viewCamera.GetComponent<CreditScrollUp>().enabled = true;
        }
        else
        {
            viewCamera.GetComponent<CreditScrollUp>().enabled = false;
        }

        // The camera reset is delayed by 0.5 seconds, so each entry opens from the same camera
        // position.
        Invoke("_Setup", 0.5f);
        
    }

    void _Setup()
    {
        viewCamera.transform.localPosition = viewCameraDefaultPosition;
    }



    IEnumerator LoadImage(string image_url, UITexture tex)
    {
        WWW www = new WWW(image_url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // A new material is made for each successful download and assigned to the UITexture.
            Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
            m.mainTexture = www.texture;
            tex.material = m;

            tex.gameObject.SetActive(true);
        }
        else
        {
            Debug.LogError(www.error);
        }
    }

    /// <summary>
    /// Does nothing when no entry has been set or it has no link, matching the hidden button.
    /// </summary>
    void OnView()
    {
        if (news != null && !string.IsNullOrEmpty(news.link))
        {
            Application.OpenURL(news.link);
        }
    }
}

using System.Linq;
using UnityEngine;

/// <summary>
/// Switches between the news list and one entry's details, and marks an entry read when it is
/// opened. Closing plays every animation under the root backwards, then clears the GUI after the
/// longest clip. instance finds the scene's handler on first use.
/// </summary>
public class NewsUIHandler : MonoBehaviour
{
    private static NewsUIHandler _instance;

    public static NewsUIHandler instance
    {
        get
        {
            // If no handler exists, null is returned and the search runs again on the next access.
            if (_instance == null)
            {
                _instance = FindObjectOfType<NewsUIHandler>();
            }
            return _instance;
        }
    }

    public NewsPage news;
    public NewsDetails newsDetails;

    void Start()
    {
        news.gameObject.SetActive(true);
    }

    public void OpenNews(IMNews newsObj)
    {
        news.gameObject.SetActive(false);
        newsDetails.Setup(newsObj);
        InboxManager.instance.MarkNewsAsRead(newsObj);
    }

    public void OnBack()
    {
        // Back from the list closes everything; back from details returns to the list.
        if (news.gameObject.activeSelf)
        {
            OnClose();
        }
        else
        {
            newsDetails.gameObject.SetActive(false);
            news.gameObject.SetActive(true);
        }
    }

    public void OnClose()
    {
        Animation[] anis = gameObject.transform.root.GetComponentsInChildren<Animation>();

        if (anis.Length > 0)
        {
            foreach (Animation ani in anis)
            {
                string name = ani.clip.name;
                // Speed -1 with normalizedTime 1 plays each clip from its end back to its start.
                // Sample applies the end pose at once, so nothing flickers before Play.
                ani[name].speed = -1;
                ani[name].normalizedTime = 1;
                ani.Sample();
                ani.Play();
            }

            // Waits for the longest clip: with clips of 0.3 and 0.5 seconds, Close runs after 0.5
            // seconds.
            Invoke("Close", anis.ToList().Max(x => x.clip.length));
        }
        else
        {
            Close();
        }
    }

    void Close()
    {
        GuiManager.ClearGui();
    }
}

/*
 * Runs the countdown between reward ads for one car. onVideoAdCompleted calls StartTimer, which
 * activates the panel, resets a 5-second count, and points the car button at the garage grid.
 * Update lowers the progress bar every frame but refreshes the label only once per second. When
 * that once-per-second check finds the time used up, FinishTimer asks AdManager for the next ad
 * and destroys the panel; Close destroys it without asking.
 */
using UnityEngine;

/// <summary>
///  This class implement ad counter with progress bar.
/// </summary>
public class AdsPlaylist : MonoBehaviour
{
    // txt label
    public UILabel textLabel;
    // car button for car selection
    public CarButton carButton;
    // progress bar
    public progressBarGUI progressBar;
    // start ad countdown or not
    private bool startTimer = false;
    /// <summary>
    /// Builds up frame time until it reaches interval, then resets to 0.
    /// </summary>
    private float elapsed = 0.0f;
    // interval counter 
    private float interval = 1.0f;
    private float totalTime = 5.0f;
    private float remainingTime = 5f;
    private string carId;
    
    void Start()
    {
       
    }

    // start timer on ad finished
    public void StartTimer(string cId)
    {
        // Kept only for this call; the next ad is chained through AdManager's stored carId.
        carId = cId;


        gameObject.SetActive(true);
        startTimer = true;

        totalTime = 5.0f;
        remainingTime = 5.0f;
        textLabel.text = ((int)remainingTime).ToString();
        // Starts full: 5 / 5 * 100 = 100.
        float progress = (remainingTime / totalTime) * 100;
        progressBar.progress = (int)progress;

        // for selecting car in garage
        GameObject _inst_GarageScene = GameObject.Find("_Inst_GarageScene");
        // The car button is linked only when the garage scene object and its grid are found;
        // elsewhere it keeps its previous state.
        if (_inst_GarageScene != null)
        {
            GameObject carView = utiles.findChildByName(_inst_GarageScene, "carView");
            UIGridSelected grid = utiles.findChildByName<UIGridSelected>(carView, "camera");
            if (grid!=null)
            {               
                carButton.grid = grid;
                carButton.SetCar(cId);
            }
        }
    }

    // stop timer
    public void FinishTimer()
    {
        startTimer = false;
        // Chains the next ad before the panel destroys itself.
        AdManager.ShowAdPlaylist();
        Destroy(gameObject);
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        if (!startTimer) return;
        remainingTime -= Time.deltaTime;

        // Updated every frame; for example, 2 seconds in, 3 / 5 * 100 gives 60.
        int progress = (int)((remainingTime / totalTime) * 100);
        progressBar.progress = progress;
        elapsed += Time.deltaTime;
        // The rest of Update, including the finish check, runs only once per elapsed second.
        if (elapsed >= interval)
        {
            elapsed = 0.0f;
        }
        else
        {
            return;
        }
        UpdateTimer();
    }

    void UpdateTimer()
    {
        if (remainingTime <= 0)
        {
            FinishTimer();
        }
        else
        {
            // Rounded up so the label never shows 0 while time is left; 2.4 seconds shows "3".
            textLabel.text = ((int)(Mathf.Ceil(remainingTime))).ToString();
        }
    }

    void OnDestroy()
    {
        
    }
}

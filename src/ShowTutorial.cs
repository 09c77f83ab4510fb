/*
 * Runs the garage tutorial panel once per game version, after a startup delay. Awake tags each
 * page with its index and hooks up the page and continue handlers. _Start shows or hides the panel
 * depending on a stored completion flag. Each page that is selected records its own flag. When
 * every page has been seen, the continue button appears and completion is stored. Hide reopens the
 * garage shutter and destroys this object.
 */
using UnityEngine;

public class ShowTutorial : MonoBehaviour {
	
	
	public string uniqueKey = "TutorialInGarage";
	public GameObject tutorialPanel;
	
	//SetupPages
	public EventListener continueButton;
	public EventListener[] Pages;
	
	public UIGridSelected grid;
	
	public float delay= 3f;
	
	public static bool IsVisible = false;
	
	public bool skip = false;
	
	void Awake()
	{
		
		// Appending the bundle version means the completion flag and per-page flags are new for
		// each version, so the tutorial shows again after an update.
		uniqueKey = uniqueKey + GameConfig.bundleVersion;
		tutorialPanel.SetActive(false);
		
		for( int i = 0 ; i < Pages.Length ; ++i )
		{
			// The page's index is stored in Data so pageSelected can work out which page flag to
			// set.
			Pages[i].Data = i;
			Pages[i].OnSelect += pageSelected;
		}		
		
        continueButton.OnClicked += delegate(EventListener self, object data ) { Hide(); } ;
	}
	
	void Start () 
	{
		// The check is delayed by `delay` seconds, 3 by default.
		Invoke("_Start",delay);
	}
	
	void _Start()
	{
		GameObject bg = GameObject.Find("SplashBg");
		if (bg != null)
			DestroyImmediate(bg);		
		
		int UniqueValue = EncryptedPlayerPrefs.GetInt(uniqueKey);
		
        // The tutorial is skipped only when the stored value is exactly 1 or `skip` is set.
        if ( UniqueValue == 1 || skip) 
		{
			Hide();	
		}
		else
		{
			Show();
		}
	}
	
	public void Hide()
	{
		tutorialPanel.SetActive(false);
		SilderShutter shutter = SilderShutter.Instance;
		if (shutter)
		{
			shutter.collider.enabled = true;
			// The shutter gets its collider back and opens after its own opening duration.
			shutter.Invoke("open_now",shutter.openningDuration);
		}
		
		IsVisible = false;
		// Removes the whole tutorial object, so Hide can only take effect once.
		DestroyObject(gameObject);
	}
	
	public void Show()
	{
		SilderShutter shutter = SilderShutter.Instance;
		if (shutter)
		{
			// Disabling the shutter's collider keeps it from being clicked while the tutorial is
			// up.
			shutter.collider.enabled = false;			
		}
		
		tutorialPanel.SetActive(true);
		
		IsVisible = true;
	}
	
	void pageSelected(EventListener self, object data)
	{
		int pageIndex = (int)self.Data; 
		
		EncryptedPlayerPrefs.SetInt(uniqueKey+"page"+pageIndex,1);
		
		// Once the continue button is visible, completion has already been recorded, so later
		// selections only set page flags.
		if ( !continueButton.gameObject.activeInHierarchy )
		{
			for( int i = 0; i < Pages.Length ; ++i) 
			{
				int result = EncryptedPlayerPrefs.GetInt(uniqueKey+"page"+i,0);
				
				// Any page not yet seen ends the check early. For example, with 4 pages, the
				// button appears only after pages 0 to 3 all have flag 1.
				if ( result == 0 )
					return;
			}
			
			continueButton.gameObject.SetActive(true);
			
			EncryptedPlayerPrefs.SetInt(uniqueKey,1);
		}
	}
	
	EventListener getSelected()
	{
		GameObject selected_go = grid.Selected;
		
		if (selected_go != null)
		{
			return selected_go.GetComponent<EventListener>();
		}
		
		return null;
	}
	
	void Update () 
	{		
		// A/Left and D/Right move the grid selection to the selected page's left or right
		// neighbour when one is set.
		if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
		{
			EventListener selected_bt = getSelected();
			
			if (selected_bt != null && selected_bt.left != null)
				grid.Selected = selected_bt.left.gameObject;
		}
		else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
		{
			EventListener selected_bt = getSelected();
            if (selected_bt != null && selected_bt.right != null)
				grid.Selected = selected_bt.right.gameObject;			
		}
		else if (Input.GetKeyDown(KeyCode.Return))		
		{
			continueButton.SendMessage("OnClick");
		}
	}

    void OnTutorialContinueBtnClicked()
    {
        
    }
}

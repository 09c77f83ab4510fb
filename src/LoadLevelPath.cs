/*
 * On start, unlocks this level's default path. It then updates every path whose progress key is
 * unlocked: it clears the text of its LockLabel child, sets the hover and press scales on its
 * UIButtonScale, and enables its UIButtonMessageParam if it has one.
 */
using UnityEngine;


public class LoadLevelPath : MonoBehaviour {
	
	public GameObject[] paths;
	public string initialUnlockedPath = "Curve";
	// Use this for initialization
	void Start () {
		
		// For an object named Desert with the default value, the key is Desert_Curve Path_Status;
		// checkPlayerProgress builds keys in the same format from each path's name.
		string levelPath = gameObject.name+ "_" +  initialUnlockedPath +" Path_Status";

		PlayerProgress.UnlockLevel(levelPath);
		
		checkPlayerProgress();
		
		
	}
	
	public void checkPlayerProgress() {
		
		
		for(int i =0 ; i < paths.Length ; i++){
			
			
			string levelPath = this.name+ "_" + paths[i].name +" Path_Status";
			if (PlayerProgress.IsUnlocked(levelPath)) {
				
				Debug.Log("unlockpath: "+levelPath);
				foreach (Transform tt in paths[i].transform) {
					
					if (tt.name == "LockLabel") {
						UILabel txtLock = tt.GetComponent<UILabel>();
						txtLock.text = string.Empty;
						break;
					}			
				}
				
				
				// Each unlocked path must carry a UIButtonScale, because the result is used
				// without a null check.
				UIButtonScale but = paths[i].GetComponent<UIButtonScale>();
				but.hover = new Vector3(1.1f,1.1f,1.1f);
				but.pressed = new Vector3(1.05f, 1.05f, 1.05f);
				
				

				UIButtonMessageParam bm = paths[i].GetComponent<UIButtonMessageParam>();
				if (bm){
					bm.enabled = true;
				}
			}
			
		}
		
	}
}

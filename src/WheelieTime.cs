/*
 * Holds the current and total front, rear and side wheelie times and sums them into a final score.
 */
using UnityEngine;

public class WheelieTime : MonoBehaviour {
	
	private CarControl carControl;
	private RelayGUIInput rlInput;
	
	public float currentFrontWheelieTime;
	public float totalFrontWheelieTime;
	public float currentRearWheelieTime;
	public float totalRearWheelieTime;
	public float currentSideWheelieTime;
	public float totalSideWheelieTime;
	public float rigidVelocity;
	private float tempElapsed;
	
    public float timeOffset = 0.5f;

    void Start() {
		carControl = GetComponent<CarControl>();
        if (rlInput == null)
        {
            rlInput = FindObjectOfType<RelayGUIInput>();
        }
    }
	
	void Update () {

		
	}
	
	/// <summary>
	/// Each positive current time is added to its total, and then the three totals are summed. For
	/// example, totals of 2, 0 and 1 with a current front time of 0.5 give 3.5. The current times
	/// are not reset, so a second call adds them again.
	/// </summary>
	public float getFinalScore(){
    
        if (currentFrontWheelieTime > 0){
            totalFrontWheelieTime += currentFrontWheelieTime;
        }
       
        if (currentRearWheelieTime > 0){
            totalRearWheelieTime += currentRearWheelieTime;
        }
		
        if (currentSideWheelieTime > 0){
            totalSideWheelieTime += currentSideWheelieTime;
        }
        return totalFrontWheelieTime + totalRearWheelieTime + totalSideWheelieTime; 
	} 
}

/*
 * Lets a player click a car's windscreen to open or close it by playing one clip forwards or
 * backwards. In multiplayer only the owning client can click it, and that client tells the others
 * through Photon RPCs on the parent NetworkRigidbody's view. isClosed holds the current state, and
 * each click flips it.
 */
using UnityEngine;

public class FreeWillyWindow : MonoBehaviour {
	
	public Animation windowAnim;
	private bool isClosed;
	NetworkRigidbody rigid;
	NetworkRigidbody car = null;
	
	
	void Start () {
		
		// Start reads rigid, and the RPC calls in OpenWindow and CloseWindow check it for null, so
		// the window can still animate without a network body.
		rigid = GetComponentInParent<NetworkRigidbody>();
		// Disabling the collider on cars this client does not own stops OnMouseDown from firing
		// there, so only the owner starts a change and the others follow by RPC.
		if (GameSession.Instance.mode == GameSession.Mode.Multiplayer && rigid.IsMine == false) 
		{
			collider.enabled = false;
		}
	}
	
	public void OpenWindow()
	{
		Debug.Log("Stop animation Windscreen_Close");
		// Opening plays the closing clip in reverse. At time 0 a reversed clip would have nothing
		// to play, so the time first jumps to the end and the window runs back from fully closed.
		if(windowAnim["Windscreen_Close"].time == 0)
		{
			windowAnim["Windscreen_Close"].time = windowAnim["Windscreen_Close"].length;	
		}	
		windowAnim["Windscreen_Close"].speed  =-1;
		windowAnim.Play("Windscreen_Close");
		
		
		
		isClosed = false;
		
		// Only the owner sends the RPC, to Others, so receivers do not send it again.
		if (rigid != null && PhotonNetwork.connected && rigid.photonView.isMine)
		{
			rigid.photonView.RPC("openWeelyWindow", PhotonTargets.Others, new object[] {});				
		}	
	
	}
	
	public void CloseWindow()
	{
		Debug.Log("Play animation Windscreen_Close");
		windowAnim["Windscreen_Close"].speed = 1;
		windowAnim.Play("Windscreen_Close");
		
		
		isClosed = true;
		
		
		if (rigid != null && PhotonNetwork.connected && rigid.photonView.isMine)
		{			
			rigid.photonView.RPC("closeWeelyWindow", PhotonTargets.Others, new object[] {});				
		}	
	}
	
	void OnMouseDown()
	{
		if (car == null)
			car = gameObject.GetComponentInParent<NetworkRigidbody> ();
		
		
		if(isClosed)
			OpenWindow();
		else
			CloseWindow();
	}
}

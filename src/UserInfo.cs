/*
 * Shows a player's avatar on an NGUI texture and lets the local player replace it with a picture
 * from the Android album. The album callback scales the picked image and asks for confirmation
 * through a message box, and _DoUploadOK then shows the image and uploads it through
 * AvatarManager. imageToBeUploaded holds the pending picture between these steps and is cleared on
 * cancel or when the upload finishes.
 */
using UnityEngine;
using Prime31;

public class UserInfo : MonoBehaviour
{
	public UITexture avatar;
	public bool me;
		
	private static Material defaultAvatar;	
	private Texture2D imageToBeUploaded;
	
	private Vector2 imageSize = new Vector2 (256, 256);
	
	private void Awake ()
	{
		if (defaultAvatar == null) {
			// The default material is static, so it is loaded once and shared by every UserInfo.
			defaultAvatar = Resources.Load("theme1/HD/Profile1", typeof(Material)) as Material;	
		}
	}
	
	private void Start ()
	{
		if (me) {
			LoadAvatar (AvatarManager.myAvatarLarge);	
		}
	}
	
	private void OnEnable ()
	{
		// The event is subscribed only while enabled, so disabled panels do not react to album
		// results.
		EtceteraAndroidManager.albumChooserSucceededEvent += imageLoaded;		
	}
	
	private void OnDisable ()
	{
		EtceteraAndroidManager.albumChooserSucceededEvent -= imageLoaded;	
	}
	
	/**
	 * Установка аватара
	 */
	private void LoadAvatar (Texture2D image)
	{			
		if (avatar != null) {
			if (image != null) {
				// Each custom avatar gets its own material so different players' textures do not
				// overwrite a shared one. A null image falls back to the default material.
				Material m = new Material(Shader.Find("Unlit/Transparent Colored"));
				m.mainTexture = image;
				avatar.material = m;
				
			} else {
				avatar.material = defaultAvatar;	
			}
		} 
	}
	
	private void OnUploadImage ()
	{
		EtceteraAndroid.promptForPictureFromAlbum ("albumImage.png");	
	}
	
	public void imageLoaded (string imagePath)
	{
		if (string.IsNullOrEmpty (imagePath)) {
			Debug.LogError ("imagePath is null");
			return;
		}
		
		Debug.Log ("albumChooserSucceededEvent: " + imagePath);
		
		Vector2 size = EtceteraAndroid.getImageSizeAtPath (imagePath);
		Debug.Log ("image size: " + size);
		// The scale factor fits the width to 256 px. A 1024 px wide image is scaled by 0.25.
		EtceteraAndroid.scaleImageAtPath (imagePath, imageSize.x / size.x);
		Texture2D tex = EtceteraAndroid.textureFromFileAtPath (imagePath);
		if (tex != null) {
			imageToBeUploaded = tex;
			// The message box is given this GameObject, and its answer reaches _DoUploadOK or
			// _DoUploadCancel.
			GuiManager.ShowUploadImageMessage(gameObject, tex);
		} else {
			 Debug.LogError ("EtceteraAndroid.textureFromFileAtPath : " + imagePath + " is null...");
		}
	}
	
		
	#region [MessageBox delegates]
	
	private void _DoUploadOK () 
	{
		if (imageToBeUploaded != null) {
			// The new avatar is shown locally before the upload result is known. A failure shows a
			// server error but leaves the picture in place.
			LoadAvatar (imageToBeUploaded);
			AvatarManager.UploadImage (imageToBeUploaded, (AvatarManager.CallBacks code) => {
				UploadImageCallBack(code);	
			});
		}
	}
	
	private void _DoUploadCancel () 
	{
		imageToBeUploaded = null;
	}
	
	#endregion
	
	private void UploadImageCallBack (AvatarManager.CallBacks code)
	{
		Debug.Log ("UploadImageCallBack : " + code);
		imageToBeUploaded = null;
		if (code == AvatarManager.CallBacks.UploadFailed) {
			GuiManager.ShowServerNotRespondingTryLater(gameObject);	
		}
	}
}

/*
 * A button that holds one TextureDecal and shows that decal's sprite, loaded from Resources under
 * theme1/HD/ by its imageFile. A click hands the button to ProjectorUI so the projector can act on
 * its decal.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatedDecalButton : MonoBehaviour {
    public Image image;

    private TextureDecal decal;

    public CreatedDecalButton()
    {
       
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public TextureDecal GetDecal()
    {
        return decal;
    }

    public void SetDecal(TextureDecal decal)
    {
        this.decal = decal;

        // If no Sprite exists at that path, the as-cast leaves the image with a null sprite.
        image.sprite = Resources.Load("theme1/HD/" + decal.imageFile, typeof(Sprite)) as Sprite;



    }

    public void ReloadImage()
    {
        image.sprite= Resources.Load("theme1/HD/" + decal.imageFile, typeof(Sprite)) as Sprite; 
    }

    public void OnClicked()
    {        
        ProjectorUI.Instance.SetActive(this);
    }


}

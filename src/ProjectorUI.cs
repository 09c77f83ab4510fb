/*
 * Runs the decal-editing panel for the first TextureProjector found in the scene. EditDecals puts
 * the projector into edit mode, shows the edit panel and rebuilds one CreatedDecalButton per
 * decal; StopEdit reverses this. Selecting a decal through SetActive starts a camera-follow phase:
 * Update eases a private pose toward the decal, turns the camera rig toward it and places the
 * on-screen Gizmo over it. Once the pose arrives, Update aims the decal from the camera through
 * the Gizmo instead. Drag handlers move the Gizmo or rotate and scale the selected decal, and the
 * toggle methods flip flags on projector.Active. Most methods dereference projector, so they
 * require EditDecals to have found one first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProjectorUI : MonoBehaviour {




    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static ProjectorUI Instance;
    public RectTransform Gizmo;
    public Image MirrorUI;
    public Image FlipXUI;
    public Image FlipYUI;
    public Image PaintThroughUI;
    public Image DeleteDecalUI;
    public Image SaveDecalUI;
    public GameObject EditButton;
    public GameObject EditPanel;

    public CreatedDecalButton CreatedDecalButtonTemplate;

    /// <summary>
    /// Its RectTransform's sizeDelta converts between the Gizmo's anchored position and screen
    /// points by an offset of half the canvas size.
    /// </summary>
    Canvas canvas;
    TextureProjector projector;
    /// <summary>
    /// One button per decal in projector.Decals; EditDecals destroys and rebuilds it on each call.
    /// </summary>
    List<CreatedDecalButton> allCreatedDecals = new List<CreatedDecalButton>();
    Vector2 gizmo_transform_mouse_down;

    public enum MoveType{
        MoveProjectorToCamera,
        MoveCameraToProjector,
    }
	/// <summary>
	/// Starts as MoveProjectorToCamera, the enum's first value.
	/// </summary>
	private MoveType moveType;
    private GameObject mainCam;

	// Use this for initialization
	void Awake () {
        Instance = this;
        canvas = GetComponentInParent<Canvas>();
        
    }

    void Start()
    {
        // Starts with the panel hidden and the component disabled, so Update and OnGUI stay idle
        // until EditDecals runs.
        StopEdit();
    }

    public void EditDecals()
    {
        projector = FindObjectOfType<TextureProjector>();
        if (projector == null)
        {
            Debug.LogError("Ca not find Car with TextureProjectot Script");
            return;
        }

        projector.StartEditMode();

        EditButton.SetActive(false);
        EditPanel.SetActive(true);
        enabled = true;

        // Old buttons are destroyed before rebuilding, so a repeated edit session never duplicates
        // them.
        for (int i = 0; i < allCreatedDecals.Count; i++)
        {
            Destroy(allCreatedDecals[i].gameObject);
        }
        allCreatedDecals.Clear();

        for (int i = 0; i < projector.Decals.Count; i++)
        {
            AddCreatedDecalUI(projector.Decals[i]);
        }
    }

    public void StopEdit()
    {
        // projector is still null when Start calls this before any edit session.
        if (projector)
        {
            projector.EndEditMode();
        }
        EditButton.SetActive(true);
        EditPanel.SetActive(false);
        enabled = false;
    }

    public void Save()
    {
        projector.Save(string.Empty);
    }

    public void GizmoMoveDrag(UnityEngine.EventSystems.BaseEventData eventData)
    {
        UnityEngine.EventSystems.PointerEventData data = eventData as UnityEngine.EventSystems.PointerEventData;
        if (data == null)
            return;

        CameraRotate.instance.DisableRotating = 0.1f;
        // The pointer delta is in screen pixels. Update's aim phase then re-aims the active decal
        // through the Gizmo's new position.
        Gizmo.transform.localPosition += new Vector3(data.delta.x, data.delta.y, 0);

        projector.Update();
    }

    public void GizmoTransformClicked(UnityEngine.EventSystems.BaseEventData eventData)
    {
        UnityEngine.EventSystems.PointerEventData data = eventData as UnityEngine.EventSystems.PointerEventData;
        if (data == null)
            return;

        gizmo_transform_mouse_down = data.position;
    }

    public void GizmoTransformDraged(UnityEngine.EventSystems.BaseEventData eventData)
    {
        UnityEngine.EventSystems.PointerEventData data = eventData as UnityEngine.EventSystems.PointerEventData;
        if (data == null)
            return;

        CameraRotate.instance.DisableRotating = 0.1f;
        
        // Dividing by the canvas diagonal makes scaling speed independent of canvas size. For
        // example, a 1920x1080 canvas has a diagonal of about 2203, so a 100-pixel drag to the
        // right adds 100/2203*5 ≈ 0.227 to each scale axis.
        float dist = canvas.GetComponent<RectTransform>().sizeDelta.magnitude;

        var rot = projector.Active.localRotation.eulerAngles;
        // A vertical drag rolls the decal by 0.5 degrees per pixel.
        rot.z += data.delta.y * 0.5f;
        // This assignment changes the decal because localRotation is a field rather than a
        // property, so the struct is modified in place.
        projector.Active.localRotation.eulerAngles = rot;
        projector.Active.localScale += (data.delta.x / dist)* Vector3.one * 5;
        // Recomputes y from x and the image aspect, overriding the uniform increment just added to
        // y.
        projector.Active.ForceFixAspect();
     }

    public void DeleteDecal()
    {
        // The result is null if no button holds the active decal; the decal is still removed from
        // the projector.
        CreatedDecalButton button = allCreatedDecals.Find(x => x.GetDecal() == projector.Active);
        if (button != null)
        {
            allCreatedDecals.Remove(button);
            Destroy(button.gameObject);
        }

        projector.Decals.Remove(projector.Active);
        // Clearing the selection makes Update hide the per-decal controls on its next frame.
        projector.Active = null;
    }

    public void SaveDecal()
    {
        // Only deselects; Update then hides the per-decal controls.
        projector.Active = null;
    }

    public void SetActive(CreatedDecalButton decalButton)
    {
        // The previous selection's pose becomes the starting point of the camera transition.
        var lastActive = projector.Active;

        // AddDecal calls ReloadImage on this button when it replaces the selected decal's image.
        lastCreatedDecalButton = decalButton;
        projector.Active = decalButton.GetDecal();

        if (mainCam == null)
        {
            mainCam = GameObject.Find("MainCamera");
        }

        // The eased pose starts from the camera when nothing was selected before, otherwise from
        // the previously selected decal.
        moveType = MoveType.MoveCameraToProjector;
        if (lastActive == null)
        {
            interpolatedDecalPos = mainCam.transform.position;
            interpolatedDecalRot = mainCam.transform.rotation;
        }
        else
        {
            interpolatedDecalPos = lastActive.position;
            interpolatedDecalRot = lastActive.rotation;
        }
    }

    public void Clear()
    {
        projector.Clear();

        foreach (var button in allCreatedDecals)
        {
            Destroy(button.gameObject);
        }
        allCreatedDecals.Clear();
    }

    public void FlipX()
    {
        if (projector.Active != null)
            projector.Active.flipX = !projector.Active.flipX;
    }

    public void FlipY()
    {
        if (projector.Active != null)
            projector.Active.flipY = !projector.Active.flipY;
    }

    public void Mirror()
    {
        if(projector.Active != null)
            projector.Active.mirror = !projector.Active.mirror;
    }

    public void FixAspect()
    {
    }

    public void PaintThrough()
    {
        if (projector.Active != null)
            projector.Active.paintThrough = !projector.Active.paintThrough;
    }

    /// <summary>
    /// With a decal selected, only its image, text flag and scale limits are replaced, and colored
    /// is ignored. Otherwise a new decal is created at the camera's pose and gets a button.
    /// </summary>
    public void AddDecal(string image, bool isText, float minScale, float maxScale, bool colored)
    {
        if (projector != null)
        {
            if (projector.Active != null)
            {
                projector.Active.imageFile = image;
                // Must follow the imageFile assignment, because it reloads the texture from that
                // name and refits the aspect.
                projector.Active.SetImageChanged(true);
                projector.Active.isText = isText;
                projector.Active.minScale = minScale;
                projector.Active.maxScale = maxScale;

                // Refreshes the last selected or created button, which is expected to hold
                // projector.Active.
                lastCreatedDecalButton.ReloadImage();
            }
            else
            {
                TextureDecal td = projector.AddDecal(image, isText, minScale, maxScale, colored, 0);
                if (mainCam == null)
                {
                    mainCam = GameObject.Find("MainCamera");
                }

                td.position = mainCam.transform.position;
                td.rotation = mainCam.transform.rotation;
                // The z scale is the projection depth: calculatePV uses scale.z as the
                // orthographic far plane.
                td.localScale = new Vector3(1f, 1f, 17f);
                AddCreatedDecalUI(td);
            }
        }
        
    }

    void Update()
    {
        if (projector && projector.Active != null)
        {
			if (mainCam == null)
			{
				mainCam = GameObject.Find("MainCamera");
			}

			if (moveType == MoveType.MoveProjectorToCamera)
			{
                // The screen point is the anchored position plus half the canvas size. For a
                // 1920x1080 canvas, a Gizmo at (0,0) maps to (960,540), the screen centre.
                Ray ray = RectTransformUtility.ScreenPointToRay(Camera.main, Gizmo.anchoredPosition + canvas.GetComponent<RectTransform>().sizeDelta / 2);
                projector.Active.position = Camera.main.transform.position;
				// LookRotation yields zero roll, so the current z roll is saved here and restored
				// afterwards.
				float z = projector.Active.localRotation.eulerAngles.z;
				projector.Active.rotation = Quaternion.LookRotation(ray.direction);
				Vector3 r = projector.Active.localRotation.eulerAngles;
				r.z = z;
				projector.Active.localRotation.eulerAngles = r;
			}
			else if (moveType == MoveType.MoveCameraToProjector)
			{
				// Each frame covers a fraction deltaTime*5 of the remaining gap. At 60 fps that is
				// about 8.3%, so the approach slows as it nears.
				interpolatedDecalPos = Vector3.Lerp(interpolatedDecalPos, projector.Active.position, Time.deltaTime * 5);
				interpolatedDecalRot = Quaternion.Lerp(interpolatedDecalRot, projector.Active.rotation, Time.deltaTime * 5);

				var posDelta = (projector.Active.position - interpolatedDecalPos).magnitude;
				var RotDelta = Quaternion.Angle(projector.Active.rotation, interpolatedDecalRot);

				// Within 0.001 units and 0.001 degrees, the pose snaps to the decal and the
				// component switches to the aim phase.
				if (posDelta < 0.001f && RotDelta < 0.001f)
				{
					moveType = MoveType.MoveProjectorToCamera;
					interpolatedDecalPos = projector.Active.position;
					interpolatedDecalRot = projector.Active.rotation;
				}

				// y is zeroed so the camera's parent only yaws. This line requires the camera to
				// have a parent.
				Vector3 lookDir = interpolatedDecalPos - mainCam.transform.parent.position;
				lookDir.y = 0;
				mainCam.transform.parent.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
				Vector3 camPos = Camera.main.transform.position;
				// Moves the camera to the height of the eased point.
				camPos.y = interpolatedDecalPos.y;
				Camera.main.transform.position = camPos;
				// Projects a point one near-clip distance ahead of the eased pose, then reverses
				// the half-canvas offset to get the Gizmo's anchored position.
				var screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, interpolatedDecalPos + interpolatedDecalRot * Vector3.forward * Camera.main.nearClipPlane);
				Gizmo.anchoredPosition = screenPoint - canvas.GetComponent<RectTransform>().sizeDelta / 2;
			}
		}

        if (projector != null)
        {
            // Toggles the controls only when their visibility disagrees with whether a decal is
            // selected, rather than every frame.
            if (Gizmo.gameObject.activeInHierarchy && projector.Active == null || 
                ! Gizmo.gameObject.activeInHierarchy && projector.Active != null)
            {
                Gizmo.gameObject.SetActive(projector.Active != null);
                MirrorUI.gameObject.SetActive(projector.Active != null);
                FlipXUI.gameObject.SetActive(projector.Active != null);
                FlipYUI.gameObject.SetActive(projector.Active != null);
                PaintThroughUI.gameObject.SetActive(projector.Active != null);
                DeleteDecalUI.gameObject.SetActive(projector.Active != null);
                SaveDecalUI.gameObject.SetActive(projector.Active != null);
            }
        }
    }
    public void LinkToCamera()
    {
        
    }

    CreatedDecalButton lastCreatedDecalButton ;
    public void AddCreatedDecalUI(TextureDecal decal)
    {
        GameObject go_new = (GameObject)Instantiate(CreatedDecalButtonTemplate.gameObject);
        // Parents the copy where the template lives, so it appears in the same list.
        go_new.transform.parent = CreatedDecalButtonTemplate.transform.parent;
        go_new.SetActive(true);

        CreatedDecalButton button = go_new.GetComponent<CreatedDecalButton>();
        button.SetDecal(decal);
        lastCreatedDecalButton = button;
        allCreatedDecals.Add(button);
    }

    /// <summary>
    /// The eased pose that the camera-follow phase moves from the starting pose toward the selected
    /// decal.
    /// </summary>
    Vector3 interpolatedDecalPos;
    Quaternion interpolatedDecalRot;

    void OnGUI()
    {
        if (projector != null && projector.Active != null)
        {
            // Shows the selected decal's world-space scale.
            var scale = projector.Active.scale;
            GUILayout.Label(scale.x + ", " + scale.y + ", " + scale.z);
        }
    }
}

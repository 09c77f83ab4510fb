using UnityEngine;

/// <summary>
/// Flash random camera.
/// </summary>
public class CameraFlashRandom : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Time when the light toggles next; despite the name it controls the light, not sound.
    /// </summary>
    private float nextSoundChange = 0;

    /// <summary>
    /// light off time.
    /// </summary>
    public float OffStart = 10;

    /// <summary>
    /// light on time.
    /// </summary>
    public float OnStart = 1;

    /// <summary>
    /// light off time.
    /// </summary>
    public float OffLength = 10;

    /// <summary>
    /// light on time.
    /// </summary>
    public float OnLength = 1;
    #endregion

    #region Functions
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Each toggle picks the next delay at random: on for OnStart to OnStart+OnLength seconds,
        // off for OffStart to OffStart+OffLength; with defaults, 1-2 s on and 10-20 s off.
        if (Time.time > this.nextSoundChange)
        {
            LensFlare flare = GetComponent<LensFlare>();
            if (flare)
            {
                flare.enabled = !flare.enabled;
                if (flare.enabled)
                {
                    this.nextSoundChange = Time.time + Random.Range(OnStart, OnStart + OnLength);
                }
                else
                {
                    this.nextSoundChange = Time.time + Random.Range(OffStart, OffStart + OffLength);
                }
            }
            else
            {
                // Without a LensFlare the object must have a Light component.
                gameObject.light.enabled = !gameObject.light.enabled;
                if (gameObject.light.enabled)
                {
                    this.nextSoundChange = Time.time + Random.Range(OnStart, OnStart + OnLength);
                }
                else
                {
                    this.nextSoundChange = Time.time + Random.Range(OffStart, OffStart + OffLength);
                }
            }
        }
    }
    #endregion
}

/*
 * Plays a flipbook animation from a grid of frames on the material's _MainTex, moving to the next
 * frame at framesPerSecond. Each step sets the texture scale to one cell and the offset to the
 * cell for index, and the component switches itself off while its renderer is not visible.
 */
using UnityEngine;

public class AnimTextureUV : MonoBehaviour
{
    public int uvAnimationTileX = 24;
    public int uvAnimationTileY = 1;
    public float framesPerSecond = 10.0f;
    /// <summary>
    /// Starts at -1 so the first step shows frame 0.
    /// </summary>
    public int index = -1;
    public int totalFrames;

    private float lastTime;

    void Start()
    {
        totalFrames = uvAnimationTileX * uvAnimationTileY;
        lastTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        float timeNow = Time.time;
        float deltaTime = timeNow - lastTime;

        // Didn't reach frame time yet?
        if (deltaTime < (1.0 / framesPerSecond))
            return;

        // Time is measured from this step, so missed frames are dropped rather than made up.
        lastTime = timeNow;

        // Update frame
        if (index < totalFrames)
            ++index;
        else index = 0;

        // One cell of the grid; with 24 by 1 tiles that is (1/24, 1).
        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        var v = index % uvAnimationTileX;
        var u = index / uvAnimationTileX;

        // Rows count down from the top of the texture. With 4 by 2 tiles, index 5 gives column 1,
        // row 1 and offset (0.25, 1 - 0.5 - 0.5 = 0).
        var offset = new Vector2(v * size.x, 1.0f - size.y - u *  size.y);

        renderer.material.SetTextureOffset("_MainTex", offset);
        renderer.material.SetTextureScale("_MainTex", size);
    }


    private void reset()
    {
        index = 0;
        lastTime = Time.time;
        Debug.Log("reset tex");
    }

    /// <summary>
    /// Enabling on visible and disabling on invisible stops frame stepping while the object is off
    /// screen.
    /// </summary>
    void OnBecameVisible()
    {
        enabled = true;
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }
}

/*
 * On click, plays every Animation under the root backwards from its end. It clears the GUI after
 * the longest clip's length, or at once when there are no animations.
 */
using System.Linq;
using UnityEngine;

public class CloseWhenClicked : MonoBehaviour {
    void OnClick() {
        Animation[] anims = gameObject.transform.root.GetComponentsInChildren<Animation>();
        if (anims.Length > 0) {
            foreach (Animation anim in anims) {
                string clipName = anim.clip.name;
                anim[clipName].speed = -1;
                anim[clipName].normalizedTime = 1;
                // Sample applies the end pose immediately, before playback begins.
                anim.Sample();
                anim.Play();

            }
            Invoke("Close", anims.ToList().Max(x => x.clip.length));
        }
        else Close();
    }

    void Close() {
        GuiManager.ClearGui();
    }
}

/*
 * A popin that waits after opening, then either closes itself or shows a skip object; without
 * autoSkip, Close is refused until that object is visible.
 */
using System.Collections;
using UnityEngine;

public class Popin_Wait : Popin {

    // OPTIONS
    public bool autoSkip;
    public float waitTime;

    public GameObject skipObject;


    /***********/
    /* METHODS */
    /***********/

    public override void Open() {
        base.Open();

        StartSkipDelay();
    }

    public override void Close() {
        if (!autoSkip && skipObject && !skipObject.activeSelf) {
            return;
        }
        base.Close();
    }

    public void StartSkipDelay() {
        if (skipObject) {
            skipObject.SetActive(false);
        }
        // The wait counts from the open call and includes the open animation: waitTime 2 and
        // animationTime 0.5 give 2.5 s.
        StartCoroutine(ShowSkipTextDelay(waitTime + openAnim.animationTime));
    }

    IEnumerator ShowSkipTextDelay(float pTime) {
        yield return new WaitForSeconds(pTime);
    
        if (autoSkip) {
            Close();
        } else if (skipObject) {
            skipObject.SetActive(true);
        }
    }
}

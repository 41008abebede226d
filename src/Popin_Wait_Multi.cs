/*
 * Combines the waiting popin with stepping through the background's children. Each click advances
 * one part, but only once the skip object is visible, and without closeOnClick each step restarts
 * the wait that hides that object. The step logic and the _popinIndex cursor mirror Popin_Multi,
 * except that GoToStep takes a 1-based number. Its Close replaces Popin_Wait.Close entirely, so
 * the skip-object check lives in NextStep instead.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Popin_Wait_Multi : Popin_Wait {

    // OPTIONS
    public bool closeOnClick;


    /*****************/
    /* PRIVATE VARS */
    /*****************/

    GameObject[] _popinParts; // Les objets séparés du popin
    int _popinIndex; // Indice de l'objet actif du popin


    /***********/
    /* METHODS */
    /***********/

    /* INIT */
    void Awake() {
        _popinParts = new GameObject[background.transform.childCount];
        for (int i = 0; i < background.transform.childCount; i++) {
            _popinParts[i] = background.transform.GetChild(i).gameObject;
        }
    }

    protected override void Start() {
        base.Start();

        // Same handler swap as in Popin_Multi: clicks now call NextStep and never invoke onClick.
        var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
        entry.callback.AddListener((eventData) => { NextStep(); });
        eventTrigger.triggers.Clear();
        eventTrigger.triggers.Add(entry);

        if (clickOnlyOutside) {
            background.AddComponent<EventTrigger>();
        }
    }

    /* ANIMATE CLOSE */
    public override void Close() {
        if (currentTween != null || DOTween.IsTweening(bgImage)) {
            return;
        }

        if (animateClose) {
            if (bgImage) {
                bgImage.DOFade(0, bgFadeDisparitionTime).OnComplete(delegate {
                    AnimateClose();
                });
            } else {
                AnimateClose();
            }
        } else {
            gameObject.SetActive(false);

            // Shows the next part while the popin is hidden, or resets after the last one, so the
            // next opening starts on the right part.
            if (_popinIndex >= _popinParts.Length) {
                ResetStep();
            } else {
                GoToNextStep();
            }
        }
    }

    protected override void AnimateClose() {
        Animate(closeAnim.animationType, closeAnim.animationTime, closeAnim.animationEase, closeAnim.animParamValueType, closeAnim.useFromValue, closeAnim.floatToValue, closeAnim.floatFromValue, closeAnim.vector3ToValue, closeAnim.vector3FromValue,
        delegate {
            currentTween = null;
            gameObject.SetActive(false);

            if (_popinIndex >= _popinParts.Length) {
                ResetStep();
            } else {
                GoToNextStep();
            }
        });
    }

    public override void GoToStep(int pIndex) {
        // Takes a 1-based step: with 3 parts, 1 to 3 are accepted, and pIndex 3 shows part 2. The
        // index holds pIndex while Open runs, then drops to the zero-based index of the part
        // shown.
        if (pIndex < 1 || pIndex > _popinParts.Length) {
            return;
        }

        _popinIndex = pIndex;
        for (int i = 0; i < _popinParts.Length; i++) {
            _popinParts[i].SetActive(false);
        }
        _popinParts[_popinIndex-1].SetActive(true);

        Open();
        _popinIndex--;
    }

    public override void GoToPreviousStep() {
        _popinIndex--;
        // Wraps negative values back into range: index 0 with 3 parts becomes 2, the last part.
        _popinIndex = (_popinIndex % _popinParts.Length + _popinParts.Length) % _popinParts.Length;

        for (int i = 0; i < _popinParts.Length; i++) {
            _popinParts[i].SetActive(false);
        }
        _popinParts[_popinIndex].SetActive(true);

        Open();
    }

    // STEPS
    private void NextStep() {
        // Clicks are ignored while the skip object is hidden or during any tween.
        if ((skipObject && !skipObject.activeSelf) || currentTween != null || DOTween.IsTweening(bgImage)) {
            return;
        }

        // Restarting the delay hides the skip object again for the new part; with closeOnClick,
        // the restart comes from Popin_Wait.Open when the popin is next opened.
        if (!closeOnClick) {
            StartSkipDelay();
        }

        _popinIndex++; // On passe a l'etape suivante
        if (_popinIndex >= _popinParts.Length) { // Si on arrive a la fin
            Close();
            return;
        }

        if (closeOnClick) {
            Close();
        } else {
            GoToNextStep();
        }
    }

    private void GoToNextStep() {
        if (_popinIndex > 0) {
            _popinParts[_popinIndex - 1].SetActive(false);
        }
        _popinParts[_popinIndex].SetActive(true);
    }

    private void ResetStep() {
        _popinIndex = 0;
        _popinParts[0].SetActive(true);
        for (int i = 1; i < _popinParts.Length; i++) {
            _popinParts[i].SetActive(false);
        }
    }
}

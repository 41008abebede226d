/*
 * Shows and hides one UI panel with configurable DOTween animations, and registers it with
 * PopinManager so that it can be found by id. Start registers the panel, hides it, caches its
 * background Image and wires click handling. Open and Close are refused while currentTween is set
 * or the background Image is fading. An animated open plays the content animation and then fades
 * the background in; an animated close fades the background out first and then plays the content
 * animation. Animate dispatches on AnimType to four helpers that start the tweens and attach the
 * completion callback, which clears currentTween and updates the state flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Popin : MonoBehaviour {

    // POPIN STATE
    public bool isOpening;
    /// <summary>
    /// isOpened turns true only once the open animation and the background fade have both ended,
    /// and stays true through an animated close until its content animation ends;
    /// PopinManager.openedPopins counts popins with isOpening or isOpened.
    /// </summary>
    public bool isOpened;
    public bool isClosing;


    /***************/
    /* PUBLIC VARS */
    /***************/

    // ID
    public string id;

    // BACKGROUND
    public GameObject background;

    // INPUT
    public bool clickToSkip;
    /// <summary>
    /// Read in Start, only while clickToSkip is on, to add an EventTrigger to the background
    /// object.
    /// </summary>
    public bool clickOnlyOutside;
    /// <summary>
    /// Invoked on each pointer click on this object, through the EventTrigger that Start adds when
    /// clickToSkip is on; subclasses that clear those triggers never invoke it.
    /// </summary>
    public UnityEvent onClick;

    // ANIMATION OPEN
    public bool animateOpen;
    /// <summary>
    /// Seconds for the background Image to fade back up to its saved alpha once the open animation
    /// has ended.
    /// </summary>
    public float bgFadeApparitionTime;

    /// <summary>
    /// Settings for one animation, handed field by field to Animate. Fade reads only the float
    /// values and move only the Vector3 values, while scale and shake choose by animParamValueType.
    /// Shake ignores useFromValue and both from-values, and uses the to-value as its strength. When
    /// useFromValue is set, the target snaps to the from-value and the object is activated before
    /// tweening; otherwise the tween starts from the current state.
    /// </summary>
    [System.Serializable]
    public struct TweenAnim // Fonction du DoTween pour animer
    {
        public AnimType animationType; // scale
        public float animationTime; // 0.2f
        public Ease animationEase; // Ease.OutBack
        public AnimParamValueType animParamValueType; // Valeur de type: Float, Vector3
        public float floatToValue; // Valeur d'arrivée type float (ex: 1.0f)
        public Vector3 vector3ToValue; // Valeur d'arrivée type vector3 (ex: (1.0f, 1.0f, 1.0f))
        public bool useFromValue; // UtiliserValeurDepart: Touché (prend la valeur actuelle) / Décoché (prend la valeurd'arrivée)
        public float floatFromValue; // Valeur de départ type float (ex: (0.2f)
        public Vector3 vector3FromValue; // Valeur de départ type Vector3 (ex: (1.0f, 0.2f, 1.0f))
    }

    public TweenAnim openAnim; // Open

    // ANIMATION CLOSE
    public bool animateClose;
    /// <summary>
    /// Seconds for the background Image to fade to transparent before the close animation starts.
    /// </summary>
    public float bgFadeDisparitionTime;

    public TweenAnim closeAnim; // Close


    /*****************/
    /* PROTECTED VARS */
    /*****************/
    protected EventTrigger eventTrigger; // Used to detect a click on the popin
    /// <summary>
    /// While this is non-null, Open and Close return without doing anything; the open and close
    /// completion callbacks set it back to null.
    /// </summary>
    protected Tweener currentTween; // Store the current animation
    protected Image bgImage; // Used to fade the background
    /// <summary>
    /// Alpha of this object's Image as read in Start. Open fades back up to it, and a value of 0
    /// turns off background fading.
    /// </summary>
    protected float bgAlpha; // Used to reset the background's alpha


    /***********/
    /* METHODS */
    /***********/

    // Use this for initialization
    protected virtual void Start() {
        // Requires PopinManager.instance to be set already; OnDestroy removes the entry again.
        PopinManager.instance.popins.Add(this);

        // Hides the panel and centers it on its anchors before any open.
        gameObject.SetActive(false);
        GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        // With no Image, or with one whose alpha is 0, bgImage ends null, so Open and Close skip
        // every background fade and their guards ignore it.
        bgImage = GetComponent<Image>();
        if (bgImage) {
            bgAlpha = bgImage.color.a;
        }
        if (bgAlpha == 0) {
            bgImage = null;
        }

        // The handler invokes onClick; Popin_Multi and Popin_Wait_Multi replace it with their step
        // handler and rely on this eventTrigger existing.
        if (clickToSkip) {
            eventTrigger = gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry.callback.AddListener((eventData) => { onClick.Invoke(); });
            eventTrigger.triggers.Add(entry);
            if (clickOnlyOutside) {
                background.AddComponent<EventTrigger>();
            }
        }

        // Leaves isOpened false, so openedPopins does not count the panel at startup.
        CloseImmediate();
    }

    /// <summary>
    /// Step navigation does nothing here; the multi-step subclasses override both methods.
    /// </summary>
    public virtual void GoToStep(int pIndex) { }

    public virtual void GoToPreviousStep() { }

    public virtual void Open() {
        // Rejects a new open while a content tween is stored or the background is mid-fade, so
        // overlapping tweens cannot run on the same targets.
        if (currentTween != null || (bgImage != null && DOTween.IsTweening(bgImage))) {
            return;
        }

        if (bgImage) {
            // A zero-length fade sets the background alpha to 0, ready to fade up in AnimateOpen
            // after the content animation.
            bgImage.DOFade(0, 0);
        }
        PopinManager.instance.currentPopin = this;

        // The animated path does not activate the object here; the fade, move and scale helpers
        // activate it only when useFromValue is set.
        if (animateOpen) {
            isOpening = true;

            AnimateOpen();
        } else {
            gameObject.SetActive(true);
            isOpened = true;
        }
    }

    /// <summary>
    /// Skips the guards, the animations and the isOpening flag; the background keeps whatever alpha
    /// it last had.
    /// </summary>
    public virtual void OpenImmediate() {
        PopinManager.instance.currentPopin = this;

        gameObject.SetActive(true);
        isOpened = true;
    }

    /// <summary>
    /// Runs the open animation first and, from its completion callback, fades the background up;
    /// isOpened becomes true only when that fade ends, or at once when there is no background.
    /// </summary>
    protected virtual void AnimateOpen() {
        Animate(openAnim.animationType, openAnim.animationTime, openAnim.animationEase, openAnim.animParamValueType, openAnim.useFromValue, openAnim.floatToValue, openAnim.floatFromValue, openAnim.vector3ToValue, openAnim.vector3FromValue,
        delegate {
            currentTween = null;

            if (bgImage) {
                bgImage.DOFade(bgAlpha, bgFadeApparitionTime).OnComplete(delegate {
                    isOpening = false;
                    isOpened = true;
                });
            } else {
                isOpening = false;
                isOpened = true;
            }
        });
    }

    public virtual void Close() {
        if (currentTween != null || (bgImage != null && DOTween.IsTweening(bgImage))) {
            return;
        }

        // Reverse order of opening: the background fades out first, and the content animation runs
        // only after that; isClosing stays true through both.
        if (animateClose) {
            isClosing = true;

            if (bgImage) {
                bgImage.DOFade(0, bgFadeDisparitionTime).OnComplete(delegate {
                    AnimateClose();
                });
            } else {
                AnimateClose();
            }
        } else {
            gameObject.SetActive(false);
            isOpened = false;
        }
    }

    public virtual void CloseImmediate() {
        gameObject.SetActive(false);
        isOpened = false;
    }

    /// <summary>
    /// Deactivates the object only after the close tween ends, so the animation stays visible while
    /// it plays.
    /// </summary>
    protected virtual void AnimateClose() {
        Animate(closeAnim.animationType, closeAnim.animationTime, closeAnim.animationEase, closeAnim.animParamValueType, closeAnim.useFromValue, closeAnim.floatToValue, closeAnim.floatFromValue, closeAnim.vector3ToValue, closeAnim.vector3FromValue,
        delegate {
            currentTween = null;

            gameObject.SetActive(false);

            isClosing = false;
            isOpened = false;
        });
    }

    /// <summary>
    /// Snaps every child Image, Text and TextMeshPro alpha to 1 with a zero-length fade, then
    /// restores scale and anchored position; the popin's own Image is skipped, so the background
    /// alpha is unchanged. Unity also calls a method with this name in the editor when the
    /// component is added or reset.
    /// </summary>
    public void Reset() {
        FadeAnimation(0, Ease.Linear, false, 1, 0);
        transform.localScale = Vector3.one;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
    }

    /* ANIMATIONS */
    // Main
    protected void Animate(AnimType pAnimType, float pAnimTime, Ease pAnimEase, AnimParamValueType pAnimParamValueType, bool pUseFromValue, float pFloatToValue, float pFloatFromValue, Vector3 pVector3ToValue, Vector3 pVector3FromValue, TweenCallback pCallBack = null) {
        // An AnimType outside the four cases starts nothing, so the callback never runs and the
        // state flags stay as they were set.
        switch (pAnimType) {
            case AnimType.fade:
                FadeAnimation(pAnimTime, pAnimEase, pUseFromValue, pFloatToValue, pFloatFromValue, pCallBack);
                break;
            case AnimType.move: 
                MoveAnimation(pAnimTime, pAnimEase, pUseFromValue, pVector3ToValue, pVector3FromValue, pCallBack);
                break;
            case AnimType.scale: 
                ScaleAnimation(pAnimTime, pAnimEase, pAnimParamValueType, pUseFromValue, pFloatToValue, pFloatFromValue, pVector3ToValue, pVector3FromValue, pCallBack);
                break;
            case AnimType.shake:
                ShakePositionAnimation(pAnimTime, pAnimEase, pAnimParamValueType, pFloatToValue, pVector3ToValue, pCallBack);
                break;
        }
    }

    // Fade
    public void FadeAnimation(float pAnimTime, Ease pAnimEase, bool pUseFromValue, float pFloatToValue, float pFloatFromValue, TweenCallback pCallBack = null) {
        // Collects graphics from all children, inactive ones included; the checks below skip
        // components on this object itself, which leaves the background Image to the bgImage
        // fades.
        Image[] imageChildren = transform.GetComponentsInChildren<Image>(true);
        Text[] textChildren = transform.GetComponentsInChildren<Text>(true);
        TMPro.TextMeshProUGUI[] tmpChildren = transform.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);

        // Zero-length fades set each child graphic to the from-alpha before the object is
        // activated. Example: from 0 to 1 over 0.3 s starts every child transparent and reaches
        // full alpha after 0.3 s.
        if (pUseFromValue) {
            for (int i = 0; i < imageChildren.Length; i++) {
                if (imageChildren[i].gameObject.GetInstanceID() != gameObject.GetInstanceID()) {
                    imageChildren[i].DOFade(pFloatFromValue, 0);
                }
            }
            for (int i = 0; i < textChildren.Length; i++) {
                if (textChildren[i].gameObject.GetInstanceID() != gameObject.GetInstanceID()) {
                    textChildren[i].DOFade(pFloatFromValue, 0);
                }
            }
            for (int i = 0; i < tmpChildren.Length; i++) {
                if (tmpChildren[i].gameObject.GetInstanceID() != gameObject.GetInstanceID()) {
                    tmpChildren[i].DOFade(pFloatFromValue, 0);
                }
            }

            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
        }

        // The callback goes with the first fade only, and runs at once when there is nothing to fade.
        for (int i = 0; i < imageChildren.Length; i++) {
            if (imageChildren[i].gameObject.GetInstanceID() != gameObject.GetInstanceID()) {
                imageChildren[i].DOFade(pFloatToValue, pAnimTime).SetEase(pAnimEase).OnComplete(pCallBack);
                pCallBack = null;
            }
        }
        for (int i = 0; i < textChildren.Length; i++) {
            if (textChildren[i].gameObject.GetInstanceID() != gameObject.GetInstanceID()) {
                textChildren[i].DOFade(pFloatToValue, pAnimTime).SetEase(pAnimEase).OnComplete(pCallBack);
                pCallBack = null;
            }
        }
        for (int i = 0; i < tmpChildren.Length; i++) {
            if (tmpChildren[i].gameObject.GetInstanceID() != gameObject.GetInstanceID()) {
                // currentTween is assigned only from TextMeshPro fades, so it ends as the last of
                // those; when there are none, it keeps its earlier value.
                currentTween = tmpChildren[i].DOFade(pFloatToValue, pAnimTime).SetEase(pAnimEase).OnComplete(pCallBack);
                pCallBack = null;
            }
        }
        pCallBack?.Invoke();
    }

    // Move
    public void MoveAnimation(float pAnimTime, Ease pAnimEase, bool pUseFromValue, Vector3 pVector3ToValue, Vector3 pVector3FromValue, TweenCallback pCallBack = null) {
        // Works on localPosition, while Start and Reset zero anchoredPosition; move ignores
        // animParamValueType and always uses the Vector3 values.
        if (pUseFromValue) {
            transform.localPosition = pVector3FromValue;
        
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
        }

        currentTween = transform.DOLocalMove(pVector3ToValue, pAnimTime).SetEase(pAnimEase).OnComplete(pCallBack);
    }

    // Scale
    public void ScaleAnimation(float pAnimTime, Ease pAnimEase, AnimParamValueType pAnimParamValueType, bool pUseFromValue, float pFloatToValue, float pFloatFromValue, Vector3 pVector3ToValue, Vector3 pVector3FromValue, TweenCallback pCallBack = null) {
        // Float scales all three axes equally: from 0.2 to 1 starts at (0.2, 0.2, 0.2) and ends at
        // (1, 1, 1). Vector3 sets each axis separately.
        switch (pAnimParamValueType) {
            case AnimParamValueType.Float: 
                if (pUseFromValue) {
                    transform.localScale = Vector3.one * pFloatFromValue;
        
                    if (!gameObject.activeSelf) {
                        gameObject.SetActive(true);
                    }
                }

                currentTween = transform.DOScale(pFloatToValue, pAnimTime).SetEase(pAnimEase).OnComplete(pCallBack);
                break;
            case AnimParamValueType.Vector3: 
                if (pUseFromValue) {
                    transform.localScale = pVector3FromValue;
        
                    if (!gameObject.activeSelf) {
                        gameObject.SetActive(true);
                    }
                }

                currentTween = transform.DOScale(pVector3ToValue, pAnimTime).SetEase(pAnimEase).OnComplete(pCallBack);
                break;
        }
    }

    // Shake Position
    public void ShakePositionAnimation(float pAnimTime, Ease pAnimEase, AnimParamValueType pAnimParamValueType, float pFloatToValue, Vector3 pVector3ToValue, TweenCallback pCallBack = null) {
        // DOTween shake with vibrato 10, randomness 90, no snapping and fade-out on. The to-value
        // is the strength, applied to every axis for Float or per axis for Vector3; this never
        // activates the object.
        switch (pAnimParamValueType) {
            case AnimParamValueType.Float:
                currentTween = transform.DOShakePosition(pAnimTime, pFloatToValue, 10, 90, false, true).SetEase(pAnimEase).OnComplete(pCallBack);
                break;
            case AnimParamValueType.Vector3:
                currentTween = transform.DOShakePosition(pAnimTime, pVector3ToValue, 10, 90, false, true).SetEase(pAnimEase).OnComplete(pCallBack);
                break;
        }
    }

    // Called when destroyed
    void OnDestroy() {
        // Removes this popin from the manager's list, so id lookups and openedPopins no longer see
        // it.
        PopinManager.instance.popins.Remove(this);
    }
}

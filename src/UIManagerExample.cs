/*
 * Demo buttons that open popins by fixed id through PopinManager and show the helper buttons: the
 * step button appears only after a multi-step popin's button, and the reopen button after the
 * first click. The class keeps a single instance and destroys the object of any duplicate.
 */
using UnityEngine;

public class UIManagerExample : MonoBehaviour {

    // REF
    public Transform ui;

    public GameObject goToStepBtn;
    public GameObject reOpenBtn;

    static UIManagerExample _instance;
    public static UIManagerExample instance {
        get {
            return _instance;
        }
    }

    /* INIT */
    void InitSingleton() {
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    void Awake() {
        goToStepBtn.SetActive(false);
        reOpenBtn.SetActive(false);

        InitSingleton();
    }

    /* BUTTONS */
    public void BaseBtnClicked() {
        onBtnClicked();
        PopinManager.instance.Open("popin base");
    }

    public void MultiBtnClicked() {
        onBtnClicked(true);
        PopinManager.instance.Open("popin multi");
    }

    public void WaitBtnClicked() {
        onBtnClicked();
        PopinManager.instance.Open("popin wait");
    }

    public void WaitMultiBtnClicked() {
        onBtnClicked(true);
        PopinManager.instance.Open("popin wait multi");
    }

    public void GameoverBtnClicked() {
        onBtnClicked();
        PopinManager.instance.Open("popin gameover");
    }

    public void GoToStepBtnClicked(int pIndex) {
        // currentPopin is the last popin opened and is null before any popin opens; a plain Popin
        // ignores GoToStep.
        PopinManager.instance.currentPopin.GoToStep(pIndex);
    }

    public void ReOpenBtnClicked() {
        PopinManager.instance.ReOpen();
    }

    void onBtnClicked(bool pIsMultiBtn = false) {
        goToStepBtn.SetActive(pIsMultiBtn);

        if (!reOpenBtn.activeSelf) {
            reOpenBtn.SetActive(true);
        }
    }
}

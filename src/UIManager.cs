/*
 * Runs the on-screen UI as a scene singleton. It switches screens in response to GameManager's
 * play, title, game-over, level-complete, reset and reset-progress events. It also exposes button
 * handlers, plus update methods other code calls for score, best score, level, coins and level
 * progression. Popins are fetched by ID from PopinManager in Start, and most popin handlers ignore
 * presses while the relevant popin is opening or closing. On game over, a continue is offered only
 * while GameManager.continued is false, with a 5 s countdown on the button followed by a 3-tick
 * countdown before GameManager.OnContinue.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
    [Header("Screens")]
    public GameObject titleScreen;
    public GameObject inGameScreen;
    public GameObject gameOverScreen;
    public GameObject levelCompleteScreen;

    [Header("Buttons")]
    public GameObject continueBtn;
    public GameObject restartTap;

    [Header("Images")]
    public Image continueBtnTimer;
    public Image levelProgressionBarBackground;
    public Image levelProgressionBarFill;
    public Image levelProgressionBarCursor;
    public Image nextLevelBackground;

    [Header("Texts")]
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI scoreIncreaseText;
    public TextMeshProUGUI perfectText;
    public TextMeshProUGUI onFireText;
    public TextMeshProUGUI onFireFadeEffectText;
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI gameOverPercentageText;
    public TextMeshProUGUI gameOverTapToRestartText;
    public TextMeshProUGUI currentLevelText;
    public TextMeshProUGUI nextLevelText;
    public TextMeshProUGUI coinsText;
    public TextMeshProUGUI shopCoinsText;
    public TextMeshProUGUI levelCompleteLevelText;
    public TextMeshProUGUI continueTimerText;

    [Header("Parameters")]
    public Slider sensivitySlider;
    public Slider volumeSlider;
    public Toggle muteMusicToggle;
    public Toggle muteSfxToggle;
    public Toggle hapticFeedbackToggle;

    private Popin _popinQuit;
    private Popin _popinShop;
    private Popin _popinParameters;
    private Popin _popinConfirmResetProgress;

    /// <summary>
    /// Handle of the running continue-button timer, so a new game over can stop the previous one.
    /// It is set to null when the coroutine ends.
    /// </summary>
    private Coroutine coroutineStartContinueTimer;

    private static UIManager _instance;

    public static UIManager instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// A second UIManager destroys its own GameObject and leaves _instance pointing at the first.
    /// Destroy is deferred, so the duplicate's Awake still finishes.
    /// </summary>
    private void InitSingleton()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }
    }

    private void Awake()
    {   
        InitSingleton();
        
        UpdateLevelProgressionBar(0f);
    }

    /// <summary>
    /// Needs GameManager.instance and PopinManager.instance to be set by the time this Start runs.
    /// </summary>
    private void Start()
    {
        GameManager.instance.onPlay += OnPlay;
        GameManager.instance.onTitle += OnTitle;
        GameManager.instance.onGameover += OnGameover;
        GameManager.instance.onlevelCompleted += OnLevelComplete;

        GameManager.instance.onReset += Reset;
        GameManager.instance.onResetProgress += OnResetProgress;

        // These IDs must match popins registered in PopinManager; every back and close handler
        // dereferences the results.
        _popinQuit = PopinManager.instance.GetPopinByID("Popin_Quit");
        _popinShop = PopinManager.instance.GetPopinByID("Popin_Shop");
        _popinParameters = PopinManager.instance.GetPopinByID("Popin_Parameters");
        _popinConfirmResetProgress = PopinManager.instance.GetPopinByID("Popin_ConfirmResetProgress");
    }

    private void OnPlay()
    {
        titleScreen.SetActive(false);
        gameOverScreen.SetActive(false);

        inGameScreen.SetActive(true);
        scoreText.gameObject.SetActive(true);
        bestScoreText.gameObject.SetActive(true);
    }

    private void OnTitle()
    {
        titleScreen.SetActive(true);
        inGameScreen.SetActive(true);
        gameOverScreen.SetActive(false);
        levelCompleteScreen.SetActive(false);

        scoreText.gameObject.SetActive(false);
        bestScoreText.gameObject.SetActive(false);
    }

    private void OnGameover()
    {
        gameOverScreen.SetActive(true);
        inGameScreen.SetActive(false);

        // The 0% format multiplies by 100 and rounds; for example, a progression of 0.437 shows
        // "44% COMPLETE".
        gameOverPercentageText.text = string.Format("{0:0%} COMPLETE", LevelManager.instance.levelProgression);

        // First game over: the continue button and its timer appear, and tap-to-restart stays
        // hidden until StartContinueBtnTimer reveals it after 2 s.
        if (!GameManager.instance.continued)
        {
            continueBtn.SetActive(true);
            gameOverTapToRestartText.gameObject.SetActive(false);
            restartTap.SetActive(false);

            continueBtnTimer.fillAmount = 1f;
            continueBtnTimer.gameObject.SetActive(true);

            // Stops an earlier timer coroutine so two cannot run side by side.
            if (coroutineStartContinueTimer != null)
            {
                StopCoroutine(coroutineStartContinueTimer);
            }

            coroutineStartContinueTimer = StartCoroutine(StartContinueBtnTimer());
        }
        else
        {
            gameOverTapToRestartText.gameObject.SetActive(true);
            restartTap.SetActive(true);
            continueBtn.SetActive(false);
            continueBtnTimer.gameObject.SetActive(false);
        }
    }

    private void OnLevelComplete()
    {
        // Loops forever; Reset kills this pulse and restores scale 1.
        nextLevelBackground.transform.DOScale(1.25f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        
        levelCompleteScreen.SetActive(true);
        scoreText.gameObject.SetActive(false);
        bestScoreText.gameObject.SetActive(false);

        // Reuses the number shown in currentLevelText, so UpdateLevel must have run first; "3"
        // becomes "Level 3".
        levelCompleteLevelText.text = string.Format("Level {0}", currentLevelText.text);
    }

    private void OnResetProgress()
    {
        _popinConfirmResetProgress.Close();
        _popinParameters.Close();
    }

    private IEnumerator StartContinueBtnTimer()
    {
        // Kills any fill tween left from an earlier game over, so its OnComplete cannot hide the
        // button shown now.
        DOTween.Kill(continueBtnTimer);
        
        continueBtnTimer.fillAmount = 1f;
        // Timeline: the fill drains from 1 to 0 over 5 s, tap-to-restart appears at 2 s, and the
        // button hides at 5 s. The coroutine itself ends at 2 s.
        continueBtnTimer.DOFillAmount(0f, 5f).SetEase(Ease.Linear).OnComplete(() => {
            continueBtn.SetActive(false);
            continueBtnTimer.gameObject.SetActive(false);
        });

        yield return new WaitForSeconds(2f);
        gameOverTapToRestartText.gameObject.SetActive(true);
        restartTap.SetActive(true);

        coroutineStartContinueTimer = null;
    }

    public void OnBtnContinue()
    {
        AudioManager.instance.PlaySFX("Btn_Confirm", 1f, 1f);
        // GameManager is told before the screens switch and the countdown starts.
        GameManager.instance.OnPreContinue();
        
        gameOverScreen.SetActive(false);
        inGameScreen.SetActive(true);
        continueTimerText.gameObject.SetActive(true);
        
        StartCoroutine(StartContinueTimer(3));
    }

    /// <summary>
    /// Each tick shows the number, scales it to 1.5 in 0.25 s and back to 1 over 0.5 s, then waits
    /// 0.75 s. With 3 ticks, "3", "2" and "1" take 2.25 s before OnContinue.
    /// </summary>
    private IEnumerator StartContinueTimer(int pTicks)
    {
        int lRemainingTicks = pTicks;
        
        while (lRemainingTicks > 0)
        {
            continueTimerText.text = lRemainingTicks.ToString();
            continueTimerText.transform.DOScale(1.5f, 0.25f);
            continueTimerText.transform.DOScale(1f, 0.5f).SetDelay(0.25f);
            
            yield return new WaitForSeconds(0.75f);
            
            lRemainingTicks--;
        }
        
        continueTimerText.gameObject.SetActive(false);
        GameManager.instance.OnContinue();
    }

    /// <summary>
    /// Closes one open popin, checking shop, confirm-reset, parameters and then quit, so
    /// confirm-reset closes before parameters when both are open. With none open, it opens the quit
    /// popin, but only on the title screen and while no popin is opening.
    /// </summary>
    public void OnBtnBack()
    {
        if (_popinShop.isOpened)
        {
            OnBtnCloseShop();
        }
        else if (_popinConfirmResetProgress.isOpened)
        {
            OnBtnCancelResetProgress();
        }
        else if (_popinParameters.isOpened)
        {
            OnBtnCloseParameters();
        }
        else if (_popinQuit.isOpened)
        {
            OnBtnCancelQuit();
        }
        else if (GameManager.instance.gameState == GameState.Title && !_popinQuit.isOpening && !_popinShop.isOpening && !_popinParameters.isOpening)
        {
            AudioManager.instance.PlaySFX("Btn_Confirm", 1f, 1f);
            _popinQuit.Open();
        }
    }

    public void OnBtnShop()
    {
        // Ignored while the quit popin is animating.
        if (_popinQuit.isClosing || _popinQuit.isOpening)
        {
            return;
        }
        
        AudioManager.instance.PlaySFX("Btn_Confirm", 1f, 1f);
        _popinShop.Open();
        // Copies the already formatted coin text so the shop shows the same amount.
        shopCoinsText.text = coinsText.text;
    }

    public void OnBtnParameters()
    {
        if (_popinQuit.isClosing || _popinQuit.isOpening)
        {
            return;
        }
        
        AudioManager.instance.PlaySFX("Btn_Confirm", 1f, 1f);
        
        _popinParameters.Open();
        
        // Controls are filled from current settings each time the popin opens. The audio toggles
        // show enabled state, which is the inverse of the mute flags.
        sensivitySlider.value = GameManager.instance.sensivity;
        volumeSlider.value = AudioManager.instance.volume;
        muteMusicToggle.isOn = !AudioManager.instance.musicMuted;
        muteSfxToggle.isOn = !AudioManager.instance.sfxMuted;
        hapticFeedbackToggle.isOn = GameManager.instance.hapticFeedbackEnabled;
    }

    public void OnBtnResetProgress()
    {
        // Ignored while parameters is closing, so confirm-reset cannot open over a vanishing
        // popin.
        if (_popinParameters.isClosing)
        {
            return;
        }
        
        AudioManager.instance.PlaySFX("Btn_Confirm", 1f, 1f);
        _popinConfirmResetProgress.Open();
    }

    public void OnBtnCancelQuit()
    {
        if (_popinQuit.isClosing || _popinQuit.isOpening || _popinShop.isOpening || _popinParameters.isOpening)
        {
            return;
        }
        
        AudioManager.instance.PlaySFX("Btn_Cancel", 1f, 1f);
        _popinQuit.Close();
    }

    public void OnBtnCancelResetProgress()
    {
        if (_popinConfirmResetProgress.isClosing || _popinConfirmResetProgress.isOpening)
        {
            return;
        }
        
        AudioManager.instance.PlaySFX("Btn_Cancel", 1f, 1f);
        _popinConfirmResetProgress.Close();
    }

    public void OnBtnCloseShop()
    {
        if (_popinShop.isClosing || _popinShop.isOpening)
        {
            return;
        }
        
        AudioManager.instance.PlaySFX("Btn_Cancel", 1f, 1f);
        _popinShop.Close();
    }

    public void OnBtnCloseParameters()
    {
        // Also blocked while confirm-reset is opening on top of parameters.
        if (_popinParameters.isClosing || _popinParameters.isOpening || _popinConfirmResetProgress.isOpening)
        {
            return;
        }
        
        AudioManager.instance.PlaySFX("Btn_Cancel", 1f, 1f);
        _popinParameters.Close();
    }

    public void OnBtnQuit()
    {
        Application.Quit();
    }

    public void OnPerfect()
    {
        perfectText.gameObject.SetActive(true);
        // A zero-duration fade restores full alpha, since the previous run ended faded out.
        perfectText.DOFade(1f, 0f);
        
        perfectText.transform.localScale = Vector3.zero;
        // Pops from scale 0 to 1 in 0.5 s, fades out over 0.25 s, then hides.
        perfectText.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
            perfectText.DOFade(0f, 0.25f).OnComplete(() => {
                perfectText.gameObject.SetActive(false);
            });
        });
    }

    public void OnSuperJump()
    {
        onFireText.transform.localScale = Vector3.zero;
        onFireText.DOFade(1f, 0f);
        onFireText.gameObject.SetActive(true);
        
        // Timeline: grows in 0.1 s, then shakes for 0.1 s while the echo text scales to 2 and
        // fades over 0.5 s. The main text then fades over 0.25 s after a 0.5 s delay, and both
        // hide at about 0.85 s.
        onFireText.transform.DOScale(1f, 0.1f).SetEase(Ease.Linear).OnComplete(() => {
            onFireText.transform.DOShakePosition(0.1f, Vector3.one * 50f, 50, 90f, false, false);
            onFireFadeEffectText.transform.localScale = Vector3.one;
            onFireFadeEffectText.DOFade(1f, 0f);
            onFireFadeEffectText.gameObject.SetActive(true);
            onFireFadeEffectText.transform.DOScale(2f, 0.5f);
            onFireFadeEffectText.DOFade(0f, 0.5f);

            onFireText.DOFade(0f, 0.25f).SetDelay(0.5f).OnComplete(() => {
                onFireText.gameObject.SetActive(false);
                onFireFadeEffectText.gameObject.SetActive(false);
            });
        });
    }

    public void UpdateScore(int pScore)
    {
        // Finishes any running pop before starting a new one, so rapid updates restart from the
        // end state.
        if (DOTween.IsTweening(scoreText.transform))
        {
            scoreText.transform.DOComplete();
        }

        scoreText.transform.DOScale(1.25f, 0.1f).OnComplete(() => {
            scoreText.transform.DOScale(1f, 0.1f);
        });

        scoreText.text = pScore.ToString();
    }

    public void AnimateScoreIncrease(int pAmount)
    {
        // Completing and then killing both the transform and text tweens stops an earlier popup's
        // OnComplete from hiding this new one.
        if (DOTween.IsTweening(scoreIncreaseText.transform))
        {
            scoreIncreaseText.transform.DOComplete();
            scoreIncreaseText.transform.DOKill();
        }

        if (DOTween.IsTweening(scoreIncreaseText))
        {
            scoreIncreaseText.DOComplete();
            scoreIncreaseText.DOKill();
        }

        scoreIncreaseText.gameObject.SetActive(false);

        scoreIncreaseText.text = "+ " + pAmount;

        // Sets Y back to 0 while keeping X, undoing the previous popup's rise.
        scoreIncreaseText.rectTransform.anchoredPosition = Vector2.right * scoreIncreaseText.rectTransform.anchoredPosition.x;
        scoreIncreaseText.transform.rotation = Quaternion.identity;
        // Random tilt between -20 and 20 degrees.
        scoreIncreaseText.transform.Rotate(Vector3.forward * Random.Range(-20f, 20f));

        scoreIncreaseText.transform.localScale = Vector3.zero;
        scoreIncreaseText.DOFade(1f, 0f);
        scoreIncreaseText.gameObject.SetActive(true);
        
        // Grows in 0.25 s, then shrinks to 0.5 over 1.25 s, while it rises to local Y 500 and
        // fades out over 1.5 s before hiding.
        scoreIncreaseText.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack);
        scoreIncreaseText.transform.DOScale(0.5f, 1.25f).SetDelay(0.25f);
        scoreIncreaseText.transform.DOLocalMoveY(500f, 1.5f);
        
        scoreIncreaseText.DOFade(0f, 1.5f).OnComplete(() => {
            scoreIncreaseText.gameObject.SetActive(false);

        });
    }

    public void UpdateBestScore(int pBestScore)
    {
        bestScoreText.text = string.Format("Best: {0}", pBestScore.ToString());
    }

    public void UpdateLevel(int pLevel)
    {
        currentLevelText.text = string.Format("{0}", pLevel);
        // For example, level 7 shows "7" as current and "8" as next.
        nextLevelText.text = string.Format("{0}", pLevel + 1);
    }

    public void UpdateLevelProgressionCursorColor(GameColor pGameColor)
    {
        levelProgressionBarCursor.sprite = pGameColor.cursorSprite;
    }

    public void UpdateLevelProgressionBar(float pPercentage)
    {
        // Values above 1 are clamped to 1.
        if (pPercentage > 1f)
        {
            pPercentage = 1f;
        }
        
        // The cursor rides the bar's height; with a background 800 high and 0.25, the cursor sits
        // at Y 200 and the fill is a quarter.
        levelProgressionBarCursor.rectTransform.anchoredPosition = Vector2.up * (levelProgressionBarBackground.rectTransform.sizeDelta.y * pPercentage);
        levelProgressionBarFill.fillAmount = pPercentage;
    }

    public void UpdateCoins(int pAmount)
    {
        // The TextMeshPro sprite tag puts sprite 0 from the "Game" sprite asset before the amount.
        coinsText.text = string.Format("<sprite=\"Game\" index=0> {0}", pAmount);
    }

    private void Reset()
    {
        UpdateLevelProgressionBar(0f);
        
        // Stops the endless next-level pulse from OnLevelComplete and restores its normal scale.
        if (DOTween.IsTweening(nextLevelBackground.transform))
        {
            nextLevelBackground.transform.DOKill();
            nextLevelBackground.transform.localScale = Vector3.one;
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static, so a destroyed duplicate leaves the live
        // one in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}

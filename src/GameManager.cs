/*
 * Runs the game's screen flow as a scene singleton: each On* method sets gameState, switches music
 * through AudioManager, then raises the matching event delegate so other components can react. A
 * return to the title normally runs behind a transition popin: a coroutine waits for the popin to
 * finish opening, applies the change, then closes it half a second later. Haptic and sensitivity
 * options are loaded from PlayerPrefs in Awake and saved again on each change.
 */
using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public delegate void GameEvent();

    private const string HAPTIC_FEEDBACK_PLAYERPREF = "Haptic_Feedback";
    private const string SENSIVITY_PLAYERPREF = "Sensivity";

    private Popin _popinScreenTransition;
    private Popin _popinBlackScreen;

    private bool _firstTime;
    private bool _continued;
    private bool _resetProgress;
    private bool _hapticFeedbackEnabled;
    private float _sensivity;

    public float baseSensivity;
    public float minSensivity;
    public float maxSensivity;

    public GameState gameState;

    /// <summary>
    /// These delegates are invoked without a null check, so each needs a subscriber before its
    /// event fires.
    /// </summary>
    public GameEvent onPlay;
    public GameEvent onTitle;
    public GameEvent onGameover;
    public GameEvent onPreContinue;
    public GameEvent onContinue;
    public GameEvent onlevelCompleted;
    public GameEvent onReset;
    public GameEvent onResetProgress;

    #region Variables
    private static GameManager _instance;
    #endregion

    #region Properties
    public bool firstTime
    {
        get
        {
            return _firstTime;
        }
    }
    public bool continued
    {
        get
        {
            return _continued;
        }
    }
    public bool hapticFeedbackEnabled
    {
        get
        {
            return _hapticFeedbackEnabled;
        }
    }
    public float sensivity
    {
        get
        {
            return _sensivity;
        }
    }

    public static GameManager instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    #region BuiltIn
    /// <summary>
    /// Keeps the first instance and destroys any later duplicate's GameObject; Awake still runs its
    /// remaining lines on the duplicate.
    /// </summary>
    private void InitSingleton()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    private void Awake()
    {
        InitSingleton();
        // When nothing is saved yet, sensitivity starts at baseSensivity; neither minSensivity nor
        // maxSensivity is applied here.
        _sensivity = PlayerPrefs.HasKey(SENSIVITY_PLAYERPREF) ? PlayerPrefs.GetFloat(SENSIVITY_PLAYERPREF) : baseSensivity;

        if (PlayerPrefs.HasKey(HAPTIC_FEEDBACK_PLAYERPREF))
        {
            // The value is stored as "1" or "0"; any other saved string reads as disabled, and a
            // missing key means enabled.
            _hapticFeedbackEnabled = PlayerPrefs.GetString(HAPTIC_FEEDBACK_PLAYERPREF) == "1";
        }
        else
        {
            _hapticFeedbackEnabled = true;
        }

        _firstTime = true;
    }

    private void Start()
    {
        _popinScreenTransition = PopinManager.instance.GetPopinByID("Popin_Screen_Transition");
        _popinBlackScreen = PopinManager.instance.GetPopinByID("Popin_Black_Screen");
        _popinBlackScreen.Open();
        _popinBlackScreen.Close();
        OnTitle();
    }

    private void Update()
    {
        // Android return button
        if (Input.GetKeyDown(KeyCode.Escape))
            UIManager.instance.OnBtnBack();
    }
    #endregion

    #region Gameplay
    public void OnPlay()
    {
        gameState = GameState.InGame;
        AudioManager.instance.PlayMusic("Level", 0.75f, true);
        onPlay();
    }

    public void OnTitle()
    {
        // The first call, from Start, clears _firstTime and so switches with no transition; later
        // calls take the transition branch unless a progress reset is underway.
        if (_firstTime || _resetProgress)
        {
            if (_firstTime)
            {
                _firstTime = false;
            }

            if (_resetProgress)
            {
                ResetGame();
            }

            gameState = GameState.Title;
            AudioManager.instance.PlayMusic("Title Screen", 0.75f, true);
            onTitle();
        }
        else
        {
            AudioManager.instance.PlaySFX("Btn_Cancel", 1f, 1f);
            // In this branch, ResetGame clears _continued and raises onReset before the title
            // listeners run.
            StartCoroutine(ScreenTransition(() =>
            {
                gameState = GameState.Title;
                ResetGame();
                AudioManager.instance.PlayMusic("Title Screen", 0.75f, true);
                onTitle();
            }));
        }
    }

    public void OnGameover()
    {
        gameState = GameState.GameOver;
        AudioManager.instance.PlayMusic("Menu", 1f, true);
        onGameover();
    }

    public void OnLevelCompleted()
    {
        gameState = GameState.LevelCompleted;
        AudioManager.instance.PlayMusic("Menu", 1f, true);
        onlevelCompleted();
    }

    public void OnPreContinue()
    {
        gameState = GameState.PreContinue;
        AudioManager.instance.PlayMusic("Level", 0.75f, true);
        onPreContinue();
    }

    public void OnContinue()
    {
        // The flag is set before OnPlay so that onPlay listeners already see continued as true;
        // onContinue fires after onPlay.
        _continued = true;
        OnPlay();
        onContinue();
    }
    #endregion

    #region Options
    public void OnToggleHapticFeedback(bool pEnabled)
    {
        // Nothing has changed
        if(_hapticFeedbackEnabled == pEnabled)
        {
            return;
        }

        _hapticFeedbackEnabled = pEnabled;

        // Vibrates only when the option is turned on, as a sample of the feedback.
        if (_hapticFeedbackEnabled)
            Handheld.Vibrate();

        AudioManager.instance.PlaySFX("Btn_Confirm", 1f, 1f);

        PlayerPrefs.SetString(HAPTIC_FEEDBACK_PLAYERPREF, _hapticFeedbackEnabled ? "1" : "0");
    }

    public void OnSensivityChange(float pValue)
    {
        // Nothing has changed
        if (_sensivity == pValue)
        {
            return;
        }

        _sensivity = pValue;

        PlayerPrefs.SetFloat(SENSIVITY_PLAYERPREF, _sensivity);
    }

    public void ResetProgress()
    {
        Popin confirmResetPopin = PopinManager.instance.GetPopinByID("Popin_ConfirmResetProgress");

        // Ignored while the confirmation popin is still opening.
        if (confirmResetPopin.isOpening)
            return;

        AudioManager.instance.PlaySFX("Btn_Confirm", 1f, 1f);

        // Setting the flag before the transition makes OnTitle inside the callback take its direct
        // branch, where it calls ResetGame itself; the flag is cleared after OnTitle returns.
        _resetProgress = true;
        StartCoroutine(ScreenTransition(() =>
        {
            onResetProgress();
            OnTitle();
            _resetProgress = false;
        }));
    }

    /// <summary>
    /// The callback runs only once the popin reports it has finished opening, so the state change
    /// happens while the screen is hidden; the popin closes 0.5 seconds later.
    /// </summary>
    private IEnumerator ScreenTransition(System.Action pCallBack)
    {
        _popinScreenTransition.Open();
        while (_popinScreenTransition.isOpening)
        {
            yield return null;
        }

        pCallBack();

        yield return new WaitForSeconds(0.5f);

        _popinScreenTransition.Close();
    }

    private void ResetGame()
    {
        _continued = false;
        onReset();
    }
    #endregion

    #region EventListener
    private void OnDestroy()
    {
        // Only the registered instance clears the static reference, so a destroyed duplicate does
        // not remove the live singleton.
        if (_instance == this)
        {
            _instance = null;
        }
    }
    #endregion
}

// The game scene, built in code as the game's Unity scene holds it: objects, inspector values and
// references, the buttons' and taps' handlers, and the commands a player types.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's objects under the root that Load keeps inactive, so each component's Awake
/// runs only once all inspector values and references set here are in place. It registers the typed
/// commands and writes the text screen. Watch and Screen together also catch texts and effects that
/// appear and vanish between two screens.
/// </summary>
public class GameScene : ExampleScene
{
    private Player _player;
    private CustomCamera _camera;
    private LevelManager _levelManager;
    private AudioManager _audioManager;
    private UIManager _ui;
    private GameManager _gameManager;
    private PopinManager _popinManager;
    /// <summary>
    /// The "title" command taps this when the level complete screen shows it; otherwise it taps the
    /// game over screen's restart tap.
    /// </summary>
    private GameObject _levelCompleteTap;
    private Transform _canvas;
    /// <summary>
    /// Handheld.vibrations as of the last Screen. A count of 9 after an earlier 7 shows
    /// "vibrations: 2".
    /// </summary>
    private int _vibrations;
    /// <summary>
    /// The first line noted for each text or effect seen after any frame since the last Screen,
    /// keyed by object or effect name. Screen clears it.
    /// </summary>
    private readonly Dictionary<string, string> _seen = new Dictionary<string, string>();
    /// <summary>
    /// Highest main camera field of view seen by Watch since the last Screen, which resets it to 0.
    /// </summary>
    private float _peakFov;

    protected override void Build(Transform pRoot)
    {
        // Removing before adding leaves a single "Death" entry, whatever the list held before.
        // LayerMask.NameToLayer("Death") in BuildLevel then finds it.
        Host.layers.Remove("Death");
        Host.layers.Add("Death");

        _player = Make<Player>("Player", pRoot);
        // Player's Awake takes this renderer, and ChangeColor swaps its material.
        _player.gameObject.AddComponent<MeshRenderer>();
        // Set before the root is activated, so Player's Awake stores this as the base position
        // that its Reset returns to.
        _player.transform.position = new Vector3(0f, 1f, 0f);
        _player.speed = 10f;
        _player.superJumpDuration = 1f;

        _camera = Make<CustomCamera>("Camera Rig", pRoot);
        _camera.target = _player.transform;
        _camera.mainCam = Make<Camera>("Main Camera", _camera.transform);
        _camera.mainCam.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
        _camera.particleCam = Make<Camera>("Particle Camera", _camera.transform);
        // The main module is a handle on the system, so setting duration through the copy still
        // changes the confetti system. Effects reports "confetti" only while this system plays and
        // its camera is active.
        ParticleSystem.MainModule lConfetti = Make<ParticleSystem>("Confetti", _camera.particleCam.transform).main;
        lConfetti.duration = 3f;
        // Placed under the root rather than the rig, so moving the rig does not carry it along.
        _camera.speedLinesFX = Make<ParticleSystem>("Speed Lines", pRoot);
        _camera.speedLinesFX.transform.position = new Vector3(0f, 4f, 2f);
        _camera.transform.position = new Vector3(0f, 4f, -8f);

        BuildLevel(pRoot);
        _audioManager = Make<AudioManager>("Audio Manager", pRoot);
        BuildUi(pRoot);

        _gameManager = Make<GameManager>("Game Manager", pRoot);
        _gameManager.baseSensivity = 1f;
        _gameManager.minSensivity = 0.5f;
        _gameManager.maxSensivity = 2f;

        AddCommands();
    }

    private void BuildLevel(Transform pRoot)
    {
        _levelManager = Make<LevelManager>("Level", pRoot);
        Transform lLevel = _levelManager.transform;
        // The LevelManager's own object is the level container. Screen searches under it for
        // "Level End".
        _levelManager.levelContainer = lLevel;
        _levelManager.patternsContainer = Make("Patterns", lLevel).transform;
        _levelManager.mainCylinderContainer = Make("Cylinders", lLevel).transform;
        _levelManager.propsContainer = Make("Props", lLevel).transform;
        for (int i = 0; i < 3; i++)
        {
            // Three cylinders, each 4 by 4 across and 30 long along z.
            Make<MeshRenderer>("Cylinder " + i, _levelManager.mainCylinderContainer).bounds = new Bounds { size = new Vector3(4f, 4f, 30f) };
            // Each props group is a MaskableObject holding one grey rock.
            Transform lProps = Make<MaskableObject>("Props " + i, _levelManager.propsContainer).transform;
            Make<MeshRenderer>("Rock", lProps).material = new Material(new Color(0.5f, 0.5f, 0.5f));
        }

        string[] lNames = { "blue", "yellow", "red", "orange", "green" };
        Color[] lColors = { new Color(0f, 0.4f, 1f), new Color(1f, 0.9f, 0f), new Color(1f, 0f, 0f), new Color(1f, 0.5f, 0f), new Color(0f, 0.8f, 0.2f) };
        for (int i = 0; i < lNames.Length; i++)
        {
            // colorType is the index cast to ColorType, so entry i carries the i-th value. Names
            // and colours pair up by position.
            _levelManager.gameColors.Add(new GameColor { colorType = (ColorType)i, material = new Material(lColors[i]) { name = lNames[i] }, cursorSprite = new Sprite { name = "Cursor " + lNames[i] } });
        }

        // Prefab templates, kept under an inactive object.
        Transform lPrefabs = Make("Prefabs", pRoot).transform;
        // Inactive, so the template patterns and level end never awake or show.
        lPrefabs.gameObject.SetActive(false);
        Material lDeathMaterial = new Material(new Color(0.1f, 0.1f, 0.1f)) { name = "death" };
        for (int lDifficulty = 1; lDifficulty <= 3; lDifficulty++)
        {
            Pattern lPattern = Make<Pattern>("Pattern " + lDifficulty, lPrefabs);
            for (int i = 0; i < 4; i++)
            {
                // Only platform 3 is deadly, and only at difficulties 2 and 3. Difficulty 1 has no
                // deadly platform.
                bool lDeadly = lDifficulty > 1 && i == 3;
                GameObject lPlatform = Make("Platform " + i, lPattern.transform);
                // Four platforms at radius 2, a quarter turn apart around the z axis. For example,
                // i = 0 sits at (0, 2, 0) and i = 2 at (0, -2, 0).
                lPlatform.transform.localPosition = Quaternion.AngleAxis(i * 90f, Vector3.forward) * Vector3.up * 2f;
                // Every platform that is not deadly starts with gameColors[0]'s material, the one
                // named "blue".
                lPlatform.AddComponent<MeshRenderer>().material = lDeadly ? lDeathMaterial : _levelManager.gameColors[0].material;
                // Only the deadly platform of difficulty 3 rotates. Screen prints its angle as
                // "death turned N°".
                lPlatform.AddComponent<Platform>().rotate = lDifficulty == 3 && lDeadly;
                lPlatform.layer = lDeadly ? LayerMask.NameToLayer("Death") : 0;
            }
            // Each difficulty gets exactly one pattern.
            _levelManager.patternPrefabs.Add(new LevelManager.Patterns { difficulty = lDifficulty, patterns = new List<Pattern> { lPattern } });
        }
        // The template stays under Prefabs, outside levelContainer, so Screen's "level end" check
        // does not count it.
        _levelManager.levelEnd = Make("Level End", lPrefabs);
        _levelManager.minPatternInALevel = 5;
        _levelManager.startingPatternNum = 3;
        _levelManager.distanceBetweenPatterns = 10f;
    }

    private void BuildUi(Transform pRoot)
    {
        // A UI object. Find and Path give paths relative to it.
        _canvas = Make("Canvas", pRoot, true).transform;
        _popinManager = Make<PopinManager>("Popin Manager", _canvas, true);
        // Fades from 0 to 1 when opening and from 1 to 0 when closing, 0.3 s each.
        Popin lTransition = MakePopin("Popin_Screen_Transition", false);
        lTransition.openAnim = Anim(AnimType.fade, 0.3f, Ease.Linear, 1f, 0f);
        lTransition.closeAnim = Anim(AnimType.fade, 0.3f, Ease.Linear, 0f, 1f);
        Popin lBlackScreen = MakePopin("Popin_Black_Screen", false);
        // Opens at once and only fades out, over 1 s.
        lBlackScreen.animateOpen = false;
        lBlackScreen.closeAnim = Anim(AnimType.fade, 1f, Ease.Linear, 0f, 1f);
        Popin lQuit = MakePopin("Popin_Quit", true);
        Popin lShop = MakePopin("Popin_Shop", true);
        Popin lParameters = MakePopin("Popin_Parameters", true);
        Popin lConfirm = MakePopin("Popin_ConfirmResetProgress", true);

        // UIManager is on the canvas, so it awakes and starts after the popins under it.
        _ui = _canvas.gameObject.AddComponent<UIManager>();
        // Screen lists those of these four screens that are active.
        _ui.titleScreen = Make("Title Screen", _canvas, true);
        _ui.inGameScreen = Make("In Game Screen", _canvas, true);
        _ui.gameOverScreen = Make("Game Over Screen", _canvas, true);
        _ui.levelCompleteScreen = Make("Level Complete Screen", _canvas, true);
        Transform lInGame = _ui.inGameScreen.transform, lGameOver = _ui.gameOverScreen.transform, lComplete = _ui.levelCompleteScreen.transform;

        Make("Shop Button", _ui.titleScreen.transform, true);
        Make("Parameters Button", _ui.titleScreen.transform, true);
        // Placed on the canvas rather than a screen, so it stays whatever screen shows.
        _ui.coinsText = Text("Coins", _canvas, "<sprite=\"Game\" index=0> 0");
        _ui.levelProgressionBarBackground = Make<Image>("Progression Bar", lInGame, true);
        _ui.levelProgressionBarBackground.rectTransform.sizeDelta = new Vector2(20f, 400f);
        _ui.levelProgressionBarFill = Make<Image>("Progression Fill", _ui.levelProgressionBarBackground.transform, true);
        _ui.levelProgressionBarCursor = Make<Image>("Progression Cursor", _ui.levelProgressionBarBackground.transform, true);
        _ui.currentLevelText = Text("Current Level", lInGame, "");
        _ui.nextLevelText = Text("Next Level", lInGame, "");
        _ui.scoreText = Text("Score", lInGame, "0");
        _ui.bestScoreText = Text("Best Score", lInGame, "Best: 0");
        // These start inactive and show only on events. Since Texts skips inactive objects, one
        // that shows and hides between two screens appears only through Watch.
        _ui.scoreIncreaseText = Text("Score Increase", lInGame, "", false);
        _ui.perfectText = Text("Perfect", lInGame, "PERFECT", false);
        _ui.onFireText = Text("On Fire", lInGame, "ON FIRE", false);
        _ui.onFireFadeEffectText = Text("On Fire Effect", lInGame, "ON FIRE", false);
        _ui.continueTimerText = Text("Continue Countdown", lInGame, "", false);

        _ui.gameOverPercentageText = Text("Completion", lGameOver, "");
        _ui.continueBtn = Make("Continue Button", lGameOver, true);
        _ui.continueBtnTimer = Make<Image>("Continue Timer", _ui.continueBtn.transform, true);
        _ui.gameOverTapToRestartText = Text("Tap To Restart", lGameOver, "TAP TO RESTART");
        _ui.restartTap = Make("Restart Tap", lGameOver, true);

        _ui.levelCompleteLevelText = Text("Level Completed", lComplete, "");
        _ui.nextLevelBackground = Make<Image>("Next Level Background", lComplete, true);
        _levelCompleteTap = Make("Level Complete Tap", lComplete, true);

        // The parameter controls sit under the popin's background, so they are active in hierarchy
        // only while that popin shows. Set, Switch and Screen's parameters line depend on that.
        Transform lParametersPanel = lParameters.background.transform;
        Make("Close Button", lParametersPanel, true);
        Make("Reset Button", lParametersPanel, true);
        _ui.sensivitySlider = Make<Slider>("Sensitivity", lParametersPanel, true);
        // Each listener looks up the singleton when it fires, not when it is added.
        _ui.sensivitySlider.onValueChanged.AddListener(_ => GameManager.instance.OnSensivityChange(_));
        _ui.volumeSlider = Make<Slider>("Volume", lParametersPanel, true);
        _ui.volumeSlider.onValueChanged.AddListener(_ => AudioManager.instance.ChangeVolume(_));
        _ui.muteMusicToggle = Make<Toggle>("Music", lParametersPanel, true);
        _ui.muteMusicToggle.onValueChanged.AddListener(_ => AudioManager.instance.ToggleMuteMusic(_));
        _ui.muteSfxToggle = Make<Toggle>("Effects", lParametersPanel, true);
        _ui.muteSfxToggle.onValueChanged.AddListener(_ => AudioManager.instance.ToggleMuteSFX(_));
        _ui.hapticFeedbackToggle = Make<Toggle>("Haptic Feedback", lParametersPanel, true);
        _ui.hapticFeedbackToggle.onValueChanged.AddListener(_ => GameManager.instance.OnToggleHapticFeedback(_));
        // Both the confirm and quit popins have a "Cancel Button", so the commands' Find paths
        // include the popin id.
        Make("Confirm Button", lConfirm.background.transform, true);
        Make("Cancel Button", lConfirm.background.transform, true);
        Make("Quit Button", lQuit.background.transform, true);
        Make("Cancel Button", lQuit.background.transform, true);
        Make("Close Button", lShop.background.transform, true);
        _ui.shopCoinsText = Text("Shop Coins", lShop.background.transform, "");
    }

    // A popin that scales in and out over a dimmed background, or that fades a full-screen image.
    private Popin MakePopin(string pId, bool pPanel)
    {
        Popin lPopin = Make<Popin>(pId, _canvas, true);
        lPopin.id = pId;
        lPopin.background = Make("Background", lPopin.transform, true);
        lPopin.animateOpen = true;
        lPopin.animateClose = true;
        // Panels dim the screen with a 60% black image on the popin itself and scale in from 0 to
        // 1 in 0.25 s. They close from 1 to 0 in 0.2 s. Other popins put an opaque black image on
        // their background.
        if (pPanel)
        {
            lPopin.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
            lPopin.bgFadeApparitionTime = 0.2f;
            lPopin.bgFadeDisparitionTime = 0.2f;
            lPopin.openAnim = Anim(AnimType.scale, 0.25f, Ease.OutBack, 1f, 0f);
            lPopin.closeAnim = Anim(AnimType.scale, 0.2f, Ease.InSine, 0f, 1f);
            // Unlike the open animation, the close one leaves useFromValue cleared.
            lPopin.closeAnim.useFromValue = false;
        }
        else
        {
            lPopin.background.AddComponent<Image>().color = new Color(0f, 0f, 0f);
        }
        return lPopin;
    }

    private static TextMeshProUGUI Text(string pName, Transform pParent, string pText, bool pActive = true)
    {
        TextMeshProUGUI lText = Make<TextMeshProUGUI>(pName, pParent, true);
        lText.text = pText;
        // Texts created with pActive false stay hidden until the game shows them.
        lText.gameObject.SetActive(pActive);
        return lText;
    }

    /// <summary>
    /// Searches every canvas descendant, inactive ones included, for the first whose path ends with
    /// pPath. "Title Screen/Parameters Button" matches "/Title Screen/Parameters Button". First
    /// throws when nothing matches.
    /// </summary>
    private GameObject Find(string pPath) => _canvas.GetComponentsInChildren<Transform>(true).First(t => Path(t).EndsWith(pPath)).gameObject;

    /// <summary>
    /// Recurses up to the canvas, adding "/name" per level, for example
    /// "/Popin_Quit/Background/Cancel Button". Only canvas descendants may be passed, since the
    /// recursion stops only at the canvas.
    /// </summary>
    private string Path(Transform pTransform) => pTransform == _canvas ? "" : Path(pTransform.parent) + "/" + pTransform.name;

    private void AddCommands()
    {
        // Each command gives null when done, so Command then runs one second of frames. Tap
        // refuses while its object is hidden, for example "play" once the title screen is gone.
        commands["play"] = a => Tap(_ui.titleScreen, () => GameManager.instance.OnPlay());
        // Defaults to 1. The float is cast to int, so "pass 2.7" passes 2.
        commands["pass"] = a => WithNumber("pass", a, 1, n => Act(() => LevelManager.instance.PatternPassed((int)n)));
        commands["hit"] = a => Hit();
        commands["unspawn"] = a => Act(LevelManager.instance.UnspawnCurrentPattern);
        commands["score"] = a => WithNumber("score", a, 1, n => Act(() => LevelManager.instance.IncreaseScore((int)n)));
        commands["coin"] = a => WithNumber("coin", a, 1, n => Act(() => LevelManager.instance.IncreaseCoins((int)n)));
        commands["perfect"] = a => Act(UIManager.instance.OnPerfect);
        commands["superjump"] = a => Act(() =>
        {
            CustomCamera.instance.SuperJumpFov();
            UIManager.instance.OnSuperJump();
        });
        commands["die"] = a => Act(GameManager.instance.OnGameover);
        commands["continue"] = a => Tap(_ui.continueBtn, UIManager.instance.OnBtnContinue);
        commands["finish"] = a => Act(GameManager.instance.OnLevelCompleted);
        // Taps the level complete tap when it shows, else the restart tap. When neither shows, Tap
        // refuses with the restart tap's name.
        commands["title"] = a => Tap(_levelCompleteTap.activeInHierarchy ? _levelCompleteTap : _ui.restartTap, GameManager.instance.OnTitle);
        commands["params"] = a => Tap(Find("Title Screen/Parameters Button"), UIManager.instance.OnBtnParameters);
        // No default, so "sensitivity" alone is refused with "sensitivity needs a number."
        commands["sensitivity"] = a => WithNumber("sensitivity", a, null, n => Set(_ui.sensivitySlider, n));
        commands["volume"] = a => WithNumber("volume", a, null, n => Set(_ui.volumeSlider, n));
        commands["music"] = a => Switch(_ui.muteMusicToggle, a);
        commands["sfx"] = a => Switch(_ui.muteSfxToggle, a);
        commands["haptic"] = a => Switch(_ui.hapticFeedbackToggle, a);
        commands["closeparams"] = a => Tap(Find("Popin_Parameters/Background/Close Button"), UIManager.instance.OnBtnCloseParameters);
        commands["reset"] = a => Tap(Find("Popin_Parameters/Background/Reset Button"), UIManager.instance.OnBtnResetProgress);
        commands["confirm"] = a => Tap(Find("Popin_ConfirmResetProgress/Background/Confirm Button"), GameManager.instance.ResetProgress);
        commands["cancel"] = a => Tap(Find("Popin_ConfirmResetProgress/Background/Cancel Button"), UIManager.instance.OnBtnCancelResetProgress);
        commands["shop"] = a => Tap(Find("Title Screen/Shop Button"), UIManager.instance.OnBtnShop);
        commands["closeshop"] = a => Tap(Find("Popin_Shop/Background/Close Button"), UIManager.instance.OnBtnCloseShop);
        // The key is held only for the first of the 60 frames that follow, since Run clears it
        // after each frame.
        commands["back"] = a => Act(() => PressForOneFrame(KeyCode.Escape));
        commands["quit"] = a => Tap(Find("Popin_Quit/Background/Quit Button"), UIManager.instance.OnBtnQuit);
        commands["cancelquit"] = a => Tap(Find("Popin_Quit/Background/Cancel Button"), UIManager.instance.OnBtnCancelQuit);
    }

    // The runner lands on its colour's platform in the nearest spawned pattern ahead.
    private string Hit()
    {
        // Takes the first spawned pattern in hierarchy order whose z exceeds the runner's by more
        // than -1, so a pattern up to one unit behind still counts.
        Pattern lPattern = Patterns().FirstOrDefault(p => p.spawned && p.transform.position.z > _player.transform.position.z - 1f);
        // Only a platform that is not deadly and matches the runner's current colour is taken.
        // Without one, the refusal below is given.
        Platform lPlatform = lPattern?.GetComponentsInChildren<Platform>().FirstOrDefault(p => !p.isDeadly && p.color == _player.color);
        return lPlatform == null ? "No spawned pattern ahead." : Act(() => lPlatform.UnSpawn());
    }

    private string Set(Slider pSlider, float pValue) => Tap(pSlider.gameObject, () => pSlider.value = pValue);

    /// <summary>
    /// Only "on" or "off" are taken. Otherwise the refusal uses the toggle's lower-cased name, for
    /// example "music needs on or off."
    /// </summary>
    private string Switch(Toggle pToggle, string pArgument) => pArgument == "on" || pArgument == "off" ? Tap(pToggle.gameObject, () => pToggle.isOn = pArgument == "on") : $"{pToggle.name.ToLower()} needs on or off.";

    /// <summary>
    /// Active patterns only, since inactive children are skipped.
    /// </summary>
    private IEnumerable<Pattern> Patterns() => _levelManager.patternsContainer.GetComponentsInChildren<Pattern>();

    /// <summary>
    /// Active texts only, keyed by object name. ToDictionary needs each such name once.
    /// </summary>
    private Dictionary<string, string> Texts() => _canvas.GetComponentsInChildren<TextMeshProUGUI>().ToDictionary(t => t.name, t => $"{t.name} \"{t.text}\"");

    /// <summary>
    /// "camera shake" means any tween running on the main camera's transform.
    /// </summary>
    private string[] Effects() => new[] { _camera.speedLinesFX.isPlaying ? "speed lines" : null, DOTween.IsTweening(_camera.mainCam.transform) ? "camera shake" : null,
        _camera.particleCam.gameObject.activeSelf && _camera.particleCam.GetComponentInChildren<ParticleSystem>().isPlaying ? "confetti" : null }.Where(e => e != null).ToArray();

    protected override void Watch()
    {
        // Effects are keyed and valued by their own name. TryAdd keeps the first value seen for a
        // key since the last Screen.
        foreach (KeyValuePair<string, string> lShown in Texts().Concat(Effects().ToDictionary(e => e)))
        {
            _seen.TryAdd(lShown.Key, lShown.Value);
        }
        _peakFov = System.Math.Max(_peakFov, _camera.mainCam.fieldOfView);
    }

    protected override string Screen()
    {
        List<string> lLines = new List<string>();
        Dictionary<string, string> lTexts = Texts();
        string[] lEffects = Effects();
        GameObject[] lScreens = { _ui.titleScreen, _ui.inGameScreen, _ui.gameOverScreen, _ui.levelCompleteScreen };
        // State, then the names of the active screens among the four.
        lLines.Add($"state: {_gameManager.gameState} | screens: {string.Join(", ", lScreens.Where(s => s.activeSelf).Select(s => s.name))}");
        lLines.Add("texts: " + string.Join(" | ", lTexts.Values));
        // Fill amounts print as percentages, so 0.5 gives "50%". The continue timer is added only
        // while the continue button shows.
        lLines.Add($"progress bar: {_ui.levelProgressionBarFill.fillAmount:0%} (cursor {_ui.levelProgressionBarCursor.sprite?.name})" + (_ui.continueBtn.activeInHierarchy ? $" | continue timer: {_ui.continueBtnTimer.fillAmount:0%}" : ""));
        lLines.Add(PopinStates(_popinManager.popins.Where(p => p.gameObject.activeSelf)));
        if (_ui.sensivitySlider.gameObject.activeInHierarchy)
        {
            lLines.Add($"parameters: sensitivity {_ui.sensivitySlider.value} | volume {_ui.volumeSlider.value} | music {On(_ui.muteMusicToggle)} | sfx {On(_ui.muteSfxToggle)} | haptic {On(_ui.hapticFeedbackToggle)}");
        }
        // The first source is read as the music and the second as the effects, so the audio
        // manager needs at least two.
        AudioSource[] lSources = _audioManager.GetComponentsInChildren<AudioSource>();
        lLines.Add($"music: {lSources[0].clip?.name} volume {lSources[0].volume:0.##}{(lSources[0].mute ? " muted" : "")}"
            + $" | effects: {string.Join(", ", lSources[1].oneShots)}{(lSources[1].mute ? " (muted)" : "")}"
            + $" | vibrations: {Handheld.vibrations - _vibrations}");
        // Cleared after printing, so each screen lists only the effects played since the previous
        // one.
        lSources[1].oneShots.Clear();
        _vibrations = Handheld.vibrations;
        lLines.Add($"runner: z {_player.transform.position.z:0.#} {_player.color}" + (_player.superJump ? " super jump" : ""));
        // The angle is 2·acos(w) in degrees, so w ≈ 0.7071 gives 90°. Min keeps w just above 1
        // from making Acos return NaN.
        lLines.Add("patterns: " + string.Join(" | ", Patterns().Select(p => $"z {p.transform.position.z:0} scale {p.transform.localScale.x:0.##} ["
            + string.Join(" ", p.GetComponentsInChildren<Platform>().Select(l => l.isDeadly ? (l.rotate ? $"death turned {System.Math.Acos(System.Math.Min(1f, l.transform.rotation.w)) * 360 / System.Math.PI:0}°" : "death") : l.color.ToString())) + "]"))
            + (_levelManager.levelContainer.GetComponentsInChildren<Transform>().Any(t => t.name == "Level End") ? " | level end" : ""));
        lLines.Add($"cylinders z: {string.Join(" ", _levelManager.mainCylinderContainer.GetComponentsInChildren<MeshRenderer>().Select(c => c.transform.position.z))}");
        // A peak is added only when it is more than 0.5 above the current field of view.
        lLines.Add($"camera: z {_camera.mainCam.transform.position.z:0.#} fov {_camera.mainCam.fieldOfView:0.#}{(_peakFov > _camera.mainCam.fieldOfView + 0.5f ? $" (peak {_peakFov:0.#})" : "")} {string.Join(", ", lEffects)}");
        // Anything Watch saw that is neither an active text nor a playing effect now. For example,
        // "Perfect" shown and hidden within the second appears as shown for a moment: Perfect
        // "PERFECT".
        string[] lGone = _seen.Keys.Except(lTexts.Keys).Except(lEffects).Select(k => _seen[k]).ToArray();
        if (lGone.Length > 0)
        {
            lLines.Add("shown for a moment: " + string.Join(" | ", lGone));
        }
        // Both are reset so the next screen reports only its own frames.
        _seen.Clear();
        _peakFov = 0f;
        return string.Join("\n", lLines);
    }

    private static string On(Toggle pToggle) => pToggle.isOn ? "on" : "off";
}

/*
 * Builds a level as a row of patterns along world Z and streams it in as the player moves. Awake
 * gathers the cylinder and prop children and reads the level-design JSON. Start subscribes to
 * GameManager events, restores saved score, best score, coins and level from PlayerPrefs, and
 * builds the first level. CreateLevel picks a difficulty and draws one random pattern and colour
 * per slot. SpawnPattern then instantiates those slots one at a time, ending with a level-end
 * object. During play, Update recycles cylinders behind the camera, spawns ahead of the player and
 * reports progress, and Reset tears everything down and rebuilds.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    #region Structs
    [System.Serializable]
    private struct LevelDesign
    {
        /// <summary>
        /// Each entry maps a starting level to a difficulty; CreateLevel keeps the last entry whose
        /// level is at or below the current level, so entries are expected in ascending level
        /// order.
        /// </summary>
        public LevelDesignValues[] levelDesignValues;
    }
    [System.Serializable]
    private struct LevelDesignValues
    {
        public int difficulty;
        public int level;
    }

    /// <summary>
    /// Groups pattern prefabs by difficulty; every group at or below the current difficulty is
    /// pooled together when a level is built.
    /// </summary>
    [System.Serializable]
    public struct Patterns
    {
        public int difficulty;
        public List<Pattern> patterns;
    }
    #endregion

    #region Data
    /// <summary>
    /// PlayerPrefs keys: level and coins are saved on level completion, best score when beaten, and
    /// score only when returning to the title after a completed level.
    /// </summary>
    private const string SCORE_PLAYERPREF = "Score";
    private const string BEST_SCORE_PLAYERPREF = "Best_Score";
    private const string LEVEL_PLAYERPREF = "Level";
    private const string COINS_PLAYERPREF = "Coins";

    /// <summary>
    /// Set by CreateLevel; if no design entry matches the level, the previous value is kept.
    /// </summary>
    private int _difficulty;

    private int _score;
    private int _bestScore;
    private int _level;
    private int _coins;
   

    /// <summary>
    /// Fraction of the level covered, recomputed every in-game frame.
    /// </summary>
    private float _levelProgression;

    /// <summary>
    /// Set by the game-over and level-completed events and consumed by OnTitle to decide whether
    /// the score is wiped or kept.
    /// </summary>
    private bool _gameOver;
    private bool _levelCompleted;

    /// <summary>
    /// World-space Z length of the first cylinder, used both to lay cylinders end to end and as the
    /// wrap distance.
    /// </summary>
    private float _mainCylinderSizeZ;

    /// <summary>
    /// Index of the pattern the player is currently at, advanced by PatternPassed; it indexes
    /// _spawnedPatterns and _randomGeneratedColors alike.
    /// </summary>
    private int _currentPatternIndex;
    /// <summary>
    /// Next slot to spawn; it counts patterns plus the level end, so it reaches
    /// _levelPatterns.Count + 1 once the level end is placed.
    /// </summary>
    private int _currentSpawnedPatternIndex;

    private GameObject _spawnedLevelEnd;
    #endregion

    #region References
    /// <summary>
    /// Cylinders and props are paired by index, so the props container needs at least as many
    /// children as the cylinder container.
    /// </summary>
    private List<Transform> _mainCylinders = new List<Transform>();
    private List<Transform> _props = new List<Transform>();

    /// <summary>
    /// Instances are stored in spawn order, so index i matches _levelPatterns[i] and
    /// _randomGeneratedColors[i].
    /// </summary>
    private List<Pattern> _spawnedPatterns = new List<Pattern>();
    private List<Pattern> _levelPatterns = new List<Pattern>();

    private LevelDesign _levelDesign;

    private List<GameColor> _randomGeneratedColors = new List<GameColor>();
    #endregion

    #region Outlets
    public List<Patterns> patternPrefabs = new List<Patterns>();
    public List<GameColor> gameColors = new List<GameColor>();

    /// <summary>
    /// Level 1 gets this many patterns and each further level adds one.
    /// </summary>
    public int minPatternInALevel;
    /// <summary>
    /// Spawned up front; HandlePatternSpawn then keeps this many slots ahead of the player.
    /// </summary>
    public int startingPatternNum;
    public float distanceBetweenPatterns;

    public GameObject levelEnd;

    public Transform levelContainer;
    public Transform patternsContainer;
    public Transform mainCylinderContainer;
    public Transform propsContainer;
    #endregion

    #region Properties
    public int difficulty => _difficulty;
    public int level => _level;
    public float levelProgression => _levelProgression;
    #endregion

    #region Singleton
    private static LevelManager _instance;
    public static LevelManager instance => _instance;
    /// <summary>
    /// The first instance registers itself; any later one destroys its own GameObject.
    /// </summary>
    private void InitSingleton()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            _instance = this;
        }
    }
    #endregion

    #region Main Methods
    private void Awake()
    {
        InitSingleton();

        for (int i = 0; i < mainCylinderContainer.childCount; i++)
        {
            _mainCylinders.Add(mainCylinderContainer.GetChild(i));
        }

        for (int i = 0; i < propsContainer.childCount; i++)
        {
            _props.Add(propsContainer.GetChild(i));
        }

        // Requires at least one cylinder child with a MeshRenderer; world bounds include the
        // object's scale.
        _mainCylinderSizeZ = _mainCylinders[0].GetComponent<MeshRenderer>().bounds.size.z;

        GenerateLevelDesignFromJson();
    }

    private void GenerateLevelDesignFromJson()
    {
        // Loads the TextAsset at Resources "Level Design/LD"; JsonUtility fills LevelDesign, so
        // the JSON must use the field name levelDesignValues.
        string ldJson = Resources.Load<TextAsset>("Level Design/LD").ToString();
        _levelDesign = JsonUtility.FromJson<LevelDesign>(ldJson);
    }

    void Start()
    {
        GameManager.instance.onTitle += OnTitle;
        GameManager.instance.onPlay += OnPlay;
        GameManager.instance.onGameover += OnGameover;
        GameManager.instance.onContinue += OnContinue;
        GameManager.instance.onlevelCompleted += OnLevelCompleted;
        // Reset runs on this event, which rebuilds the level from the current _level.
        GameManager.instance.onReset += Reset;
        GameManager.instance.onResetProgress += ResetProgress;

        if (PlayerPrefs.HasKey(SCORE_PLAYERPREF))
        {
            _score = PlayerPrefs.GetInt(SCORE_PLAYERPREF);
            UIManager.instance.UpdateScore(_score);
        }

        if (PlayerPrefs.HasKey(BEST_SCORE_PLAYERPREF))
        {
            _bestScore = PlayerPrefs.GetInt(BEST_SCORE_PLAYERPREF);
            UIManager.instance.UpdateBestScore(_bestScore);
        }

        if (PlayerPrefs.HasKey(COINS_PLAYERPREF))
        {
            _coins = PlayerPrefs.GetInt(COINS_PLAYERPREF);
            UIManager.instance.UpdateCoins(_coins);
        }

        // A new player starts at level 1.
        _level = PlayerPrefs.HasKey(LEVEL_PLAYERPREF) ? PlayerPrefs.GetInt(LEVEL_PLAYERPREF) : 1;

        UIManager.instance.UpdateLevel(_level);
        // InitLevel reads _level, so the saved level has to be loaded first.
        InitLevel();
    }


    private void OnTitle()
    {
        UIManager.instance.UpdateLevel(_level);
        // After a game over the score is wiped; after a completed level it is kept and saved so it
        // carries into the next level.
        if (_gameOver)
        {
            _gameOver = false;
            _score = 0;
            UIManager.instance.UpdateScore(_score);
            return;
        }
        else if (_levelCompleted)
        {
            _levelCompleted = false;
            PlayerPrefs.SetInt(SCORE_PLAYERPREF, _score);
            return;
        }

    }

    private void OnPlay()
    {
        UIManager.instance.UpdateBestScore(_bestScore);
    }

    private void OnGameover()
    {
        _gameOver = true;
        CheckBestScore();
    }

    /// <summary>
    /// Clears the flag so a later return to the title does not wipe the score.
    /// </summary>
    private void OnContinue()
    {
        _gameOver = false;
    }

    private void OnLevelCompleted()
    {
        _levelCompleted = true;
        // The next Reset builds the new level with one more pattern and possibly a higher
        // difficulty.
        _level++;
        UIManager.instance.UpdateLevelProgressionBar(1);
        PlayerPrefs.SetInt(LEVEL_PLAYERPREF, _level);
        PlayerPrefs.SetInt(COINS_PLAYERPREF, _coins);
        CheckBestScore();
    }

    void InitLevel()
    {
        // Lays cylinders end to end from the origin; with a length of 20, three cylinders sit at z
        // = 0, 20 and 40.
        for (int i = 0; i < mainCylinderContainer.childCount; i++)
        {
            _mainCylinders[i].position = Vector3.forward * (_mainCylinderSizeZ * i);
            _props[i].position = Vector3.forward * (_mainCylinderSizeZ * i);
        }

        // Must run before SpawnPattern, which reads the pattern and colour lists it fills.
        CreateLevel();

        for (int i = 0; i < startingPatternNum; i++)
        {
            SpawnPattern();
        }
    }
    #endregion

    #region Level
    void CreateLevel()
    {
        // For example, a minimum of 5 at level 3 gives 7 patterns.
        int patternNum = minPatternInALevel + _level - 1;

        // All entries are scanned and later matches overwrite earlier ones: with entries (level 1,
        // difficulty 1) and (level 5, difficulty 2), level 7 gets difficulty 2.
        for (int i = 0; i < _levelDesign.levelDesignValues.Length; i++)
        {
            if (_level >= _levelDesign.levelDesignValues[i].level)
            {
                _difficulty = _levelDesign.levelDesignValues[i].difficulty;
            }
        }

        // The pool must hold at least one pattern, since an empty pool makes the index below point
        // past the end.
        List<Pattern> generatedPatterns = new List<Pattern>();
        //Generate Patterns
        for (int i = 0; i < patternPrefabs.Count; i++)
        {
            if (patternPrefabs[i].difficulty <= _difficulty)
            {
                generatedPatterns.AddRange(patternPrefabs[i].patterns);
            }
        }

        //Use generated pattern to create level
        for (int i = 0; i < patternNum; i++)
        {
            int gameColorIndex = Random.Range(0, gameColors.Count);
            _randomGeneratedColors.Add(gameColors[gameColorIndex]);

            int generatedPatternIndex = Random.Range(0, generatedPatterns.Count);
            _levelPatterns.Add(generatedPatterns[generatedPatternIndex]);
        }

        // The player starts in the first pattern's colour, so patternNum must be at least 1.
        Player.instance.ChangeColor(_randomGeneratedColors[0]);
    }

    private void Update()
    {
        if (GameManager.instance.gameState != GameState.InGame) return;
        HandleCylinderClipping();
        HandlePatternSpawn();
        HandleLevelProgression();
    }

    void HandleCylinderClipping()
    {
        for (int i = 0; i < _mainCylinders.Count; i++)
        {
            // Viewport z is the distance in front of the camera. Once a cylinder's centre is over
            // half a length behind it, the cylinder jumps to the front of the chain: with three
            // 20-unit cylinders, the one at 0 moves to 60.
            if (Camera.main.WorldToViewportPoint(_mainCylinders[i].position).z <= -_mainCylinderSizeZ * 0.5f)
            {
                _mainCylinders[i].position += Vector3.forward * (_mainCylinderSizeZ * _mainCylinders.Count);
                // The paired prop moves the same distance as its cylinder when both containers
                // have the same child count.
                _props[i].position += Vector3.forward * (_mainCylinderSizeZ * _props.Count);
            }
        }
    }

    void HandlePatternSpawn()
    {
        // Slot n spawns once player z + d/2 >= d * (n - (s - 1)). With d = 10 and s = 3, slot 3
        // spawns when the player reaches z = 5. At most one slot spawns per frame.
        if (Player.instance.transform.position.z + (distanceBetweenPatterns * 0.5f) >= (distanceBetweenPatterns * (_currentSpawnedPatternIndex - (startingPatternNum - 1))))
        {
            SpawnPattern();
        }
    }

    void HandleLevelProgression()
    {
        // The level end sits at d * (count + 1), so the value reaches 1 there, measured from z =
        // 0.
        _levelProgression = Player.instance.transform.position.z / (distanceBetweenPatterns * (_levelPatterns.Count + 1));
        UIManager.instance.UpdateLevelProgressionBar(_levelProgression);
    }
    private void SpawnPattern()
    {
        // Once the level end has been placed, further calls do nothing.
        if (_currentSpawnedPatternIndex > _levelPatterns.Count)
        {
            return;
        }

        // The level end goes one spacing beyond the last pattern and 0.25 up, so at least one
        // pattern must already be spawned.
        if (_currentSpawnedPatternIndex == _levelPatterns.Count)
        {
            _spawnedLevelEnd = Instantiate(levelEnd);
            _spawnedLevelEnd.transform.parent = levelContainer;
            _spawnedLevelEnd.transform.position = Vector3.forward * distanceBetweenPatterns + Vector3.up * 0.25f;
            _spawnedLevelEnd.transform.position += _spawnedPatterns[_spawnedPatterns.Count - 1].transform.position;
        }

        else
        {
            Pattern newPattern = Instantiate(_levelPatterns[_currentSpawnedPatternIndex]);
            Transform newPatternTransform = newPattern.transform;
            newPatternTransform.parent = patternsContainer;
            // Gives each pattern a random roll about its own forward axis; scale starts at zero
            // before Spawn is called.
            newPatternTransform.rotation = Quaternion.AngleAxis(Random.Range(0f, 360f), newPatternTransform.forward);
            newPatternTransform.localScale = Vector3.zero;
            // The first pattern lands at z = d and each next one at the previous position plus d.
            newPatternTransform.position = Vector3.forward * distanceBetweenPatterns;
            if (_spawnedPatterns.Count >= 1)
            {
                newPatternTransform.position += _spawnedPatterns[_spawnedPatterns.Count - 1].transform.position;
            }
            newPattern.SetColor(_randomGeneratedColors[_currentSpawnedPatternIndex]);
            newPattern.Spawn();
            _spawnedPatterns.Add(newPattern);
        }
        _currentSpawnedPatternIndex++;
    }

    public void UnspawnCurrentPattern()
    {
        _spawnedPatterns[_currentPatternIndex].UnSpawn(false);
    }

    private void CheckBestScore()
    {
        if (_score > _bestScore)
        {
            _bestScore = _score;
            PlayerPrefs.SetInt(BEST_SCORE_PLAYERPREF, _bestScore);
            UIManager.instance.UpdateBestScore(_bestScore);
        }
    }

    /// <summary>
    /// Moves the current index forward and recolours the player; past the last colour, the player
    /// keeps its colour.
    /// </summary>
    public void PatternPassed(int pNumOfPatternPassed = 1)
    {
        _currentPatternIndex += pNumOfPatternPassed;
        if (_currentPatternIndex < _randomGeneratedColors.Count)
        {
            Player.instance.ChangeColor(_randomGeneratedColors[_currentPatternIndex]);
        }

        if (pNumOfPatternPassed > 1)
        {
            // Unspawns only the patterns jumped over: from old index 2, passing 3 gives index 5
            // and unspawns 3 and 4.
            for (int i = 1 + (_currentPatternIndex - pNumOfPatternPassed); i < _currentPatternIndex; i++)
            {
                if (i < _spawnedPatterns.Count)
                {
                    _spawnedPatterns[i].UnSpawn(false);
                }
            }

            if (_currentPatternIndex < _levelPatterns.Count)
            {
                // Highlights the pattern the player landed on, if it is still inside the level.
                _spawnedPatterns[_currentPatternIndex].FlashCorrectPlatform();
            }

        }
    }

    public void IncreaseScore(int pMultiplier = 1)
    {
        // Points scale with level: at level 4 with multiplier 2, the score rises by 8.
        _score += _level * pMultiplier;
        UIManager.instance.AnimateScoreIncrease(_level * pMultiplier);
        UIManager.instance.UpdateScore(_score);
    }

    public void IncreaseCoins(int pAmount = 1)
    {
        // Coins are only written to PlayerPrefs on level completion.
        _coins += pAmount;
        UIManager.instance.UpdateCoins(_coins);
    }

    /// <summary>
    /// Destroys every spawned object, clears all per-level lists and counters, then rebuilds with
    /// the current _level.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < _spawnedPatterns.Count; i++)
        {
            Destroy(_spawnedPatterns[i].gameObject);
        }
        if (_spawnedLevelEnd)
        {
            Destroy(_spawnedLevelEnd.gameObject);
        }
        _spawnedPatterns.Clear();
        _levelPatterns.Clear();
        _randomGeneratedColors.Clear();
        _currentSpawnedPatternIndex = 0;
        _currentPatternIndex = 0;
        InitLevel();
    }

    /// <summary>
    /// Deletes all four saved keys and zeroes the values and UI without rebuilding the level;
    /// _difficulty stays 1 until the next CreateLevel.
    /// </summary>
    private void ResetProgress()
    {
        if (PlayerPrefs.HasKey(SCORE_PLAYERPREF))
        {
            PlayerPrefs.DeleteKey(SCORE_PLAYERPREF);
        }
        _score = 0;
        UIManager.instance.UpdateScore(_score);
        if (PlayerPrefs.HasKey(BEST_SCORE_PLAYERPREF))
        {
            PlayerPrefs.DeleteKey(BEST_SCORE_PLAYERPREF);
        }
        _bestScore = 0;
        UIManager.instance.UpdateBestScore(_bestScore);
        
        if (PlayerPrefs.HasKey(COINS_PLAYERPREF))
        {
            PlayerPrefs.DeleteKey(COINS_PLAYERPREF);
        }
        _coins = 0;
        UIManager.instance.UpdateCoins(_coins);

        if (PlayerPrefs.HasKey(LEVEL_PLAYERPREF))
        {
            PlayerPrefs.DeleteKey(LEVEL_PLAYERPREF);
        }
        _level = 1;
        UIManager.instance.UpdateLevel(_level);

        _difficulty = 1;
    }

    /// <summary>
    /// Clears the static reference only if it points to this object, so destroying a duplicate
    /// leaves the registered instance intact.
    /// </summary>
    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
    #endregion
}

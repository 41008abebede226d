/*
 * Moves the runner forward along z at speed units per second, only while the game state is InGame.
 * ChangeColor sets its colour, material and the UIManager's cursor together. One instance is kept,
 * and a later one destroys its own object. Start subscribes to GameManager's onPreContinue and
 * onReset: both clear superJump, and reset also returns the runner to its position at Awake.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    #region Data
    private Transform _transform;
    private MeshRenderer _mr;
    private Vector3 _basePos;
    private ColorType _color;
    #endregion

    #region Outlets
    public float speed;
    public float superJumpDuration;
    public bool superJump;
    #endregion

    #region Properties
    public ColorType color => _color;
    #endregion

    #region Singleton
    private static Player _instance;
    public static Player instance => _instance;
    private void InitSingleton()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }
    #endregion

    #region Main Methods
    private void Awake()
    {
        InitSingleton();

        _transform = transform;
        _mr = GetComponent<MeshRenderer>();
        _basePos = _transform.position;
    }

    private void Start()
    {
        GameManager.instance.onPreContinue += OnPreContinue;
        GameManager.instance.onReset += Reset;
    }

    private void Update()
    {
        if (GameManager.instance.gameState != GameState.InGame) return;
        // At speed 10 and a 1/60 s frame, each step moves 1/6 unit.
        _transform.position += Vector3.forward * (speed * Time.deltaTime);
    }

    public void ChangeColor(GameColor pGameColor)
    {
        _color = pGameColor.colorType;
        _mr.material = pGameColor.material;
        UIManager.instance.UpdateLevelProgressionCursorColor(pGameColor);
    }

    private void OnPreContinue()
    {
        superJump = false;
    }

    private void Reset()
    {
        superJump = false;
        _transform.position = _basePos;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
    #endregion
}

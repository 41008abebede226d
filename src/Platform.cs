/*
 * A single platform inside a Pattern. A colour platform takes its colour type and material from a
 * GameColor and can flash white. A platform on the "Death" layer ignores colour changes. A
 * platform with rotate set spins while the game is InGame, until it shrinks itself in UnSpawn.
 */
using DG.Tweening;
using UnityEngine;

public class Platform : MonoBehaviour
{
    public bool rotate;
    
    private MeshRenderer _mr;
    private bool _destroyed;
    private Color _baseColor;

    private Transform _transform;

    private Pattern _currentPattern;

    private bool _isDeadly;
    private ColorType _color;

    /// <summary>
    /// Read from the layer each time rather than from _isDeadly, so it gives the right answer even
    /// before this platform's Awake has run.
    /// </summary>
    public bool isDeadly => LayerMask.NameToLayer("Death") == gameObject.layer;
    public ColorType color => _color;

    private void Awake()
    {
        _transform = transform;
        _mr = GetComponent<MeshRenderer>();
        _isDeadly = LayerMask.NameToLayer("Death") == _transform.gameObject.layer;
        Init();
    }

    private void Init()
    {
        // The parent must have a Pattern; UnSpawn(false) relies on it.
        _currentPattern = _transform.parent.GetComponent<Pattern>();
    }

    private void Update()
    {
        if (rotate && !_destroyed && GameManager.instance.gameState == GameState.InGame)
        {
            // Spins at 50 degrees per second about the platform's own forward axis.
            _transform.Rotate(_transform.forward, 50f * Time.deltaTime);
        }
    }

    public void ChangeColor(GameColor pGameColor)
    {
        if (_isDeadly)
        {
            return;
        }
        
        _color = pGameColor.colorType;
        _mr.material = pGameColor.material;
        _baseColor = _mr.material.color;
    }

    /// <summary>
    /// With the defaults, 5 yoyo loops of 0.25 s run white, back, white, back, white, so the colour
    /// ends at white. OnComplete puts back the colour saved in ChangeColor.
    /// </summary>
    public void Flash(float pFlashDuration = 0.25f, int pLoops = 5)
    {
        _mr.material
            .DOColor(Color.white, pFlashDuration)
            .SetLoops(pLoops, LoopType.Yoyo)
            .OnComplete(() => {
                _mr.material.color = _baseColor;
        });
    }

    public void UnSpawn(bool pSelf = false)
    {
        // Unspawns the whole pattern as a correct hit. The pattern then calls UnSpawn(true) on its
        // rotating deadly platform, so this does not loop back.
        if (!pSelf)
        {
            _currentPattern.UnSpawn(true);
        }
        else
        {
            if (rotate)
            {
                _destroyed = true;
            }
            
            _transform.DOScale(1.25f, 0.1f).SetEase(Ease.OutSine);
            _transform.DOScale(0f, 0.3f).SetEase(Ease.InSine).SetDelay(0.1f);
        }
    }
}

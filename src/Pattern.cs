/*
 * Treats its direct child platforms as one spawnable group. Awake splits the children into colour
 * platforms and a rotating deadly platform. SetColor gives one random colour platform the
 * requested colour and every other colour platform a distinct remaining colour. Spawn and UnSpawn
 * scale the whole group in or out with DOTween, and UnSpawn also shrinks the rotating deadly
 * platform. Once the shrink finishes, the pattern's GameObject is deactivated rather than
 * destroyed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class Pattern : MonoBehaviour
{
    private Transform _transform;
    private List<Platform> _colorPlatforms = new List<Platform>();
    private Platform _deadlyRotatePlatform;
    private bool _spawned;

    public bool spawned => _spawned;

    private void Awake()
    {
        _transform = transform;
        Init();
    }

    /// <summary>
    /// Every direct child must carry a Platform, or GetComponent returns null and the isDeadly read
    /// throws. If several children are both deadly and rotating, the last one wins. Deadly children
    /// that do not rotate are kept in neither list.
    /// </summary>
    private void Init()
    {
        for (int i = 0; i < _transform.childCount; i++)
        {
            Platform lPlatformScript = _transform.GetChild(i).GetComponent<Platform>();

            if (!lPlatformScript.isDeadly)
            {
                _colorPlatforms.Add(lPlatformScript);
            }
            else if (lPlatformScript.rotate)
            {
                _deadlyRotatePlatform = lPlatformScript;
            }
        }
    }

    /// <summary>
    /// For example, with 4 game colours and 3 colour platforms: one random platform gets
    /// pGameColor, and each of the other two draws from the remaining 3, removing its pick so no
    /// colour repeats. There must be at least as many game colours as colour platforms; otherwise
    /// the list empties and indexing throws.
    /// </summary>
    public void SetColor(GameColor pGameColor)
    {
        List<GameColor> lList = new List<GameColor>(LevelManager.instance.gameColors);
        int lIndex = Random.Range(0, _colorPlatforms.Count);
        _colorPlatforms[lIndex].ChangeColor(pGameColor);
        lList.Remove(pGameColor);

        for (int i = 0; i < _colorPlatforms.Count; i++)
        {
            if (i == lIndex)
            {
                continue;
            }

            int lRandom = Random.Range(0, lList.Count);
            
            _colorPlatforms[i].ChangeColor(lList[lRandom]);
            lList.Remove(lList[lRandom]);
        }
    }
    
    public void FlashCorrectPlatform()
    {
        for (int i = 0; i < _colorPlatforms.Count; i++)
        {
            // Compares ColorType values, so every platform matching the player's colour flashes,
            // not only the one chosen in SetColor.
            if (_colorPlatforms[i].color == Player.instance.color)
            {
                _colorPlatforms[i].Flash(0.25f, 5);
            }
        }
    }

    public void Spawn()
    {
        _spawned = true;
        _transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
    }

    public void UnSpawn(bool pCorrect = false)
    {
        // Cleared at once, before the tween runs, so spawned already reads false during the
        // shrink.
        _spawned = false;
        
        if (_deadlyRotatePlatform)
        {
            _deadlyRotatePlatform.UnSpawn(true);
        }
        
        // A correct exit pops to 1.25 in 0.1 s and then shrinks over 0.3 s after a 0.1 s delay.
        // Both branches end after 0.4 s in Dispose.
        if (pCorrect)
        {
            _transform.DOScale(1.25f, 0.1f).SetEase(Ease.OutSine);
            _transform.DOScale(0f, 0.3f).SetEase(Ease.InSine).SetDelay(0.1f).OnComplete(Dispose);
        }
        else
        { 
            _transform.DOScale(0f, 0.4f).SetEase(Ease.InCubic).OnComplete(Dispose);
        }
    }

    private void Dispose()
    {
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (_deadlyRotatePlatform)
        {
            Destroy(_deadlyRotatePlatform.gameObject);
        }
    }
}

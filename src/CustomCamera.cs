/*
 * Camera rig singleton that follows the runner's target along z while the game state is InGame.
 * Awake records the rig's start position, the main camera's start rotation and the speed-line
 * offset, and it reads `Player.instance`, so the player singleton must already exist. SuperJumpFov
 * briefly widens the field of view, plays the speed lines and shakes the camera. The GameManager
 * events show confetti on level completion and put everything back on reset.
 */
using DG.Tweening;
using UnityEngine;

public class CustomCamera : MonoBehaviour {
    private Transform _transform;
    private Vector3 _basePos;
    private Quaternion _baseRotation;
    private ParticleSystem _confettiFX;
    private Transform _speedLinesFXTransform;
    private float _speedLinesFXOffsetZ;
    public Camera mainCam, particleCam;
    public Transform target;
    public ParticleSystem speedLinesFX;

    private static CustomCamera _instance;
    public static CustomCamera instance {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// The first instance becomes the shared one; any later instance destroys its own GameObject.
    /// </summary>
    private void InitSingleton() {
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    #region USUAL METHODS

    void Awake() {
        InitSingleton();

        _transform = transform;
        _basePos = _transform.position;
        _baseRotation = mainCam.transform.rotation;

        _confettiFX = particleCam.GetComponentInChildren<ParticleSystem>();

        _speedLinesFXTransform = speedLinesFX.transform;
        // This z gap is applied again every LateUpdate, so the speed lines stay the same distance
        // from the rig.
        _speedLinesFXOffsetZ = _speedLinesFXTransform.position.z - _transform.position.z;

        particleCam.gameObject.SetActive(false);

        ParticleSystem.MainModule speedLinesFXMain = speedLinesFX.main;
        // The speed lines emit for half of the super-jump duration.
        speedLinesFXMain.duration = Player.instance.superJumpDuration * 0.5f;
    }

    void Start() {
        GameManager.instance.onlevelCompleted += LevelComplete;
        GameManager.instance.onReset += Reset;
    }

    void LateUpdate() {
        if (GameManager.instance.gameState != GameState.InGame) {
            return;
        }

        if (Player.instance.superJump) {
            // During a super jump the rig rises and drops back as the target climbs: with the
            // target at z 50 and y 10, the forward offset is 50 − 1 = 49 and the rise is 3.
            _transform.position = _basePos + Vector3.forward * (target.position.z - target.position.y * 0.1f) + Vector3.up * target.position.y * 0.3f;
        }
        else {
            _transform.position = _basePos + Vector3.forward * target.position.z;
        }

        _speedLinesFXTransform.localPosition = Vector3.forward * (_transform.position.z + _speedLinesFXOffsetZ);
    }

    #endregion USUAL METHODS

    public void SuperJumpFov() {
        speedLinesFX.Play();

        // Both tweens read the field of view at call time. The first widens it by 25 over 30% of
        // the jump, and the second returns it to the original value over 70%, starting after 0.2
        // s, so the two overlap.
        mainCam.DOFieldOfView(mainCam.fieldOfView + 25f, Player.instance.superJumpDuration * 0.3f);
        mainCam.DOFieldOfView(mainCam.fieldOfView, Player.instance.superJumpDuration * 0.7f).SetDelay(0.2f);

        Shake(Player.instance.superJumpDuration * 0.5f, Vector3.one * 1.5f, 20);
    }

    public void Shake(float pDuration, Vector3 pStrength, int pVibrato, bool pFadeOut = true, int pLoop = 0) {
        // OnComplete snaps the camera back to the rotation recorded in Awake, so the shake leaves
        // no tilt behind.
        mainCam.transform.DOShakeRotation(pDuration, pStrength, pVibrato, 90f, pFadeOut).SetLoops(pLoop).OnComplete(() => {
            mainCam.transform.rotation = _baseRotation;
        });
    }

    #region EVENTS HANDLER

    private void LevelComplete() {
        particleCam.gameObject.SetActive(true);
        _confettiFX.Play();
    }

    private void Reset() {
        // Finishes any camera-transform tweens at their end values before removing them, so the
        // shake does not keep running into the next attempt.
        if (DOTween.IsTweening(mainCam.transform)) {
            mainCam.transform.DOComplete();
            mainCam.transform.DOKill();
        }

        _confettiFX.Stop();
        _confettiFX.Clear();
        particleCam.gameObject.SetActive(false);

        _transform.position = _basePos;
    }

    private void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }
    #endregion
}

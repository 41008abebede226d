/*
 * Keeps a single instance that holds every registered popin, lets callers open, close or fetch a
 * popin by id, and remembers the last popin opened. Popins add themselves to the list in their
 * Start and remove themselves in OnDestroy, and Popin.Open sets currentPopin. In Awake, a
 * duplicate manager destroys its own object and stops. The first manager can load the "Unity
 * Popins" scene additively and, if persistent, either moves into that scene once it has loaded or
 * marks itself to survive scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopinManager : MonoBehaviour {

    // SCENE
    [Tooltip("If true, loads the scenes with all the popins that are persistant between scenes.")]
    public bool loadPopins;

    [Tooltip("If true, places this GameObject in a persistant scene in order to access it between scenes. Don't check if you only have one scene or if this scene is already persistant.")]
    public bool isPersistant;


    /*******/
    /* REF */
    /*******/
    Popin _currentPopin;
    static PopinManager _instance;
    List<Popin> _popins = new List<Popin>();

    /// <summary>
    /// Counts popins that are opening or opened; a popin in an animated close still counts until
    /// its close animation ends.
    /// </summary>
    public int openedPopins {
        get {
            int openedCount = 0;
            for (int i = 0; i < _popins.Count; i++) {
                if (_popins[i].isOpened || _popins[i].isOpening) {
                    openedCount++;
                }
            }
            return openedCount;
        }
    }

    public List<Popin> popins {
        get {
            return _popins;
        }
    }

    public Popin currentPopin {
        get {
            return _currentPopin;
        }
        set {
            _currentPopin = value;
        }
    }

	public static PopinManager instance {
		get {
			return _instance;
		}
	}

	void InitSingleton() {
		if (_instance != null) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
	}


	/* INITS */

	void Awake() {
		InitSingleton();
		// Destroy takes effect only at the end of the frame, so a duplicate must return here to
		// skip the rest of Awake.
		if (_instance != this) {
			return;
		}

		if (loadPopins) {
			Load();
        }

		if (isPersistant) {
			if (loadPopins) {
				SceneManager.sceneLoaded += MoveToPopinsScene;
			} else {
				DontDestroyOnLoad(gameObject);
            }
		}
	}

	public void Load() {
		SceneManager.LoadScene("Unity Popins", LoadSceneMode.Additive);
	}

	// The additive load ends in a later frame: the move waits for it.
	void MoveToPopinsScene(Scene pScene, LoadSceneMode pMode) {
		if (pScene.name == "Unity Popins") {
			SceneManager.sceneLoaded -= MoveToPopinsScene;
			SceneManager.MoveGameObjectToScene(gameObject, pScene);
		}
	}

	/* METHODS */
	public Popin GetPopinByID(string pId) {
		// Linear search that returns the first popin whose id matches; with duplicate ids, the
		// later popins cannot be reached by id.
		for (int i = 0; i < popins.Count; i++) {
			if (popins[i].id == pId) {
				return popins[i];
			}
		}

		Debug.LogError(string.Format("The id \"{0}\" could not be found, the popin doesn't exists.", pId));
		return null;
	}

	public void Open(string pId) {
		for (int i = 0; i < popins.Count; i++) {
			if (popins[i].id == pId) {
				popins[i].Open();
				return;
			}
		}

		Debug.LogError(string.Format("The id \"{0}\" could not be found, the popin doesn't exists.", pId));
	}

	public void Close(string pId) {
		for (int i = 0; i < popins.Count; i++) {
			if (popins[i].id == pId) {
				popins[i].Close();
				return;
			}
		}

		Debug.LogError(string.Format("The id \"{0}\" could not be found, the popin doesn't exists.", pId));
	}

	public void ReOpen() {
		if (_currentPopin == null) {
			return;
        }

		// An exact type match, so classes derived from these two take the plain Open path;
		// multi-step popins step back one part and reopen.
		if (typeof(Popin_Multi) == _currentPopin.GetType() || typeof(Popin_Wait_Multi) == _currentPopin.GetType()) {
			_currentPopin.GoToPreviousStep();
		} else {
			_currentPopin.Open();
        }
	}
}

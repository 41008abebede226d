// What both example scenes share: building objects under an inactive root, activating it as a scene
// load does, running frames of 1/60 s, and reading the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public abstract class ExampleScene
{
    public const float FRAME = 1f / 60f;

    // Each command takes its argument (or null) and gives null when taken, else why not.
    protected readonly Dictionary<string, Func<string, string>> commands = new Dictionary<string, Func<string, string>>();
    private KeyCode[] _keys = new KeyCode[0];

    protected abstract void Build(Transform pRoot);
    protected abstract string Screen();

    // Called after each frame, to note what shows only for a moment.
    protected virtual void Watch() { }

    public string Load()
    {
        Host.Clear();
        GameObject lRoot = new GameObject(GetType().Name);
        lRoot.SetActive(false);
        Build(lRoot.transform);
        commands.TryAdd("wait", a => "wait needs a number of seconds.");
        lRoot.SetActive(true);
        return Run(FRAME);
    }

    public string Command(string pLine)
    {
        string[] lWords = pLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (lWords.Length == 0)
        {
            return "";
        }
        string lArgument = lWords.Length > 1 ? lWords[1] : null;
        if (lWords[0] == "wait" && TryNumber(lArgument, out float lSeconds))
        {
            return Run(lSeconds);
        }
        if (!commands.TryGetValue(lWords[0], out Func<string, string> lCommand))
        {
            return $"Unknown command \"{lWords[0]}\"; the commands: {string.Join(", ", commands.Keys)}.";
        }
        string lRefusal = null;
        try
        {
            lRefusal = lCommand(lArgument);
        }
        catch (Exception lException)
        {
            // As in Unity, a handler's exception is logged and the frames go on.
            Debug.LogError(lException);
        }
        return lRefusal ?? Run(1f);
    }

    protected void PressForOneFrame(KeyCode pKey) => _keys = new[] { pKey };

    private string Run(float pSeconds)
    {
        for (int i = 0; i < Math.Round(pSeconds / FRAME) && !Host.quit; i++)
        {
            Host.Frame(FRAME, _keys);
            _keys = new KeyCode[0];
            Watch();
        }
        return Screen();
    }

    protected static bool TryNumber(string pArgument, out float pNumber) => float.TryParse(pArgument, NumberStyles.Float, CultureInfo.InvariantCulture, out pNumber);

    // A number command: the argument, or the default when there is one and none was typed.
    protected static string WithNumber(string pName, string pArgument, float? pDefault, Func<float, string> pUse)
    {
        if (!TryNumber(pArgument, out float lNumber))
        {
            if (pArgument != null || pDefault == null)
            {
                return $"{pName} needs a number.";
            }
            lNumber = pDefault.Value;
        }
        return pUse(lNumber);
    }

    protected static string Act(Action pAction)
    {
        pAction();
        return null;
    }

    // A tap reaches its handler only while its object is shown, as with Unity's event system.
    protected static string Tap(GameObject pObject, Action pHandler)
    {
        if (!pObject.activeInHierarchy)
        {
            return $"\"{pObject.name}\" is not on screen.";
        }
        pHandler();
        return null;
    }

    protected static GameObject Make(string pName, Transform pParent, bool pUi = false)
    {
        GameObject lObject = pUi ? new GameObject(pName, typeof(RectTransform)) : new GameObject(pName);
        lObject.transform.parent = pParent;
        return lObject;
    }

    protected static T Make<T>(string pName, Transform pParent, bool pUi = false) where T : Component, new() => Make(pName, pParent, pUi).AddComponent<T>();

    protected static Popin.TweenAnim Anim(AnimType pType, float pTime, Ease pEase, float pTo, float pFrom)
    {
        return new Popin.TweenAnim { animationType = pType, animationTime = pTime, animationEase = pEase, floatToValue = pTo, useFromValue = true, floatFromValue = pFrom };
    }

    protected static string PopinStates(IEnumerable<Popin> pPopins)
    {
        string[] lStates = pPopins.Where(p => p.isOpening || p.isOpened || p.isClosing)
            .Select(p => $"{p.id} ({(p.isClosing ? "closing" : p.isOpening ? "opening" : "opened")})").ToArray();
        return "popins: " + (lStates.Length == 0 ? "none" : string.Join(", ", lStates));
    }
}

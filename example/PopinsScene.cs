// UIManagerExample's popins demo scene: a PopinManager that loads its popins from the scene
// "Unity Popins", registered here, and the demo's buttons as typed commands.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the demo's buttons and maps each to a command. It also builds the popins when their scene
/// loads, and writes the open popins and buttons as the screen.
/// </summary>
public class PopinsScene : ExampleScene
{
    private UIManagerExample _example;

    protected override void Build(Transform pRoot)
    {
        Host.scenes["Unity Popins"] = BuildPopins;
        PopinManager lManager = Make<PopinManager>("Popin Manager", pRoot);
        lManager.loadPopins = true;
        lManager.isPersistant = true;

        // The UIManagerExample's own object is its ui, so the buttons below and Button's lookup
        // share one parent.
        _example = Make<UIManagerExample>("UI", pRoot, true);
        _example.ui = _example.transform;
        _example.goToStepBtn = Make("Go To Step Button", _example.ui, true);
        _example.reOpenBtn = Make("Reopen Button", _example.ui, true);
        foreach (string lName in new[] { "base", "multi", "wait", "waitmulti", "gameover" })
        {
            // Named "<name> button", the form Button looks up.
            Make(lName + " button", _example.ui, true);
        }

        commands["base"] = a => Tap(Button("base"), _example.BaseBtnClicked);
        commands["multi"] = a => Tap(Button("multi"), _example.MultiBtnClicked);
        // Command runs "wait <number>" before any lookup, so this handler sees only no argument,
        // which taps the demo's wait button, or one that is not a number. Load's TryAdd leaves
        // this entry in place.
        commands["wait"] = a => a == null ? Tap(Button("wait"), _example.WaitBtnClicked) : "wait needs a number of seconds.";
        commands["waitmulti"] = a => Tap(Button("waitmulti"), _example.WaitMultiBtnClicked);
        commands["gameover"] = a => Tap(Button("gameover"), _example.GameoverBtnClicked);
        // The number is cast to int, so "step 2.9" goes to step 2.
        commands["step"] = a => WithNumber("step", a, null, n => Tap(_example.goToStepBtn, () => _example.GoToStepBtnClicked((int)n)));
        commands["reopen"] = a => Tap(_example.reOpenBtn, _example.ReOpenBtnClicked);
        commands["click"] = a => Click(p => p.GetComponent<EventTrigger>());
        // clickin uses the background's trigger when there is one, else the popin's own.
        commands["clickin"] = a => Click(p => p.background.GetComponent<EventTrigger>() ?? p.GetComponent<EventTrigger>());
    }

    /// <summary>
    /// First throws when no button has that name.
    /// </summary>
    private GameObject Button(string pName) => _example.ui.GetComponentsInChildren<Transform>().First(t => t.name == pName + " button").gameObject;

    // A click on the open popin: outside its background, or on it, where the click goes to the
    // first object up from the background that takes clicks.
    private string Click(System.Func<Popin, EventTrigger> pTarget)
    {
        Popin lPopin = PopinManager.instance.currentPopin;
        if (lPopin == null || !lPopin.gameObject.activeInHierarchy)
        {
            return "No popin is on screen.";
        }
        // A popin without a trigger ignores the click, yet null is still returned and a second of
        // frames runs.
        pTarget(lPopin)?.OnPointerClick(new PointerEventData());
        return null;
    }

    private void BuildPopins()
    {
        // Built inactive and activated at the end, so each popin awakes with all its fields set.
        Transform lCanvas = Make("Popins Canvas", null, true).transform;
        lCanvas.gameObject.SetActive(false);

        Popin lBase = MakePopin<Popin>("popin base", lCanvas, Anim(AnimType.scale, 0.3f, Ease.OutBack, 1f, 0f), Anim(AnimType.scale, 0.2f, Ease.InSine, 0f, 1f));
        lBase.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
        lBase.bgFadeApparitionTime = 0.3f;
        lBase.bgFadeDisparitionTime = 0.3f;
        // The base popin reacts only to clicks outside its background.
        lBase.clickOnlyOutside = true;

        Popin_Multi lMulti = MakePopin<Popin_Multi>("popin multi", lCanvas, Anim(AnimType.move, 0.4f, Ease.OutQuad, 0f, 0f), Anim(AnimType.move, 0.3f, Ease.InSine, 0f, 0f));
        // The open starts at y -1000 and the close ends at y 1000.
        lMulti.openAnim.vector3FromValue = new Vector3(0f, -1000f, 0f);
        lMulti.closeAnim.vector3ToValue = new Vector3(0f, 1000f, 0f);
        Parts(lMulti.background.transform);

        Popin_Wait lWait = MakePopin<Popin_Wait>("popin wait", lCanvas, Anim(AnimType.fade, 0.3f, Ease.Linear, 1f, 0f), Anim(AnimType.fade, 0.3f, Ease.Linear, 0f, 1f));
        lWait.waitTime = 2f;
        Text("Message", lWait.background.transform, "Please wait");
        lWait.skipObject = Text("Skip", lWait.background.transform, "Tap to skip").gameObject;

        Popin_Wait_Multi lWaitMulti = MakePopin<Popin_Wait_Multi>("popin wait multi", lCanvas, Anim(AnimType.scale, 0.3f, Ease.OutBack, 1f, 0f), Anim(AnimType.scale, 0.2f, Ease.InSine, 0f, 1f));
        lWaitMulti.waitTime = 1f;
        Parts(lWaitMulti.background.transform);
        // This skip object is placed on the popin rather than the background, so Screen's list of
        // background texts leaves it out.
        lWaitMulti.skipObject = Text("Skip", lWaitMulti.transform, "Tap to continue").gameObject;

        // Closes with a shake of 30 over 0.5 s. autoSkip is set on this popin only.
        Popin_Wait lGameover = MakePopin<Popin_Wait>("popin gameover", lCanvas, Anim(AnimType.scale, 0.5f, Ease.OutBack, 1f, 0f), Anim(AnimType.shake, 0.5f, Ease.Linear, 30f, 0f));
        lGameover.waitTime = 2f;
        lGameover.autoSkip = true;
        Text("Game Over", lGameover.background.transform, "GAME OVER");

        lCanvas.gameObject.SetActive(true);
    }

    private static T MakePopin<T>(string pId, Transform pCanvas, Popin.TweenAnim pOpen, Popin.TweenAnim pClose) where T : Popin, new()
    {
        T lPopin = Make<T>(pId, pCanvas, true);
        lPopin.id = pId;
        lPopin.background = Make("Background", lPopin.transform, true);
        lPopin.clickToSkip = true;
        // A click on any of these popins closes it. Every close animation has useFromValue
        // cleared.
        lPopin.onClick = new UnityEvent();
        lPopin.onClick.AddListener(lPopin.Close);
        lPopin.animateOpen = true;
        lPopin.animateClose = true;
        lPopin.openAnim = pOpen;
        lPopin.closeAnim = pClose;
        lPopin.closeAnim.useFromValue = false;
        return lPopin;
    }

    private static void Parts(Transform pBackground)
    {
        for (int i = 1; i <= 3; i++)
        {
            // Only part 1 starts shown.
            Text("Part " + i, pBackground, "Part " + i + " of 3").gameObject.SetActive(i == 1);
        }
    }

    /// <summary>
    /// Unlike GameScene's helper, this one leaves every text active.
    /// </summary>
    private static TextMeshProUGUI Text(string pName, Transform pParent, string pText)
    {
        TextMeshProUGUI lText = Make<TextMeshProUGUI>(pName, pParent, true);
        lText.text = pText;
        return lText;
    }

    protected override string Screen()
    {
        List<Popin> lPopins = PopinManager.instance.popins;
        List<string> lLines = new List<string> { PopinStates(lPopins.Where(p => p.gameObject.activeSelf)) };
        foreach (Popin lPopin in lPopins.Where(p => p.gameObject.activeSelf))
        {
            // Only active texts are listed, so for a multi popin only the current part shows.
            string lParts = string.Join(", ", lPopin.background.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
            // Skip state is printed only for popins that are Popin_Wait.
            GameObject lSkip = (lPopin as Popin_Wait)?.skipObject;
            lLines.Add($"{lPopin.id}: \"{lParts}\" scale {lPopin.transform.localScale.x:0.##} position {lPopin.transform.localPosition}"
                + (lSkip != null ? $" | skip {(lSkip.activeSelf ? "shown" : "hidden")}" : ""));
        }
        lLines.Add($"buttons: go to step {(_example.goToStepBtn.activeSelf ? "shown" : "hidden")} | reopen {(_example.reOpenBtn.activeSelf ? "shown" : "hidden")}");
        return string.Join("\n", lLines);
    }
}

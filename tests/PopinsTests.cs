/*
 * Checks the popin manager on the popins example scene: opening and closing by id, background
 * fade, multi-step popins, wait popins with a delayed skip, and singletons that ignore copies. The
 * constructor loads the scene, and xUnit makes a new instance for each test, so every test starts
 * from a fresh load. Clicks and waits are sent as commands and checked on the returned screen
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopinsTests : SceneTest
{
    public PopinsTests()
    {
        Load(new PopinsScene());
    }

    /// <summary>
    /// Looks the popin up through the manager by its id.
    /// </summary>
    private static Popin Popin(string pId) => PopinManager.instance.GetPopinByID(pId);

    [Fact]
    public void APopinOpensAndClosesByIdWithItsAnimationsAndBackgroundFade()
    {
        string lScreen = Run("base");
        Assert.Contains("popin base (opened)", lScreen);
        Assert.Contains("popin base: \"\" scale 1", lScreen);
        Assert.Contains("reopen shown", lScreen);
        // While open the background image is at half alpha; after closing it fades to 0.
        Assert.Equal(0.5f, Popin("popin base").GetComponent<Image>().color.a);
        // A click inside the popin keeps it open; a click elsewhere closes it.
        Assert.Contains("popin base (opened)", Run("clickin"));
        Assert.Contains("popins: none", Run("click"));
        Assert.Equal(0f, Popin("popin base").GetComponent<Image>().color.a);
        Assert.Contains("popin wait: \"Please wait\" scale 1 position (0, 0, 0)", Run("wait"));
        Assert.Equal(1f, Popin("popin wait").GetComponentInChildren<TMPro.TextMeshProUGUI>().color.a);
    }

    [Fact]
    public void AnUnknownIdLogsItsErrorAndOpensNothing()
    {
        // Opening an unknown id must log the error and leave the open count at 0.
        PopinManager.instance.Open("popin nope");
        Run("wait 1");
        Assert.Contains("Error: The id \"popin nope\" could not be found", log);
        Assert.Equal(0, PopinManager.instance.openedPopins);

        PopinManager lManager = PopinManager.instance;
        UIManagerExample lExample = UIManagerExample.instance;
        // Copies of both singletons must not replace them nor register their popins, so the count
        // stays 5.
        Object.Instantiate(lManager);
        Object.Instantiate(lExample);
        Run("wait 1");
        Assert.Same(lManager, PopinManager.instance);
        Assert.Same(lExample, UIManagerExample.instance);
        Assert.Equal(5, lManager.popins.Count);
    }

    [Fact]
    public void AMultiStepPopinStepsThroughItsPartsAndClosesAfterTheLast()
    {
        Assert.Contains("popin multi: \"Part 1 of 3\" scale 1 position (0, 0, 0)", Run("multi"));
        Assert.Contains("go to step shown", Run("wait 1"));
        Assert.Contains("\"Part 2 of 3\"", Run("click"));
        Assert.Contains("\"Part 3 of 3\"", Run("click"));
        Assert.Contains("popins: none", Run("click"));
        Assert.Contains("\"Part 1 of 3\"", Run("multi"));
        // Steps count from 0: step 2 shows part 3, and reopen goes one part back.
        Assert.Contains("\"Part 3 of 3\"", Run("step 2"));
        Assert.Contains("\"Part 2 of 3\"", Run("reopen"));
        Assert.Contains("\"Part 1 of 3\"", Run("reopen"));
        // Closing by id and opening again restarts at part 1.
        PopinManager.instance.Close("popin multi");
        Assert.Contains("popins: none", Run("wait 1"));
        Assert.Contains("\"Part 1 of 3\"", Run("multi"));
    }

    [Fact]
    public void AMultiStepPopinWrapsAtBothEndsAndIgnoresAStepOutOfRange()
    {
        Run("multi");
        // Going back from part 1 wraps to part 3; steps 3 and -1 fall outside 0 to 2 and change
        // nothing.
        Assert.Contains("\"Part 3 of 3\"", Run("reopen"));
        Assert.Contains("\"Part 3 of 3\"", Run("step 3"));
        Assert.Contains("\"Part 3 of 3\"", Run("step -1"));
    }

    [Fact]
    public void AWaitPopinRefusesToCloseUntilItsSkipShowsAndAutoSkipClosesByItself()
    {
        Assert.Contains("skip hidden", Run("wait"));
        // A click is refused while skip is hidden; after 1 the skip shows and the text gains its
        // tap hint.
        Assert.Contains("popin wait (opened)", Run("click"));
        Assert.Contains("popin wait: \"Please wait, Tap to skip\" scale 1 position (0, 0, 0) | skip shown", Run("wait 1"));
        Assert.Contains("popins: none", Run("click"));
        Assert.Contains("popin gameover (opened)", Run("gameover"));
        // The game over popin closes by itself after 2.
        Assert.Contains("popins: none", Run("wait 2"));
    }

    [Fact]
    public void AWaitMultiStepPopinStepsOnlyOnceItsSkipShows()
    {
        Assert.Contains("\"Part 1 of 3\" scale 1 position (0, 0, 0) | skip hidden", Run("waitmulti"));
        // Each step waits for its own skip: a click steps only once skip is shown, and the new
        // part hides skip again.
        Assert.Contains("\"Part 1 of 3\" scale 1 position (0, 0, 0) | skip shown", Run("click"));
        Assert.Contains("\"Part 2 of 3\" scale 1 position (0, 0, 0) | skip hidden", Run("click"));
        Assert.Contains("\"Part 3 of 3\"", Run("wait 1", "click"));
        Assert.Contains("popins: none", Run("wait 1", "click"));
        Run("waitmulti");
        PopinManager.instance.Close("popin wait multi");
        Assert.Contains("popins: none", Run("wait 1"));
    }
}

/*
 * Drives the game scene end to end through text commands and checks three things: the screen
 * summary that Game, Run and Load return, fields of the singleton managers and UI, and the keys
 * saved in PlayerPrefs. PlayerPrefs values set before Load or Game are the saved progress the
 * scene starts from, and several tests read them back to see what a run saved. The commands of one
 * test build on each other in order, so a test that changes the order changes what it checks. The
 * three helpers below re-query the hierarchy on each call because patterns are rebuilt and
 * switched off while the game runs.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest
{
    /// <summary>
    /// Passing true includes inactive patterns, so unspawned ones keep their index and tests can
    /// check positions 2 and 3 after a super jump.
    /// </summary>
    private static Pattern[] Patterns() => LevelManager.instance.patternsContainer.GetComponentsInChildren<Pattern>(true);

    /// <summary>
    /// Lists the seven singletons in a fixed order, so two calls compare element by element.
    /// </summary>
    private static MonoBehaviour[] Managers() => new MonoBehaviour[] { AudioManager.instance, CustomCamera.instance, UIManager.instance, GameManager.instance, LevelManager.instance, Player.instance, PopinManager.instance };

    /// <summary>
    /// Counts inactive platforms too and leaves out deadly ones, since those carry no colour to
    /// match.
    /// </summary>
    private static Platform[] Platforms(Pattern pPattern, ColorType pColor) => pPattern.GetComponentsInChildren<Platform>(true).Where(p => !p.isDeadly && p.color == pColor).ToArray();

    [Fact]
    public void StartUpShowsTheTitleWithTheSavedProgressAndBuildsTheLevel()
    {
        // Seeds the saved progress before loading, so the title must show it rather than defaults.
        PlayerPrefs.SetInt("Score", 7);
        PlayerPrefs.SetInt("Best_Score", 9);
        PlayerPrefs.SetInt("Coins", 4);
        PlayerPrefs.SetInt("Level", 2);
        // Right after loading, the black screen is still closing; the title state only shows after
        // the waits below.
        Assert.Contains("popins: Popin_Black_Screen (closing)", Load(new GameScene()));
        string lScreen = Run("wait 2");
        Assert.Contains("state: Title | screens: Title Screen, In Game Screen", lScreen);
        Assert.Contains("popins: none", lScreen);
        Assert.Contains("music: Title Screen volume 0.75", lScreen);
        // The next level is the saved level plus one (2 gives 3), and the coin count follows a
        // sprite tag.
        Assert.Contains("Current Level \"2\" | Next Level \"3\" | Coins \"<sprite=\"Game\" index=0> 4\"", lScreen);
        Assert.Equal("7", UIManager.instance.scoreText.text);
        Assert.Equal("Best: 9", UIManager.instance.bestScoreText.text);
        // The first three patterns are built 10 apart, starting at 10.
        Assert.Equal(new[] { 10f, 20f, 30f }, Patterns().Select(p => p.transform.position.z));
        Assert.Single(Platforms(Patterns()[0], Player.instance.color));

        // A copy of every manager is made after start-up; after a wait the singletons must still
        // be the originals, so copies never take over.
        MonoBehaviour[] lManagers = Managers();
        foreach (MonoBehaviour lManager in lManagers)
        {
            Object.Instantiate(lManager);
        }
        Run("wait 1");
        Assert.Equal(lManagers, Managers());
    }

    [Fact]
    public void PlayStartsTheRun()
    {
        string lScreen = Game("play");
        Assert.Contains("state: InGame | screens: In Game Screen", lScreen);
        Assert.Contains("Score \"0\" | Best Score \"Best: 0\"", lScreen);
        Assert.Contains("music: Level", lScreen);
    }

    [Fact]
    public void TheRunnerRunsAndTheLevelComesAheadUntilItsEndWithTheBarStoppingAtFull()
    {
        // After 7 of play the runner is at 80 and the camera 8 behind it at 72, the same 8 as the
        // camera's -8 against the runner's 0 at the title.
        Game("play", "wait 7");
        Assert.Equal(80f, Player.instance.transform.position.z, 0);
        Assert.Equal(72f, Camera.main.transform.position.z, 0);
        Assert.Equal(5, Patterns().Length);
        Assert.Contains(LevelManager.instance.levelContainer.GetComponentsInChildren<Transform>(), t => t.name == "Level End");
        Assert.True(LevelManager.instance.mainCylinderContainer.GetChild(0).position.z > 60f);
        // Progression passes 1, yet the bar fill is expected to stay at exactly 1, so the fill is
        // capped.
        Assert.True(LevelManager.instance.levelProgression > 1f);
        Assert.Equal(1f, UIManager.instance.levelProgressionBarFill.fillAmount);
    }

    [Fact]
    public void RotatingDeadlyPlatformsTurnInGame()
    {
        // Level 5 with the first two prefabs dropped and the level rebuilt, so the first pattern
        // must hold exactly one rotating platform; Single throws on none or several.
        PlayerPrefs.SetInt("Level", 5);
        Load(new GameScene());
        LevelManager.instance.patternPrefabs.RemoveRange(0, 2);
        LevelManager.instance.Reset();
        Platform lRotating = Patterns()[0].GetComponentsInChildren<Platform>().Single(p => p.rotate);
        Run("wait 1");
        Assert.Equal(1f, lRotating.transform.rotation.w);
        Run("play");
        // w is cos of half the angle, so w below 0.99 means the platform has turned by more than
        // about 16 degrees once play starts.
        Assert.True(lRotating.transform.rotation.w < 0.99f);
    }

    [Fact]
    public void DifficultyComesFromTheLevelDesignFileByLevel()
    {
        // Level 4 is not checked; 5 and 9 both give difficulty 3.
        foreach ((int lLevel, int lDifficulty) in new[] { (1, 1), (2, 1), (3, 2), (5, 3), (9, 3) })
        {
            PlayerPrefs.SetInt("Level", lLevel);
            Load(new GameScene());
            Assert.Equal(lDifficulty, LevelManager.instance.difficulty);
        }
    }

    [Fact]
    public void EachPatternShowsTheRunnersColourOnExactlyOnePlatform()
    {
        Game("play");
        // Patterns and the runner's colour are read again on every pass, since passing changes the
        // colour.
        for (int i = 0; i < 5; i++)
        {
            Assert.Single(Platforms(Patterns()[i], Player.instance.color));
            Run("pass");
        }
    }

    [Fact]
    public void PassingTakesTheNextColourAndASuperJumpUnspawnsTheJumpedPatterns()
    {
        // After one pass and then a pass of three, the jumped patterns 2 and 3 are switched off,
        // while 0, 1 and the landing pattern 4 stay spawned.
        string lScreen = Game("play", "pass", "pass 3");
        Assert.Contains($"(cursor Cursor {Player.instance.color})", lScreen);
        Pattern[] lPatterns = Patterns();
        Assert.True(lPatterns[0].spawned && lPatterns[1].spawned && lPatterns[4].spawned);
        Assert.False(lPatterns[2].gameObject.activeSelf || lPatterns[3].gameObject.activeSelf);
        // The matching platform of the landing pattern has its material tweened.
        Assert.True(DOTween.IsTweening(Platforms(lPatterns[4], Player.instance.color)[0].GetComponent<MeshRenderer>().material));
    }

    [Fact]
    public void HitAndUnspawnTakeThePatternAway()
    {
        Game("play", "hit");
        Assert.False(Patterns()[0].spawned || Patterns()[0].gameObject.activeSelf);
        Run("pass", "unspawn");
        Assert.False(Patterns()[1].spawned || Patterns()[1].gameObject.activeSelf);
        Assert.True(Patterns()[2].spawned);
    }

    [Fact]
    public void ScoreCountsByLevelAndCoinsAddUp()
    {
        PlayerPrefs.SetInt("Level", 2);
        Game("play");
        // The increase is the points times the level: score 3 at level 2 gives 6.
        Assert.Contains("Score \"6\" | Best Score \"Best: 0\" | Score Increase \"+ 6\"", Run("score 3"));
        Assert.Contains("Coins \"<sprite=\"Game\" index=0> 2\"", Run("coin 2"));
    }

    [Fact]
    public void PerfectAndSuperJumpShowTheirTextsAndCameraEffects()
    {
        Assert.Contains("Perfect \"PERFECT\"", Game("play", "perfect"));
        string lScreen = Run("superjump");
        // The peak must read 80 to 89.
        Assert.Matches("peak 8\\d", lScreen);
        Assert.Contains("On Fire \"ON FIRE\" | speed lines | camera shake", lScreen);
        Assert.Contains("fov 60", lScreen);
    }

    [Fact]
    public void GameOverOffersContinueThenRestartAndSavesABetterBest()
    {
        // A saved best of 2 is beaten by this run's 3, which must be saved.
        PlayerPrefs.SetInt("Best_Score", 2);
        string lScreen = Game("play", "score 3", "die");
        Assert.Contains("state: GameOver | screens: Game Over Screen", lScreen);
        Assert.Matches("Completion \"\\d+% COMPLETE\"", lScreen);
        Assert.Contains("continue timer: 80%", lScreen);
        // The restart hint shows only after 1 more, and the continue timer is gone 3 later.
        Assert.Contains("music: Menu volume 1", lScreen);
        Assert.DoesNotContain("Tap To Restart", lScreen);
        Assert.Contains("Tap To Restart", Run("wait 1"));
        Assert.Equal(3, PlayerPrefs.GetInt("Best_Score"));
        Assert.DoesNotContain("continue timer", Run("wait 3"));
    }

    [Fact]
    public void TheBestScoreIsKeptWhenNotBeaten()
    {
        PlayerPrefs.SetInt("Best_Score", 9);
        Game("play", "score 3", "die", "finish");
        Assert.Equal(9, PlayerPrefs.GetInt("Best_Score"));
        Assert.Equal("Best: 9", UIManager.instance.bestScoreText.text);
    }

    [Fact]
    public void ContinueCountsDownOnceAndTheSecondGameOverOffersOnlyRestart()
    {
        // The continue countdown starts at 2, and after 2 the run is back in game; the second
        // death must not offer a continue, and the command reports the button missing.
        Assert.Contains("Continue Countdown \"2\"", Game("play", "die", "continue"));
        Run("wait 2");
        Assert.Equal(GameState.InGame, GameManager.instance.gameState);
        string lScreen = Run("die");
        Assert.Contains("Tap To Restart", lScreen);
        Assert.False(UIManager.instance.continueBtn.activeSelf);
        Assert.Equal("\"Continue Button\" is not on screen.", Run("continue"));
    }

    [Fact]
    public void FinishingALevelSavesItAndTheNextLevelIsLonger()
    {
        // Finishing level 1 saves level 2 and the 2 coins picked up; level 2 must build six
        // patterns against the five of level 1 seen after 7.
        string lScreen = Game("play", "coin 2", "finish");
        Assert.Contains("Level Completed \"Level 1\"", lScreen);
        Assert.Contains("progress bar: 100%", lScreen);
        Assert.Contains("confetti", lScreen);
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
        Assert.Equal(2, PlayerPrefs.GetInt("Coins"));
        Run("title", "wait 1", "play", "wait 9");
        Assert.Equal(6, Patterns().Length);
    }

    [Fact]
    public void TitleRebuildsTheLevelBehindATransition()
    {
        // After a death, going to the title puts patterns, runner (0) and camera (-8) back and
        // resets the shown score to 0, unlike after a finished level below.
        Game("play", "score", "pass", "die", "wait 1");
        string lScreen = Run("title");
        Assert.Contains("Popin_Screen_Transition (closing)", lScreen);
        Assert.Contains("state: Title", lScreen);
        Assert.Contains("progress bar: 0%", lScreen);
        Assert.Equal(new[] { 10f, 20f, 30f }, Patterns().Select(p => p.transform.position.z));
        Assert.Equal(0f, Player.instance.transform.position.z);
        Assert.Equal(-8f, Camera.main.transform.position.z);
        Assert.Equal("0", UIManager.instance.scoreText.text);
    }

    [Fact]
    public void TheScoreIsKeptAfterACompletedLevel()
    {
        Game("play", "score 4", "finish", "title");
        Assert.Equal("4", UIManager.instance.scoreText.text);
        Assert.Equal(4, PlayerPrefs.GetInt("Score"));
    }

    [Fact]
    public void ParametersApplyAndAreThereOnTheNextRun()
    {
        // Defaults first; the second Game must show the changed values, so they are saved and read
        // back on the next run.
        Assert.Contains("parameters: sensitivity 1 | volume 1 | music on | sfx on | haptic on", Game("params"));
        Run("sensitivity 1.5", "volume 0.5", "music off", "sfx off", "haptic off", "closeparams");
        string lScreen = Game("params");
        Assert.Contains("parameters: sensitivity 1.5 | volume 0.5 | music off | sfx off | haptic off", lScreen);
        // Music volume 0.75 times the master 0.5 gives 0.375, shown as 0.38.
        Assert.Contains("music: Title Screen volume 0.38 muted | effects: Btn_Confirm (muted)", lScreen);
        // Turning haptic back on must vibrate once.
        Assert.Contains("vibrations: 1", Run("haptic on"));
    }

    [Fact]
    public void SettingTheCurrentValueChangesAndSavesNothing()
    {
        // Setting each parameter to its current value must play no effect, vibrate nothing and
        // write none of the keys.
        string lScreen = Game("params", "sensitivity 1", "volume 1", "music on", "sfx on", "haptic on");
        Assert.Contains("effects:  | vibrations: 0", lScreen);
        Assert.DoesNotContain(new[] { "Sensivity", "Volume", "Mute_Music", "Mute_SFX", "Haptic_Feedback" }, PlayerPrefs.HasKey);
    }

    [Fact]
    public void ResetProgressClearsEverySavedKeyOnceConfirmed()
    {
        foreach (string lKey in new[] { "Score", "Best_Score", "Coins", "Level" })
        {
            PlayerPrefs.SetInt(lKey, 3);
        }
        // Cancel must go back to the parameters only and keep the saved level; confirm clears
        // every key and the title shows level 1 and 0 coins.
        Assert.Contains("Popin_ConfirmResetProgress (opened)", Game("params", "reset"));
        Assert.Contains("popins: Popin_Parameters (opened)\n", Run("cancel"));
        Assert.True(PlayerPrefs.HasKey("Level"));
        string lScreen = Run("reset", "confirm", "wait 1");
        Assert.Contains("popins: none", lScreen);
        Assert.Contains("Current Level \"1\" | Next Level \"2\" | Coins \"<sprite=\"Game\" index=0> 0\"", lScreen);
        Assert.DoesNotContain(new[] { "Score", "Best_Score", "Coins", "Level" }, PlayerPrefs.HasKey);
        Assert.Equal("Best: 0", UIManager.instance.bestScoreText.text);
    }

    [Fact]
    public void TheShopShowsTheCoins()
    {
        PlayerPrefs.SetInt("Coins", 4);
        Assert.Contains("Shop Coins \"<sprite=\"Game\" index=0> 4\"", Game("shop"));
        Assert.Contains("popins: none", Run("closeshop"));
    }

    [Fact]
    public void BackOpensQuitOnTheTitleAndQuitEndsTheGame()
    {
        // Back on the title opens the quit popin; quit must set the host's quit flag.
        Assert.Contains("popins: Popin_Quit (opened)", Game("back"));
        Assert.Contains("popins: none", Run("cancelquit"));
        Run("back", "quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void BackClosesShopThenConfirmThenParametersThenQuit()
    {
        // Each back closes the newest popin: shop first, then confirm, then parameters; with none
        // open on the title it opens quit, and in game it opens nothing.
        Game("shop", "params", "reset", "back");
        Assert.Contains("popins: Popin_Parameters (opened), Popin_ConfirmResetProgress (opened)\n", scene.Command("wait 0.1"));
        Assert.Contains("popins: Popin_Parameters (opened)\n", Run("back"));
        Assert.Contains("popins: none", Run("back"));
        Assert.Contains("popins: Popin_Quit (opened)", Run("back"));
        Assert.Contains("popins: none", Run("back"));
        Assert.Contains("popins: none", Run("play", "back"));
    }

    [Fact]
    public void ACommandTheSceneCannotTakeChangesNothing()
    {
        // Unknown commands, missing arguments and controls that are not on screen must each report
        // an error and save nothing.
        Assert.StartsWith("Unknown command \"jump\"", Game("jump"));
        Assert.Equal("volume needs a number.", Run("volume"));
        Assert.Equal("music needs on or off.", Run("music"));
        Assert.Equal("\"Sensitivity\" is not on screen.", Run("sensitivity 2"));
        Assert.False(PlayerPrefs.HasKey("Sensivity"));
    }
}

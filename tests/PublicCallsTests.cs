/*
 * Reaches these calls through the game scene, which the constructor loads afresh for every test as
 * xUnit makes a new instance each time. The tests cover audio variants and loops, the DOTween
 * coroutine wait instructions, raised render queues, the camera's super jump follow and shake, and
 * a single platform's flash.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

// The public calls that the game never makes, through the game scene's objects.
public class PublicCallsTests : SceneTest
{
    public PublicCallsTests()
    {
        Load(new GameScene());
    }

    [Fact]
    public void AudioPlaysARandomVariantALoopAndStopsTheMusic()
    {
        // The test reads source 0 as the music, 1 as the one-shot effects and 2 as the looping
        // effect.
        AudioSource[] lSources = AudioManager.instance.GetComponentsInChildren<AudioSource>();
        AudioManager.instance.sfxs.Add("Hit_0", new AudioClip { name = "Hit_0" });
        AudioManager.instance.sfxs.Add("Hit_1", new AudioClip { name = "Hit_1" });
        // A plain "Hit" clip is added too, but only the numbered variants may be played; 30 calls
        // give both of them a chance to show up.
        AudioManager.instance.sfxs.Add("Hit", new AudioClip { name = "Hit" });
        for (int i = 0; i < 30; i++)
        {
            AudioManager.instance.PlayMultiSFX("Hit");
        }
        Assert.Equal(new[] { "Hit_0", "Hit_1" }, lSources[1].oneShots.Distinct().OrderBy(n => n));
        AudioManager.instance.PlayLoopSFX("Btn_Confirm", 0.5f);
        Assert.True(lSources[2].isPlaying && lSources[2].loop && lSources[2].clip.name == "Btn_Confirm");
        AudioManager.instance.StopSFXLoop();
        AudioManager.instance.StopMusic();
        Assert.False(lSources[2].isPlaying || lSources[0].isPlaying);
    }

    /// <summary>
    /// Records the time elapsed at each wait; the tween has a 0.5 delay, lasts 1 and yoyos twice,
    /// so start comes at 0.5, half way at 1, the first loop ends at 1.5 and completion at 2.5.
    /// </summary>
    private static IEnumerator Waits(Tween pTween, List<float> pTimes)
    {
        float lStart = Time.time;
        yield return new DOTweenCYInstruction.WaitForElapsedLoops(pTween, 0);
        pTimes.Add(Time.time - lStart);
        yield return new DOTweenCYInstruction.WaitForStart(pTween);
        pTimes.Add(Time.time - lStart);
        yield return new DOTweenCYInstruction.WaitForPosition(pTween, 0.5f);
        pTimes.Add(Time.time - lStart);
        yield return new DOTweenCYInstruction.WaitForElapsedLoops(pTween, 1);
        pTimes.Add(Time.time - lStart);
        yield return new DOTweenCYInstruction.WaitForCompletion(pTween);
        pTimes.Add(Time.time - lStart);
        // Rewind and kill add no time, so the last entry is 2.5 as well.
        yield return new DOTweenCYInstruction.WaitForRewind(pTween);
        yield return new DOTweenCYInstruction.WaitForKill(pTween);
        pTimes.Add(Time.time - lStart);
    }

    [Fact]
    public void ACoroutineWaitsOnATweensStartPositionLoopsCompletionRewindAndKill()
    {
        List<float> lTimes = new List<float>();
        Tween lTween = Player.instance.transform.DOScale(2f, 1f).SetDelay(0.5f).SetLoops(2, LoopType.Yoyo);
        Player.instance.StartCoroutine(Waits(lTween, lTimes));
        // Zero elapsed loops is met at once, so its time is recorded within the start call.
        Assert.Equal(new[] { 0f }, lTimes);
        Run("wait 3");
        Assert.Equal(new[] { 0f, 0.5f, 1f, 1.5f, 2.5f, 2.5f }, lTimes.Select(t => System.MathF.Round(t * 10f) / 10f));
        // The yoyo and the rewind bring the scale back to 1.
        Assert.Equal(1f, Player.instance.transform.localScale.x);
    }

    [Fact]
    public void MaskableObjectsRaiseTheRenderQueueOfTheirOwnMaterials()
    {
        // Props get 2002, two above the geometry queue of 2000 that the runner keeps.
        Assert.All(LevelManager.instance.propsContainer.GetComponentsInChildren<Renderer>(), r => Assert.Equal(2002, r.material.renderQueue));
        Assert.Equal(2000, Player.instance.GetComponent<MeshRenderer>().material.renderQueue);
    }

    [Fact]
    public void TheCameraFollowsASuperJumpAndShakesBackToItsRotation()
    {
        Run("play");
        Player.instance.superJump = true;
        Player.instance.transform.position += Vector3.up * 9f;
        Run("wait 0.5");
        Vector3 lTarget = Player.instance.transform.position;
        // The camera sits at 4 plus 0.3 of the target's height and 8 behind it, pulled back 0.1 of
        // the height: a target at y 10 and z 20 puts it at y 7 and z 11.
        Assert.Equal(4f + lTarget.y * 0.3f, CustomCamera.instance.transform.position.y, 3);
        Assert.Equal(-8f + lTarget.z - lTarget.y * 0.1f, CustomCamera.instance.transform.position.z, 3);
        Quaternion lRotation = Camera.main.transform.rotation;
        CustomCamera.instance.Shake(0.5f, Vector3.one * 5f, 10);
        Run("wait 0.2");
        // The shake must move the rotation and, once over, restore it exactly.
        Assert.NotEqual(lRotation, Camera.main.transform.rotation);
        Run("wait 0.5");
        Assert.Equal(lRotation, Camera.main.transform.rotation);
    }

    [Fact]
    public void AFlashLeavesTheOtherPlatformsOfThatColourAlone()
    {
        // Picks a colour shared by at least two non-deadly platforms, so that a shared material
        // would show in the second one.
        Platform[] lPlatforms = LevelManager.instance.patternsContainer.GetComponentsInChildren<Platform>().Where(p => !p.isDeadly).GroupBy(p => p.color).First(g => g.Count() > 1).ToArray();
        Color lColor = lPlatforms[1].GetComponent<MeshRenderer>().material.color;
        lPlatforms[0].Flash(0.25f, 5);
        Run("wait 0.1");
        Assert.NotEqual(lColor, lPlatforms[0].GetComponent<MeshRenderer>().material.color);
        Assert.Equal(lColor, lPlatforms[1].GetComponent<MeshRenderer>().material.color);
        Run("wait 1.5");
        // After the flash ends the platform is back to its first colour.
        Assert.Equal(lColor, lPlatforms[0].GetComponent<MeshRenderer>().material.color);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads a scene of the example afresh, with the saved progress in a test file, types
// its commands, and fails on any exception that the frames logged.
public abstract class SceneTest : IDisposable
{
    private readonly TextWriter _out = Console.Out;
    private readonly StringWriter _log = new StringWriter();
    protected ExampleScene scene;

    protected SceneTest()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "colour-runner-tests-prefs.json");
        PlayerPrefs.DeleteAll();
        Console.SetOut(_log);
    }

    protected string log => _log.ToString();

    protected string Load(ExampleScene pScene)
    {
        scene = pScene;
        return scene.Load();
    }

    protected string Game(params string[] pCommands)
    {
        Load(new GameScene());
        return Run(pCommands);
    }

    protected string Run(params string[] pCommands)
    {
        string lScreen = null;
        foreach (string lCommand in pCommands)
        {
            lScreen = scene.Command(lCommand);
        }
        return lScreen;
    }

    public void Dispose()
    {
        Console.SetOut(_out);
        Assert.DoesNotContain("Exception", log);
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine and runs the game through the start program's scenes.
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    protected GameTest()
    {
        EngineLoop.Reset();
        NetworkServer.Shutdown();
        NetworkClient.Shutdown();
        foreach (FieldInfo f in typeof(MatchDataTransfer).GetFields())
            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("Exception", Log);
    }

    protected string Log => log.ToString();
    protected static void Do(string line) => Program.Do(line);
    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    protected static T Private<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    protected static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Scenes.Frame); i++)
            EngineLoop.Step(Scenes.Frame);
    }

    // The text a player sees on the named object, or null when it is hidden.
    protected static string Shown(string name)
    {
        Text text = GameObject.Find(name)?.GetComponent<Text>();
        return text && text.enabled ? text.text : null;
    }

    protected static MainMenu Menu()
    {
        Scenes.Boot();
        return Find<MainMenu>();
    }

    // Custom play with the given number of bots, from the menu to the running match.
    protected static MatchManager Play(int bots = 6)
    {
        MainMenu menu = Menu();
        menu.IncrementBots(bots - int.Parse(Shown("Bots")));
        menu.QuickPlay(true);
        Wait(3);
        return Find<MatchManager>();
    }

    protected static CarControllerMobile PlayerCar() => Find<HudController>().hudOf;
    protected static CarControllerMobile[] Bots() => Object.FindObjectsOfType<CarControllerMobile>().Where(c => c.GetComponent<AgentController>()).ToArray();
}

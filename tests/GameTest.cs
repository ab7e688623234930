using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example as a player would (Splash first) and types its input lines.
public abstract class GameTest
{
    private readonly StringWriter m_output = new StringWriter();

    protected GameTest()
    {
        Engine.Output = m_output;
        Game.Start();
    }

    protected string Run(params string[] lines)
    {
        string status = Game.Status();
        foreach (string line in lines)
        {
            status = Game.Step(line);
        }
        return status;
    }

    // From the splash into Level1, with its scripts started.
    protected string ToLevel() => Run("*150", "Jump", "*20");

    protected int Count(string line) => m_output.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    protected static string Value(string status, string name) => Regex.Match(status, name + @"=(\([^)]*\)|\S+)").Groups[1].Value;

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    protected static Vector3 PlayerPosition => Find<Player>().transform.position;

    // Level1's targets filled as a player would: A past target B and item B onto its target, then B.
    protected string FillTargets() => Run("Right *136", "*2", "Left *22", "*2", "Left *30", "*5");
}

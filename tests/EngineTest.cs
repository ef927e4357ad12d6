using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine and data folder for each test, the log kept instead of
/// printed, and an exception logged inside a frame turned into a failure at the end.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly List<(string message, LogType type)> Log = new List<(string, LogType)>();

    readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_dataPath);
        Host.Reset();
        Application.PrintLog = false;
        Application.logMessageReceived += OnLog;
    }

    protected readonly List<string> m_exceptions = new List<string>();

    void OnLog(string message, string stackTrace, LogType type)
    {
        Log.Add((message, type));
        if (type == LogType.Exception) m_exceptions.Add(message + "\n" + stackTrace);
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Host.Reset();
        if (Directory.Exists(m_dataPath)) Directory.Delete(m_dataPath, true);
        Assert.True(m_exceptions.Count == 0, "exception in a frame: " + string.Join("\n", m_exceptions));
    }

    protected static void Frames(int count = 1)
    {
        for (int i = 0; i < count; i++) Host.Step();
    }

    protected static void Seconds(float seconds) => Host.Run(seconds);

    protected bool Logged(string part, LogType? type = null) =>
        Log.Exists(l => l.message.Contains(part) && (type == null || l.type == type));
}

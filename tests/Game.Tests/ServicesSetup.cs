using System;
using System.IO;
using UnityEngine;

// Shared start of the Services tests: a clean engine, PlayerPrefs in a fresh folder, and standard
// output (where Debug.Log and the phone's Java calls go) kept for the checks.
internal static class ServicesSetup
{
    public static StringWriter Fresh()
    {
        Play.Fresh();
        var log = new StringWriter();
        Console.SetOut(log);
        return log;
    }

    public static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }
}

/*
 * Test helpers that load the temple scene into the static PlayerLoop and step it frame by frame.
 * Load comes first, since Find, Get, Seconds and Until all use that same loop and its object list.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Loads the example's scene afresh and steps its loop frame by frame without waiting.</summary>
static class Play
{
    public static void Load(bool script = true)
    {
        TempleScene.Register();
        PlayerLoop.Load(TempleScene.Name);
        // The GameScript object is deactivated before the first Frame, so the scene runs without
        // it.
        if (!script) Find("GameScript").SetActive(false);
        PlayerLoop.Frame();
    }

    /// <summary>
    /// First throws when no object has this name; with duplicates, the earliest in the list wins.
    /// </summary>
    public static GameObject Find(string name) => PlayerLoop.objects.First(o => o.name == name);

    public static T Get<T>(string name) => Find(name).GetComponent<T>();

    public static T Field<T>(object obj, string name) =>
        (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(obj);

    public static void Near(Vector3 expected, Vector3 actual, float within = 0.001f)
    {
        Vector3 d = expected - actual;
        Assert.True(MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z) <= within, $"expected {expected}, got {actual}");
    }

    public static void Seconds(float seconds)
    {
        // Runs 60 frames per simulated second, so 0.5 gives 30 frames and 0.01 gives 1.
        for (int i = 0; i < seconds * 60; i++) PlayerLoop.Frame();
    }

    /// <summary>Steps until the condition holds, pressing Space whenever a dialogue waits; false past the limit.</summary>
    public static bool Until(Func<bool> done, float seconds = 300)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (done()) return true;
            // The queued Space is handed out on a later frame, one press per frame.
            if (Find("WindowRabbit").activeInHierarchy) Input.Press(KeyCode.Space);
            PlayerLoop.Frame();
        }
        return false;
    }
}

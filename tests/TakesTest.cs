/*
 * Plays one scenario through the Play helpers: an overflow at script position 50 shows the error
 * screen and pauses, the reload keeps the ValueTransporter singleton with undo 1, and the replay
 * quits at position 15.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TakesTest
{
    [Fact]
    public void TakeOneOverflowsAndReloadsIntoTheEpilogueThatQuits()
    {
        Play.Load();
        GameObject script = Play.Find("GameScript"), transporter = ValueTransporter.Instance;

        Assert.True(Play.Until(() => Play.Find("ErrorCanvas").activeInHierarchy));
        Assert.Equal(50, Play.Field<int>(script.GetComponent<GameScript>(), "scriptPosition"));
        Assert.Equal("System.OverflowException", Play.Get<Text>("ErrorName").text);
        Assert.Equal(new OverflowException().Message, Play.Get<Text>("ErrorMessage").text);
        Assert.True(Play.Get<GameController>("GameController").GetPause());
        Assert.Equal(0, Time.timeScale);

        // Destroyed Unity objects compare false, so this waits until the reload removes the old
        // GameScript.
        Assert.True(Play.Until(() => !script));
        Assert.True(transporter == ValueTransporter.Instance);
        Assert.Equal(1, transporter.GetComponent<ValueTransporter>().GetUndo());
        PlayerLoop.Frame();
        Assert.Equal(1, Play.Field<int>(Play.Get<GameScript>("GameScript"), "undo"));
        Assert.Equal(1, Time.timeScale);

        Assert.True(Play.Until(() => PlayerLoop.quit));
        Assert.Equal(15, Play.Field<int>(Play.Get<GameScript>("GameScript"), "scriptPosition"));
    }
}

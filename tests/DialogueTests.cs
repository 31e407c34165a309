/*
 * Opens the text window without the scene script, advances play time and reads the typed text from
 * the WindowText component. The checks cover typing speed, the keys, emphasis markup, pauses, each
 * speaker's blip clip and the text shown for a missing file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogueTests
{
    static TextWindowController Open(string file)
    {
        Play.Load(script: false);
        var window = Play.Get<TextWindowController>("TextWindow");
        window.OpenWindow(file, 1f);
        return window;
    }

    /// <summary>
    /// The shown text includes any color tags, so TypedIn counts markup characters as well as
    /// letters.
    /// </summary>
    static string Shown => Play.Get<Text>("WindowText").text;

    static int TypedIn(float seconds)
    {
        int before = Shown.Length;
        Play.Seconds(seconds);
        return Shown.Length - before;
    }

    [Fact]
    public void KeysSpeedTheTypingThenShowItAllThenClose()
    {
        TextWindowController window = Open("Script-000-Dianya");
        Play.Seconds(1);
        // The characters typed in half a second after the first second give the base rate. After
        // Space, the next half second must type more than 1.5 times that many, and the rabbit
        // stays hidden until all the text is shown.
        int slow = TypedIn(0.5f);
        Input.Press(KeyCode.Space);
        Assert.True(TypedIn(0.5f) > slow * 1.5);
        Assert.False(Play.Find("WindowRabbit").activeInHierarchy);

        // Return shows the whole text within one frame and brings up the rabbit. Z then closes the
        // window within 0.2 s, which leaves windowState at 0 and hides the text.
        Input.Press(KeyCode.Return);
        PlayerLoop.Frame();
        Assert.Equal("So this is the old temple bell.\nOne strike for each of the 108 kleshas, they say.", Shown);
        Assert.True(Play.Find("WindowRabbit").activeInHierarchy);

        Input.Press(KeyCode.Z);
        Play.Seconds(0.2f);
        Assert.Equal(0, window.windowState);
        Assert.False(Play.Find("WindowText").activeInHierarchy);
    }

    [Fact]
    public void EmphasisIsWrappedInTheColourTagAsItTypes()
    {
        Open("Script-002-Dianya");
        Play.Seconds(5);
        Assert.Equal("Hm? That piece on top looks <color=#ff8099>loose</color>.\nShould someone fix that?", Shown);

        // The file is written under Resources/Text in the base directory, so the window opens it
        // by name. Each backslash-e pair in it opens or closes emphasis, and the newline inside
        // keeps within the color tag.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Text", "Test-Emphasis.txt"), "A \\eglad\nday\\e!");
        Open("Test-Emphasis");
        Play.Seconds(2);
        Assert.Equal("A <color=#ff8099>glad\nday</color>!", Shown);
    }

    [Fact]
    public void PauseMarkHoldsTheTyping()
    {
        Open("Script-004-Dianya");
        // Once "The bell..." is shown, nothing more appears for at least 0.4 s, and typing has
        // resumed by 0.7 s.
        Assert.True(Play.Until(() => Shown == "The bell...", 5));
        Play.Seconds(0.4f);
        Assert.Equal("The bell...", Shown);
        Play.Seconds(0.3f);
        Assert.StartsWith("The bell... t", Shown);
    }

    [Fact]
    public void EachSpeakerBlipsWithOwnClipAndAlternateVoiceWithItsOwn()
    {
        Open("Script-001-Dianya");
        Play.Seconds(1);
        AudioSource blips = Play.Get<AudioSource>("TextWindow");
        Assert.NotEmpty(blips.oneShots);
        Assert.All(blips.oneShots, clip => Assert.Equal("blip-dianya", clip.name));

        // When OpenWindow gets 1 as its third argument, the Bell text blips with blip-bell at
        // first and ends on blip-p within six more seconds.
        Play.Get<TextWindowController>("TextWindow").OpenWindow("Script-003-Bell", 1f, 1);
        blips.oneShots.Clear();
        Play.Seconds(1);
        Assert.NotEmpty(blips.oneShots);
        Assert.All(blips.oneShots, clip => Assert.Equal("blip-bell", clip.name));
        Play.Seconds(5);
        Assert.Contains(blips.oneShots, clip => clip.name == "blip-p");
        Assert.Equal("blip-p", blips.oneShots.Last().name);

        // Showing it all in the middle of the alternate voice leaves the next text in its own.
        Play.Get<TextWindowController>("TextWindow").CloseWindow();
        Play.Get<TextWindowController>("TextWindow").OpenWindow("Script-003-Bell", 1f, 1);
        blips.oneShots.Clear();
        Assert.True(Play.Until(() => blips.oneShots.LastOrDefault()?.name == "blip-p", 5));
        Input.Press(KeyCode.Space);
        PlayerLoop.Frame();
        Input.Press(KeyCode.Space);
        PlayerLoop.Frame();
        Play.Get<TextWindowController>("TextWindow").OpenWindow("Script-001-Dianya", 1f);
        blips.oneShots.Clear();
        Play.Seconds(1);
        Assert.NotEmpty(blips.oneShots);
        Assert.All(blips.oneShots, clip => Assert.Equal("blip-dianya", clip.name));
    }

    [Fact]
    public void MissingFileShowsThePlaceholder()
    {
        // With no file of that name, the placeholder appears in the same color tag that emphasis
        // uses.
        Open("Script-999-Nobody");
        Play.Seconds(3);
        Assert.Equal("<color=#ff8099>*** Missing Text File!! ***</color>", Shown);
    }
}

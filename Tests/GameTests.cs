/*
 * Plays the game end to end through Host's commands and printed screen. Each test's constructor
 * points PlayerPrefs at a fresh temporary folder, makes the rewarded video ready and finished,
 * captures console output, and builds and settles a new scene. Play then clears the captured text,
 * runs each command with a Settle after it and returns the screen, while Played counts the "sound
 * NAME" lines written since that clear. Host, the engine loop and Advertisement all keep their
 * state in statics, so tests must not run in parallel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the start: its scene, its commands and its screen, with the saved data in
/// a temporary folder.
/// </summary>
public class GameTests : IDisposable
{
    readonly StringWriter _console = new StringWriter();

    public GameTests()
    {
        // A new folder per test, so no saved progress or hint count carries over;
        // SaveDataManager's Start then loads the starting hints.
        PlayerPrefs.folder = Directory.CreateTempSubdirectory().FullName;
        // Reset here because some tests below change these statics.
        Advertisement.ready = true;
        Advertisement.result = ShowResult.Finished;
        Console.SetOut(_console);
        // Build switches off the previous test's scene, and Settle runs the Starts that open the
        // chapter menu.
        Host.Build();
        Host.Settle();
    }

    public void Dispose()
    {
        Directory.Delete(PlayerPrefs.folder, true);
    }

    string Play(params string[] commands)
    {
        _console.GetStringBuilder().Clear();
        foreach (string command in commands)
        {
            Host.Command(command);
            Host.Settle();
        }
        return Host.Screen();
    }

    int Played(string sound)
    {
        // Trim also drops a '\r' left at the end of a line by the split.
        return _console.ToString().Split('\n').Count(l => l.Trim() == "sound " + sound);
    }

    static int Buttons()
    {
        return Host.Screen().Count(c => c == '[');
    }

    static void UnlockAll()
    {
        // Changes only the loaded items, not PlayerPrefs, so it must run after Build and Settle
        // have loaded progress.
        ContentManagerTebakIcon.Instance._items.ForEach(item => item._unlocked = 1);
    }

    [Fact]
    public void PickingAChapterShowsItsStagesFiveARow()
    {
        Assert.Equal("== Tebak Nama Pemain | Bintang Lapangan | logo 0001\n[1 open] [2 locked] [3 locked] [4 locked] [5 locked]\n[6 locked]\n(stage N, back)\n",
            Play("chapter 1 Bintang Lapangan"));
    }

    [Theory]
    [InlineData(2, "== Tebak Nama Pemain | B | logo 0002")]
    [InlineData(3, "== Serba Serbi | B | logo 0003")]
    public void TheQuizTitleChangesFromChapterThree(int chapter, string title)
    {
        Assert.StartsWith(title + "\n", Play("chapter " + chapter + " B"));
    }

    [Fact]
    public void BackFromTheStageGridReturnsToTheChapterMenu()
    {
        Assert.Equal("== chapter menu (chapter N NAME)\n", Play("chapter 1 A", "back"));
        Assert.Equal(1, Played("sfxCancel"));
    }

    [Fact]
    public void AnOpenStageShowsItsPuzzleAndALockedOneStaysShut()
    {
        Assert.StartsWith("== Tebak Nama Pemain", Play("chapter 1 A", "stage 2"));
        Assert.Equal("== PEMAIN KE-1 | hints 3 | video ready\n<batu>\n_ _ _ _\n(type WORDS, delete, hint, video, x, back)\n", Play("stage 1"));
    }

    [Fact]
    public void TheRightAnswerUnlocksAndOpensTheNextStageAfterTheGoalAnimation()
    {
        Play("chapter 1 A", "stage 1");
        // Without a Settle, the screen is read before the one-second goal animation ends, so the
        // typed answer still shows.
        Host.Command("type batu");
        Assert.Contains("B A T U", Host.Screen());
        Assert.Equal(1, Played("sfxCorrect"));
        Host.Settle();
        Assert.Equal("== PEMAIN KE-2 | hints 3 | video ready\n<kopi> <susu>\n_ _ _ _   _ _ _ _\n(type WORDS, delete, hint, video, x, back)\n", Host.Screen());
        Assert.Equal(1, PlayerPrefs.GetInt("ch1_lv1_complete", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("ch1_lv2_unlocked", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("ch1_lv3_unlocked", 0));
    }

    [Fact]
    public void AHintRevealsTheNextLetterAndSpendsOne()
    {
        // Two hints taken from 3 leave 1, and the count is saved at once.
        Assert.Contains("hints 1 | video ready\n<batu>\nB A _ _\n", Play("chapter 1 A", "stage 1", "type X", "hint", "hint"));
        Assert.Equal(1, PlayerPrefs.GetInt("hint", 0));
    }

    [Fact]
    public void NoHintLeftDoesNothing()
    {
        // BATU solves stage 1; three hints spend all three with one sfxConfirm each, and the
        // fourth, with none left, neither sounds nor reveals.
        Assert.Contains("hints 0 | video ready\n<kopi> <susu>\nK O P _   _ _ _ _\n", Play("chapter 1 A", "stage 1", "type BATU", "hint", "hint", "hint", "hint"));
        Assert.Equal(3, Played("sfxConfirm"));
    }

    [Fact]
    public void TheLastHintFillsTheWholeAnswerAndSolvesIt()
    {
        // The video raises 3 to 8; four hints leave 4 and reveal every letter of BATU, which
        // solves the stage.
        Assert.StartsWith("== PEMAIN KE-2 | hints 4", Play("chapter 1 A", "stage 1", "video", "hint", "hint", "hint", "hint"));
        Assert.Equal(1, Played("sfxCorrect"));
    }

    [Fact]
    public void TheVideoGivesFiveHintsThenWaitsFiveSeconds()
    {
        Assert.Contains("hints 8", Play("chapter 1 A", "stage 1", "video", "video"));
        Assert.Equal(8, PlayerPrefs.GetInt("hint", 0));
        // A second video right away gives nothing; after five seconds it gives 5 more, taking 8 to
        // 13.
        Assert.Contains("hints 13", Play("wait 5", "video"));
    }

    [Theory]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void AVideoNotWatchedToTheEndGivesNoHint(ShowResult result)
    {
        Advertisement.result = result;
        Assert.Contains("hints 3 | video ready", Play("chapter 1 A", "stage 1", "video"));
    }

    [Fact]
    public void AVideoNotReadyGreysTheButtonAndGivesNoHint()
    {
        Advertisement.ready = false;
        Assert.Contains("hints 3 | video grey", Play("chapter 1 A", "stage 1", "video"));
    }

    [Fact]
    public void BackFromAPuzzleShowsTheGridAtOnce()
    {
        Play("chapter 1 A", "stage 1");
        _console.GetStringBuilder().Clear();
        Host.Command("back");
        // One frame only: coming back from a puzzle, all six buttons are already shown and no
        // pop-up sound plays.
        PlayerLoop.RunFrame(Host.FRAME_TIME);
        Assert.Equal(6, Buttons());
        Assert.Equal(0, Played("sfxPopUp"));
        Assert.Equal(1, Played("sfxCancel"));
    }

    [Fact]
    public void TheGridIsRevealedOneButtonAtATimeFromTheChapterMenu()
    {
        Host.Command("chapter 1 A");
        // One frame shows only the first button; Settle reveals the other five, with one sound per
        // button.
        PlayerLoop.RunFrame(Host.FRAME_TIME);
        Assert.Equal(1, Buttons());
        Host.Settle();
        Assert.Equal(6, Buttons());
        Assert.Equal(6, Played("sfxPopUp"));
    }

    [Fact]
    public void ARestartKeepsProgressAndHints()
    {
        Play("chapter 1 A", "stage 1", "type BATU", "hint");
        // A second Build reads progress and hints back from PlayerPrefs.
        Host.Build();
        Host.Settle();
        Assert.Contains("[1 complete] [2 open] [3 locked]", Play("chapter 1 A"));
        Assert.Contains("hints 2", Play("stage 2"));
    }

    [Fact]
    public void AFullWrongAnswerSoundsWrongAndStaysEditable()
    {
        Assert.Contains("\n_ _ _ _\n", Play("chapter 1 A", "stage 1", "delete"));
        Assert.Contains("\nB A T X\n", Play("type BATX"));
        Assert.Equal(1, Played("sfxWrong"));
        Assert.Contains("PEMAIN KE-2", Play("delete", "type U"));
    }

    [Fact]
    public void LetterBoxesWrapPastFifteenLetters()
    {
        UnlockAll();
        Assert.Contains("\n_ _ _ _   _ _ _ _ _ _   _ _ _\n_ _ _ _ _ _   _ _ _ _ _\n", Play("chapter 1 A", "stage 5"));
    }

    [Theory]
    [InlineData(1, 0.6f)]
    [InlineData(4, 0.5f)]
    [InlineData(6, 0.3125f)]
    public void IconsShrinkWithTheNumberOfWords(int stage, float scale)
    {
        UnlockAll();
        Play("chapter 1 A", "stage " + stage);
        // Compares the container's x scale exactly, so the computed scale must equal the float
        // literal.
        Assert.Equal(scale, Host._puzzle.transform.Find("Container/Anchor (UpperCenter)/QUIZ/_QuizImage/IconContainer").localScale.x);
    }

    [Theory]
    [InlineData(2, "RUMAH", "[1 open] [2 complete]\n")]
    [InlineData(3, "BUKU", "[1 open] [2 open] [3 complete]\n")]
    public void TheChaptersLastStageReturnsToTheGrid(int chapter, string answer, string buttons)
    {
        UnlockAll();
        Assert.Contains(buttons, Play("chapter " + chapter + " A", "stage " + chapter, "type " + answer));
    }

    [Fact]
    public void TheXKeyRevealsALetterWithoutSpendingAHint()
    {
        Assert.Contains("hints 3 | video ready\n<batu>\nB _ _ _\n", Play("chapter 1 A", "stage 1", "x"));
    }
}

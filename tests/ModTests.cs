/*
 * Drives the mod through the text-frame game. Each test loads the mod with its own empty save
 * folder, clicks lines by their text, and checks the numbered lines of the resulting frame or the
 * captured console output. Play turns a text step into a click on that line's number, while drag
 * and type steps pass through unchanged as commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class ModTests
{
    private const string Medicine = "Priority: important|[ ] simple meal|[ ] fine meal|[x] herbal medicine|[x] medicine|[ ] steel";
    private const string Defaults = "Meals|Medicine|Raw materials|Manage presets";
    private static readonly string Mod = Path.Combine(AppContext.BaseDirectory, "../../../../src");
    private readonly string saveData = Directory.CreateTempSubdirectory().FullName;
    private readonly StringWriter output = new StringWriter();
    private List<string> screen;

    public ModTests()
    {
        // Captures console output, where the stubs print logged errors and rejected names, so
        // tests can assert on it.
        Console.SetOut(output);
        screen = Game.Load(Mod, saveData);
    }

    /// <summary>
    /// Gives the index of the first line at or after from that begins with the text, or -1 if there
    /// is none.
    /// </summary>
    private int At(string line, int from = 0) => screen.FindIndex(from, l => l.StartsWith(line));

    /// <summary>
    /// Joins with | the count lines that follow the first line beginning with after, the form the
    /// constants above use.
    /// </summary>
    private string Lines(string after, int count = 6) => string.Join("|", screen.Skip(At(after) + 1).Take(count));

    // A step is a command, "A>B" (the first B after A), or the last line that is, else begins with, the text.
    private void Play(params string[] steps)
    {
        foreach (string step in steps)
        {
            string[] row = step.Split('>');
            int line = row.Length > 1 ? At(row[1], At(row[0])) : screen.LastIndexOf(step);
            if (line < 0) line = screen.FindLastIndex(l => l.StartsWith(step));
            // Line indexes count from 0 while frames number from 1; an unmatched step gives click
            // 0, which no line takes.
            screen = Game.Do(step.StartsWith("drag") || step.StartsWith("type") ? step : "click " + (line + 1));
        }
    }

    [Fact]
    public void LoadingAddsTheDesignatorAndThePresetDefs()
    {
        Play("Stockpile", "Presets");
        Assert.Equal(Defaults, Lines("FloatMenu", 9));
    }

    [Fact]
    public void PlacingCopiesThePanelToTheZone()
    {
        // Dragging from 0 0 to 1 2 covers x 0..1 and z 0..2, so 6 cells; steel, cleared before the
        // drag, is missing, while wood, cleared after it, stays in the zone.
        Play("Stockpile", "Priority", "Critical", "[x] steel", "drag 0 0 1 2", "[x] wood");
        Assert.Equal("Stockpile zone 1: 6 cells, critical, simple meal, fine meal, herbal medicine, medicine, wood, silver", screen[1]);
    }

    [Fact]
    public void TheDesignatorFollowsTheSelectedZone()
    {
        Play("Stockpile", "Priority", "Critical", "drag 0 0 0 0", "Priority", "Low", "Stockpile zone 1");
        // screen[2] is the panel's priority line, which follows the designator line and the zone
        // line.
        Assert.Equal("Priority: critical", screen[2]);
        Play("Priority", "Low", "Stockpile");
        Assert.Equal("Priority: critical", screen[2]);
        Play("Stockpile zone 1", "Stockpile");
        Assert.Equal("Priority: normal", screen[2]);
    }

    [Fact]
    public void APresetSetsThePanel()
    {
        Play("Stockpile", "Presets", "Medicine");
        Assert.Equal(Medicine, Lines("Stockpile"));
    }

    [Fact]
    public void ManagingPresets()
    {
        Play("Stockpile", "Presets", "Manage presets", "New preset", "New Preset", "Priority", "Preferred", "[ ] steel");
        Assert.Equal("Priority: preferred|[ ] simple meal", Lines("New preset", 2));
        Assert.Contains("[x] steel", screen.Skip(At("New preset")));
        Play("Presets", "Medicine");
        Assert.Equal(Medicine, Lines("New preset"));
        Play("New Preset>ReorderUp", "Meals>Delete");
        Assert.True(At("Meals") < 0 && At("Medicine") < At("New Preset") && At("New Preset") < At("Raw materials"));
    }

    [Fact]
    public void RenamingRefusesEmptyAndUsedNames()
    {
        // type followed by a space sets an empty name, and Medicine is already used by another
        // preset; both are refused and keep the dialog open.
        Play("Stockpile", "Presets", "Manage presets", "Meals>Rename", "type ", "OK", "type Medicine", "OK");
        Assert.Contains("NameIsInvalid\nNameIsInUse\n", output.ToString());
        Assert.Contains("Meals", screen);
        Play("type Food", "OK");
        Assert.True(At("Dialog_RenamePreset") < 0 && At("Meals") < 0 && At("Food") > 0);
    }

    [Fact]
    public void SavedPresetsLoadAtTheNextStart()
    {
        Play("Stockpile", "Presets", "Manage presets", "Meals>ReorderDown", "Raw materials>Delete", "Save");
        Assert.True(At("Dialog_ManagePresets") < 0);
        screen = Game.Load(Mod, saveData);
        Play("Stockpile", "Presets");
        Assert.Equal("Medicine|Meals|Manage presets", Lines("FloatMenu", 9));
        Play("Medicine");
        Assert.Equal(Medicine, Lines("Stockpile"));
        // Corrupt XML makes loading log an error and fall back to the default presets.
        File.WriteAllText(Path.Combine(saveData, "BetterStockpilePresets.xml"), "<broken");
        screen = Game.Load(Mod, saveData);
        Play("Stockpile", "Presets");
        Assert.Contains("Error: Exception loading stockpile presets", output.ToString());
        Assert.Equal(Defaults, Lines("FloatMenu", 9));
    }
}

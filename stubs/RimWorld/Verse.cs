// Stand-in for RimWorld's API (Verse), written from the mod's calls: defs, saving and a UI of numbered text lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Verse;

public class StaticConstructorOnStartup : Attribute { }

public class Def
{
    public string defName, label;

    public string LabelCap => label.CapitalizeFirst();

    public virtual void ResolveReferences() { }
}

public static class DefDatabase<T> where T : Def
{
    private static List<T> defs = new List<T>();

    public static IEnumerable<T> AllDefs => defs;

    // Replaces a def of the same name: the game loads the mod anew at each start.
    public static void Add(T def)
    {
        defs.RemoveAll(d => d.defName == def.defName);
        defs.Add(def);
    }

    /// <summary>
    /// A missing name gives null here without logging, unlike RimWorld's GetNamed, which logs an
    /// error by default.
    /// </summary>
    public static T GetNamed(string defName) => defs.Find(d => d.defName == defName);
}

public class ThingDef : Def { }

public class SpecialThingFilterDef : Def { }

public class KeyBindingDef : Def { }

public class ThingFilter : IExposable
{
    public List<string> thingDefs = new List<string>();
    internal List<ThingDef> allowed = new List<ThingDef>();

    public bool Allows(ThingDef def) => allowed.Contains(def);

    public void SetAllow(ThingDef def, bool allow)
    {
        allowed.Remove(def);
        if (allow) allowed.Add(def);
    }

    public void ResolveReferences() => allowed = thingDefs.Select(DefDatabase<ThingDef>.GetNamed).ToList();

    public void ExposeData()
    {
        thingDefs = allowed.Select(d => d.defName).ToList();
        Scribe_Collections.LookList(ref thingDefs, "thingDefs");
        ResolveReferences();
    }
}

public struct IntVec3
{
    public int x, z;
}

public abstract class Zone
{
    public string label;
    public List<IntVec3> cells = new List<IntVec3>();
}

public class ZoneManager
{
    public List<Zone> zones = new List<Zone>();
}

public class Map
{
    public ZoneManager zoneManager = new ZoneManager();
}

public class Selector
{
    public object FirstSelectedObject { get; set; }
}

public static class Find
{
    public static Selector Selector;
    public static Map VisibleMap;
    public static WindowStack WindowStack;
}

public class Designator
{
    public string defaultLabel, defaultDesc;
    public Texture2D icon;
    public KeyBindingDef hotKey;

    public virtual void Selected() { }

    public virtual void SelectedUpdate() { }

    public virtual void DoExtraGuiControls(float leftX, float bottomY) { }
}

public interface IExposable
{
    void ExposeData();
}

public enum LoadSaveMode { Inactive, Saving, LoadingVars }

public static class Scribe
{
    public static LoadSaveMode mode;
    internal static XElement cur;

    public static void InitLoading(string filePath)
    {
        cur = XDocument.Load(filePath).Root;
        mode = LoadSaveMode.LoadingVars;
    }

    public static void ForceStop() => mode = LoadSaveMode.Inactive;

    internal static XElement Child(string label, object value = null)
    {
        if (mode == LoadSaveMode.LoadingVars) return cur.Element(label);
        cur.Add(new XElement(label, value));
        return (XElement)cur.LastNode;
    }

    internal static void Enter(XElement node, Action body)
    {
        XElement parent = cur;
        cur = node;
        body();
        cur = parent;
    }
}

public static class Scribe_Values
{
    /// <summary>
    /// Always writes the value when saving, and leaves it unchanged when its node is missing on
    /// load; RimWorld skips values equal to the default and resets missing ones to it.
    /// </summary>
    public static void LookValue<T>(ref T value, string label)
    {
        XElement node = Scribe.Child(label, value);
        if (Scribe.mode == LoadSaveMode.LoadingVars && node != null) value = (T)ParseHelper.FromString(node.Value, typeof(T));
    }
}

public static class Scribe_Deep
{
    public static void LookDeep<T>(ref T target, string label, params object[] ctorArgs) where T : IExposable
    {
        XElement node = Scribe.Child(label);
        if (node == null) return;
        if (Scribe.mode == LoadSaveMode.LoadingVars) target = (T)Activator.CreateInstance(typeof(T), ctorArgs);
        Scribe.Enter(node, target.ExposeData);
    }
}

public static class Scribe_Collections
{
    public static void LookList<T>(ref List<T> list, string label)
    {
        XElement node = Scribe.Child(label);
        if (node == null) return;
        bool deep = typeof(IExposable).IsAssignableFrom(typeof(T));
        if (Scribe.mode == LoadSaveMode.Saving) list.ForEach(item => node.Add(new XElement("li", deep ? null : (object)item)));
        List<XElement> lis = node.Elements("li").ToList();
        if (Scribe.mode == LoadSaveMode.LoadingVars) list = lis.Select(li => deep ? Activator.CreateInstance<T>() : (T)ParseHelper.FromString(li.Value, typeof(T))).ToList();
        for (int i = 0; deep && i < lis.Count; i++)
            Scribe.Enter(lis[i], ((IExposable)list[i]).ExposeData);
    }
}

public static class ParseHelper
{
    public static object FromString(string str, Type type) => type.IsEnum ? Enum.Parse(type, str) : Convert.ChangeType(str, type);
}

public static class CrossRefResolver
{
    /// <summary>
    /// Empty here; RimWorld resolves the references recorded while loading.
    /// </summary>
    public static void ResolveAllCrossReferences() { }
}

public static class PostLoadInitter
{
    public static void DoAllPostLoadInits() => Scribe.ForceStop();
}

public static class SafeSaver
{
    /// <summary>
    /// Writes straight to the path; RimWorld's SafeSaver first writes a temporary file and swaps it
    /// in, so a failed save leaves the old file in place.
    /// </summary>
    public static void Save(string path, string documentElementName, Action saveAction)
    {
        Scribe.mode = LoadSaveMode.Saving;
        Scribe.cur = new XElement(documentElementName);
        saveAction();
        Scribe.ForceStop();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        Scribe.cur.Save(path);
    }
}

public static class GenFilePaths
{
    public static string SaveDataFolderPath;
}

public static class Log
{
    public static void Error(string text) => Console.WriteLine("Error: " + text);
}

public static class Translator
{
    public static Dictionary<string, string> keyed = new Dictionary<string, string>();

    public static string Translate(this string key) => keyed.ContainsKey(key) ? keyed[key] : key;
}

public static class GenText
{
    public static string CapitalizeFirst(this string str) => str.Length == 0 ? str : char.ToUpper(str[0]) + str.Substring(1);
}

public static class ContentFinder<T> where T : Texture2D, new()
{
    /// <summary>
    /// Loads nothing: it gives a new texture whose name is the path, where RimWorld loads the
    /// texture from content and gives null if it is missing.
    /// </summary>
    public static T Get(string itemPath) => new T { name = itemPath };
}

public struct AcceptanceReport
{
    public bool Accepted;
    public string Reason;

    public static AcceptanceReport WasRejected(string reason) => new AcceptanceReport { Reason = reason };

    public static implicit operator AcceptanceReport(bool accepted) => new AcceptanceReport { Accepted = accepted };
}

public enum GameFont { Small }

public enum WindowLayer { GameUI }

public enum UIDirection { RightThenUp }

public enum MenuOptionPriority { Default }

public static class UI
{
    public static int screenHeight;
    public static List<string> lines;
    public static int click;
    public static string typed;

    public static bool Line(string text)
    {
        lines.Add(text);
        return click == lines.Count;
    }
}

public static class Text
{
    public static GameFont Font;

    /// <summary>
    /// Width is a fixed 7 per character and height is 0, rather than being measured with a font as
    /// in RimWorld.
    /// </summary>
    public static Vector2 CalcSize(string text) => new Vector2(text.Length * 7f, 0f);
}

public static class GenUI
{
    public static Rect ContractedBy(this Rect rect, float margin) => new Rect(0f, 0f, rect.width - 2f * margin, rect.height - 2f * margin);

    public static Rect LeftPartPixels(this Rect rect, float width) => new Rect(0f, 0f, width, rect.height);

    /// <summary>
    /// Rects carry no position here, so this is the same as LeftPartPixels; RimWorld's version
    /// gives the strip at the rect's right edge.
    /// </summary>
    public static Rect RightPartPixels(this Rect rect, float width) => rect.LeftPartPixels(width);
}

public static class UIHighlighter
{
    public static void HighlightOpportunity(Rect rect, string text) { }
}

public static class Widgets
{
    public static bool ButtonText(Rect rect, string label, bool drawBackground, bool doMouseoverSound, bool active) => UI.Line(label);

    // Covers the line drawn just before it.
    public static bool ButtonInvisible(Rect butRect, bool doMouseoverSound) => UI.click == UI.lines.Count;

    public static void DrawHighlightIfMouseover(Rect rect) { }

    public static void DrawHighlightSelected(Rect rect) => UI.Line("selected");
}

public class WidgetRow
{
    public WidgetRow(float x, float y, UIDirection growDirection, float maxWidth, float gap) { }

    public Rect Label(string text, float width)
    {
        UI.Line(text);
        return new Rect(0f, 0f, width, 24f);
    }

    public void Gap(float width) { }

    public bool ButtonIcon(Texture2D tex, string tooltip) => UI.Line(tex.name.Split('/').Last());

    public bool ButtonText(string label, string tooltip, bool drawBackground, bool doMouseoverSound) => UI.Line(label);
}

public class Listing_Standard
{
    public float ColumnWidth { get; set; }

    public Listing_Standard(Rect rect) { }

    public bool ButtonText(string label, string highlightTag) => UI.Line(label);

    public Rect GetRect(float height) => new Rect(0f, 0f, ColumnWidth, height);

    public void End() { }
}

public abstract class Window
{
    public bool doCloseX;

    public virtual Vector2 InitialSize => new Vector2(500f, 500f);

    public abstract void DoWindowContents(Rect inRect);

    public void Close() => Find.WindowStack.windows.Remove(this);
}

public class WindowStack
{
    public List<Window> windows = new List<Window>();

    public void Add(Window window) => windows.Add(window);

    public void ImmediateWindow(int ID, Rect rect, WindowLayer layer, Action doWindowFunc, bool doBackground, bool absorbInputAroundWindow, float shadowAlpha) => doWindowFunc();
}

public class FloatMenuOption
{
    public string Label;
    public Action action;

    public FloatMenuOption(string label, Action action, MenuOptionPriority priority, Action mouseoverGuiAction, object revalidateClickTarget, float extraPartWidth, Func<Rect, bool> extraPartOnGUI, object revalidateWorldClickTarget)
    {
        Label = label;
        this.action = action;
    }
}

public class FloatMenu : Window
{
    private List<FloatMenuOption> options;

    public FloatMenu(List<FloatMenuOption> options) => this.options = options;

    public override void DoWindowContents(Rect inRect)
    {
        foreach (FloatMenuOption option in options.Where(o => UI.Line(o.Label)).ToList())
        {
            Close();
            option.action();
        }
    }
}

public abstract class Dialog_Rename : Window
{
    protected string curName;

    protected abstract void SetName(string name);

    protected virtual AcceptanceReport NameIsValid(string name) => name.Length != 0;

    public override void DoWindowContents(Rect inRect)
    {
        curName = UI.typed ?? curName;
        UI.Line("Name: " + curName);
        if (!UI.Line("OK")) return;
        AcceptanceReport report = NameIsValid(curName);
        // A rejected name is printed to the console here, where RimWorld shows it as an on-screen
        // message.
        if (!report.Accepted) Console.WriteLine(report.Reason ?? "NameIsInvalid".Translate());
        else
        {
            SetName(curName);
            Close();
        }
    }
}

// Stand-in for RimWorld's API (RimWorld), written from the mod's calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld;

public enum StoragePriority { Unstored, Low, Normal, Preferred, Important, Critical }

public static class StoragePriorityUtility
{
    /// <summary>
    /// Gives the lowercased enum name, not a translated label as RimWorld does.
    /// </summary>
    public static string Label(this StoragePriority p) => p.ToString().ToLower();
}

public enum StorageSettingsPreset { DefaultStockpile }

public class StorageSettings : IExposable
{
    public StoragePriority priority = StoragePriority.Normal;
    public ThingFilter filter = new ThingFilter();

    public StoragePriority Priority { get => priority; set => priority = value; }

    public void CopyFrom(StorageSettings other)
    {
        priority = other.priority;
        filter.allowed = new List<ThingDef>(other.filter.allowed);
    }

    public void SetFromPreset(StorageSettingsPreset preset) => filter.allowed = DefDatabase<ThingDef>.AllDefs.ToList();

    public void ExposeData()
    {
        Scribe_Values.LookValue(ref priority, "priority");
        Scribe_Deep.LookDeep(ref filter, "filter");
    }
}

public interface IStoreSettingsParent
{
    StorageSettings GetStoreSettings();
}

public class Zone_Stockpile : Zone, IStoreSettingsParent
{
    public StorageSettings settings = new StorageSettings();

    public Zone_Stockpile(StorageSettingsPreset preset, ZoneManager zoneManager)
    {
        label = "Stockpile zone " + (zoneManager.zones.Count + 1);
        settings.SetFromPreset(preset);
    }

    public StorageSettings GetStoreSettings() => settings;
}

public class Designator_ZoneAddStockpile : Designator
{
    protected virtual Zone MakeNewZone() => new Zone_Stockpile(StorageSettingsPreset.DefaultStockpile, Find.VisibleMap.zoneManager);

    public void DesignateMultiCell(IEnumerable<IntVec3> cells)
    {
        Zone zone = MakeNewZone();
        zone.cells.AddRange(cells);
        Find.VisibleMap.zoneManager.zones.Add(zone);
    }
}

public static class KeyBindingDefOf
{
    public static KeyBindingDef Misc1 = new KeyBindingDef();
}

public class MainTabWindow_Architect
{
    public float WinHeight;
}

public class MainTabDef : Def
{
    public MainTabWindow_Architect Window = new MainTabWindow_Architect();
}

public static class MainTabDefOf
{
    public static MainTabDef Architect = new MainTabDef();
}

public static class ThingFilterUI
{
    /// <summary>
    /// Draws nothing and ignores the rect, scroll position, parent filter, open mask and hidden
    /// defs: every ThingDef becomes one clickable line, where RimWorld draws a scrollable tree of
    /// categories.
    /// </summary>
    public static void DoThingFilterConfigWindow(Rect rect, ref Vector2 scrollPosition, ThingFilter filter, ThingFilter parentFilter, int openMask, IEnumerable<ThingDef> forceHiddenDefs, IEnumerable<SpecialThingFilterDef> forceHiddenFilters)
    {
        foreach (ThingDef def in DefDatabase<ThingDef>.AllDefs)
        {
            bool allows = filter.Allows(def);
            if (UI.Line((allows ? "[x] " : "[ ] ") + def.label)) filter.SetAllow(def, !allows);
        }
    }
}

/*
 * A stockpile zone designator that carries its own storage settings and copies them into each
 * stockpile zone it creates. While the designator is active, an immediate window above the
 * architect tab edits those settings: a priority menu, a thing filter, and a presets menu that
 * either copies a saved preset in or opens the preset manager. On selection, the settings are
 * copied from the currently selected storage object if there is one, or reset to the default
 * stockpile preset otherwise. After that, SelectedUpdate copies them again whenever the selected
 * object changes.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace BetterStockpileDesignator
{
    public class Designator_BetterStockpile : Designator_ZoneAddStockpile
    {
        /// <summary>
        /// Working settings shared by the window, Selected, SelectedUpdate and MakeNewZone; zones
        /// receive them through CopyFrom rather than holding this object.
        /// </summary>
        private StorageSettings settings;

        /// <summary>
        /// Scroll offset of the filter list, kept in a field because the window is rebuilt every
        /// frame.
        /// </summary>
        private Vector2 scrollPosition;


        private IStoreSettingsParent SelectedSettingsParent
        {
            get
            {
                // Null when nothing is selected or when the first selected object has no storage
                // settings.
                return Find.Selector.FirstSelectedObject as IStoreSettingsParent;
            }
        }

        protected override Zone MakeNewZone()
        {
            // The zone starts from the default preset, and the next line then overwrites its
            // settings with the working ones.
            var zone = new Zone_Stockpile(StorageSettingsPreset.DefaultStockpile, Find.VisibleMap.zoneManager);
            zone.settings.CopyFrom(this.settings);
            return zone;
        }


        public Designator_BetterStockpile()
        {
            this.settings = new StorageSettings();
            // Gives the working settings a usable filter from construction, before Selected first
            // runs.
            this.settings.SetFromPreset(StorageSettingsPreset.DefaultStockpile);
            this.defaultLabel = "Stockpile".Translate();
            this.defaultDesc = "DesignatorZoneCreateStorageResourcesDesc".Translate();
            this.icon = ContentFinder<Texture2D>.Get("UI/Designators/ZoneCreate_Stockpile");
            this.hotKey = KeyBindingDefOf.Misc1;
        }

        public override void DoExtraGuiControls(float leftX, float bottomY)
        {
            base.DoExtraGuiControls(leftX, bottomY);
            // The window is 300 wide and 480 tall, and its bottom sits 35 pixels plus the
            // architect window height above the screen bottom; e.g. screen height 1080 and
            // WinHeight 400 give y = 1080 - 35 - 400 - 480 = 165.
            var screenRect = new Rect(leftX, UI.screenHeight - 35 - ((MainTabWindow_Architect)MainTabDefOf.Architect.Window).WinHeight - 480f, 300f, 480f);
            // The fixed id lets the window stack treat each frame's call as the same window.
            Find.WindowStack.ImmediateWindow(2145132, screenRect, WindowLayer.GameUI, () =>
            {
                // A 10 pixel margin on every side leaves a 280 by 460 drawing area.
                Rect inRect = new Rect(0.0f, 0.0f, 300f, 480f).ContractedBy(10f);
                GUI.BeginGroup(inRect);
                Text.Font = GameFont.Small;
                Rect priorityRect = new Rect(0.0f, 0.0f, 160f, 29f);
                if (Widgets.ButtonText(priorityRect, "Priority".Translate() + ": " + this.settings.Priority.Label(), true, false, true))
                {
                    List< FloatMenuOption> opts = new List<FloatMenuOption>();
                    foreach (StoragePriority priority in Enum.GetValues(typeof(StoragePriority)))
                    {
                        // Unstored is left out of the menu, so a zone can't be set to store
                        // nothing.
                        if (priority == StoragePriority.Unstored) continue;
                        // Each option's lambda captures its own loop value, so picking it sets
                        // that priority.
                        opts.Add(new FloatMenuOption(priority.Label().CapitalizeFirst(), () =>
                        {
                            this.settings.Priority = priority;
                        }, MenuOptionPriority.Default, null, null, 0.0f, null, null));
                    }
                    Find.WindowStack.Add(new FloatMenu(opts));
                }
                UIHighlighter.HighlightOpportunity(priorityRect, "StoragePriority");
                // The filter starts 35 down, below the 29 pixel priority button. It is 70 shorter
                // than the area, so with 460 it ends at 425 and leaves room for the 29 pixel
                // presets button at 431.
                Rect outRect = new Rect(0.0f, 35f, inRect.width, inRect.height - 70f);
                ThingFilterUI.DoThingFilterConfigWindow(outRect, ref this.scrollPosition, this.settings.filter, null, 8, null, null);
                outRect = new Rect(0.0f, inRect.height - 29f, inRect.width, 29f);
                if (Widgets.ButtonText(outRect, "Presets".Translate(), true, false, true))
                {
                    List<FloatMenuOption> opts = new List<FloatMenuOption>();
                    foreach (StoragePreset preset in StoragePresets.Presets)
                    {
                        // Held in a local so that each menu option applies the settings of its own
                        // preset.
                        StorageSettings presetsettings = preset.settings;
                        opts.Add(new FloatMenuOption(preset.Name, () =>
                        {
                            this.settings.CopyFrom(presetsettings);
                        }, MenuOptionPriority.Default, null, null, 0.0f, null, null));
                    }
                    opts.Add(new FloatMenuOption("ManagePresets".Translate(), () =>
                    {
                        Find.WindowStack.Add(new Dialog_ManagePresets());
                    }, MenuOptionPriority.Default, null, null, 0.0f, null, null));
                    Find.WindowStack.Add(new FloatMenu(opts));
                }
                GUI.EndGroup();
            }, true, false, 1f);
        }

        /// <summary>
        /// Storage object whose settings were copied last; SelectedUpdate compares against it to
        /// notice a change of selection.
        /// </summary>
        private IStoreSettingsParent LastSelectedSettingsParent;

        public override void Selected()
        {
            base.Selected();
            // Cleared first so that a stale object from an earlier activation isn't mistaken for
            // the current one.
            LastSelectedSettingsParent = null;
            if (SelectedSettingsParent != null)
            {
                settings.CopyFrom(SelectedSettingsParent.GetStoreSettings());
                LastSelectedSettingsParent = SelectedSettingsParent;
            }
            else
            {
                // With no storage selected, any edits from earlier use are discarded and the
                // defaults return.
                settings.Priority = StoragePriority.Normal;
                settings.SetFromPreset(StorageSettingsPreset.DefaultStockpile);
            }
        }

        public override void SelectedUpdate()
        {
            base.SelectedUpdate();
            // Copying only on change matters: copying every frame would overwrite edits made in
            // the window straight away.
            if (SelectedSettingsParent != LastSelectedSettingsParent)
            {
                LastSelectedSettingsParent = SelectedSettingsParent;
                // If the selection was cleared, the working settings keep their last values.
                if (SelectedSettingsParent != null)
                {
                    settings.CopyFrom(SelectedSettingsParent.GetStoreSettings());
                }
            }
        }
    }
}

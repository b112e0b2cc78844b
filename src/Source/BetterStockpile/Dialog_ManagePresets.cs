/*
 * A window that manages the shared preset list. The left column lists every preset, with rename,
 * move up, move down and delete controls on each row. The right column edits the priority and
 * filter of the preset whose name was last clicked. All edits act directly on
 * StoragePresets.Presets and the preset objects it holds. Only the Save button writes the list to
 * disk, through StoragePresets.Save, and then closes the window.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace BetterStockpileDesignator
{
    /// <summary>
    /// The attribute makes the static constructor run during game startup, so the button textures
    /// below are loaded then.
    /// </summary>
    [StaticConstructorOnStartup]
    internal class Dialog_ManagePresets : Window
    {
        public Dialog_ManagePresets()
        {
            this.doCloseX = true;
        }

        public override Vector2 InitialSize => new Vector2(640, 540);

        private static Texture2D DeleteX = ContentFinder<Texture2D>.Get("UI/Buttons/Delete");

        private static Texture2D ReorderDown = ContentFinder<Texture2D>.Get("UI/Buttons/ReorderDown");

        private static Texture2D ReorderUp = ContentFinder<Texture2D>.Get("UI/Buttons/ReorderUp");

        /// <summary>
        /// Preset shown in the right column; it stays null until a row name is clicked, and the
        /// right column is hidden while it is null.
        /// </summary>
        private StoragePreset selected;

        private Vector2 scrollPosition;

        public override void DoWindowContents(Rect inRect)
        {
            Listing_Standard listing = new Listing_Standard(inRect.LeftPartPixels(300f));
            listing.ColumnWidth = 300f;

            // Amount of space the rightside buttons take up
            float rightside = Text.CalcSize("Rename".Translate()).x + 16f + 24f + 8f + 24f + 24f + 8f;

            // Save sits above the list and closes the window after writing.
            if (listing.ButtonText("Save".Translate(), null))
            { 
                StoragePresets.Save();
                Close();
            }

            // An index loop is used because the up and down buttons swap neighbouring list entries
            // in place while the rows are drawn.
            for (var i = 0; i < StoragePresets.Presets.Count; i++)
            {
                var preset = StoragePresets.Presets[i];
                Rect rect = listing.GetRect(24f);
                Widgets.DrawHighlightIfMouseover(rect);
                if (this.selected == preset)
                {
                    Widgets.DrawHighlightSelected(rect);
                }
                GUI.BeginGroup(rect);
                // Row widgets are placed left to right within the 300 pixel column, with a 4 pixel
                // gap between them.
                WidgetRow widgetRow = new WidgetRow(0f, 0f, UIDirection.RightThenUp, 300f, 4f);
                // The label gets whatever width the buttons leave, so the buttons stay inside the
                // column.
                Rect nameRect = widgetRow.Label(preset.Name, 300f - rightside);
                if (Widgets.ButtonInvisible(nameRect, false))
                {
                    this.selected = preset;
                }

                // The first row has no up button, so a 28 pixel gap, a 24 pixel icon plus its 4
                // pixel spacing, keeps the later buttons aligned with the other rows.
                if (i == 0)
                    widgetRow.Gap(28f);
                else
                {
                    if (widgetRow.ButtonIcon(ReorderUp, null))
                    {
                        // Swaps the entry with the one before it; since the list is shared, the
                        // designator's menu and the next save both follow the new order.
                        StoragePreset tempPreset = StoragePresets.Presets[i];
                        StoragePresets.Presets[i] = StoragePresets.Presets[i - 1];
                        StoragePresets.Presets[i - 1] = tempPreset;
                    }
                }
                // The last row has no down button and uses the same 28 pixel gap in its place.
                if (i == StoragePresets.Presets.Count - 1)
                    widgetRow.Gap(28f);
                else
                {
                    if (widgetRow.ButtonIcon(ReorderDown, null))
                    {
                        StoragePreset tempPreset = StoragePresets.Presets[i];
                        StoragePresets.Presets[i] = StoragePresets.Presets[i + 1];
                        StoragePresets.Presets[i + 1] = tempPreset;
                    }
                }

                if (widgetRow.ButtonText("Rename".Translate(), null, true, false)) {
                    // The rename dialog writes the new name straight onto this preset object.
                    Find.WindowStack.Add(new Dialog_RenamePreset(preset));
                }

                if (widgetRow.ButtonIcon(DeleteX, null))
                {
                    // Removes the preset from the shared list, so the designator's menu stops
                    // offering it straight away.
                    StoragePresets.Presets.Remove(preset);
                }

                GUI.EndGroup();
            }
            if (listing.ButtonText("NewPreset".Translate(), null))
            {
                // The name isn't checked against other names here, so adding twice gives two
                // presets called "New Preset".
                StoragePresets.Presets.Add(new StoragePreset()
                {
                    Name = "New Preset",
                    settings = new StorageSettings()
                });
            }
            listing.End();

            if (selected != null)
            {
                // Edits the selected preset's own settings, with the same layout as the designator
                // window but using this window's full height.
                Rect rect = inRect.RightPartPixels(300f);
                GUI.BeginGroup(rect);
                Text.Font = GameFont.Small;
                Rect priorityRect = new Rect(0f, 0f, 160f, 29f);
                if (Widgets.ButtonText(priorityRect, "Priority".Translate() + ": " + this.selected.settings.Priority.Label(), true, false, true))
                {
                    List<FloatMenuOption> opts = new List<FloatMenuOption>();
                    foreach (StoragePriority priority in Enum.GetValues(typeof(StoragePriority)))
                    {
                        if (priority == StoragePriority.Unstored) continue;
                        opts.Add(new FloatMenuOption(priority.Label().CapitalizeFirst(), () =>
                        {
                            this.selected.settings.Priority = priority;
                        }, MenuOptionPriority.Default, null, null, 0.0f, null, null));
                    }
                    Find.WindowStack.Add(new FloatMenu(opts));
                }
                UIHighlighter.HighlightOpportunity(priorityRect, "StoragePriority");
                Rect outRect = new Rect(0.0f, 35f, rect.width, rect.height - 70f);
                ThingFilterUI.DoThingFilterConfigWindow(outRect, ref this.scrollPosition, this.selected.settings.filter, null, 8, null, null);
                outRect = new Rect(0.0f, rect.height - 29f, rect.width, 29f);
                // Copies another preset's settings into the selected one.
                if (Widgets.ButtonText(outRect, "Presets".Translate(), true, false, true))
                {
                    List<FloatMenuOption> opts = new List<FloatMenuOption>();
                    foreach (StoragePreset preset in StoragePresets.Presets)
                    {
                        StorageSettings presetsettings = preset.settings;
                        opts.Add(new FloatMenuOption(preset.Name, () =>
                        {
                            this.selected.settings.CopyFrom(presetsettings);
                        }, MenuOptionPriority.Default, null, null, 0.0f, null, null));
                    }
                    Find.WindowStack.Add(new FloatMenu(opts));
                }
                GUI.EndGroup();
            }
        }

        
    }
}

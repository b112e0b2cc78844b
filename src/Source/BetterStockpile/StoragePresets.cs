/*
 * Holds the shared preset list. The class is set up once at startup from an XML file in the save
 * data folder. If that file is missing, fails to load or holds no presets, the list is built from
 * the StockpilePresetDef defs instead. Save writes the whole list back to the same file.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.IO;
using Verse;

namespace BetterStockpileDesignator
{
    [StaticConstructorOnStartup]
    public class StoragePresets
    {
        public static List<StoragePreset> Presets;

        static StoragePresets()
        {
            Presets = new List<StoragePreset>();
            string presetsFilePath = Path.Combine(GenFilePaths.SaveDataFolderPath, "BetterStockpilePresets.xml");
            if (File.Exists(presetsFilePath))
            {
                try
                {
                    // Load order matters: the list is read first, cross references are resolved
                    // next, and post-load setup runs last.
                    Scribe.InitLoading(presetsFilePath);
                    Scribe_Collections.LookList<StoragePreset>(ref Presets, "presets");
                    CrossRefResolver.ResolveAllCrossReferences();
                    PostLoadInitter.DoAllPostLoadInits();
                }
                catch (Exception ex)
                {
                    Log.Error("Exception loading stockpile presets: " + ex);
                    // Setting the list to null makes the fallback below rebuild it from the defs.
                    Presets = null;
                    // Stopping the scribe keeps a failed load from leaving it in loading mode.
                    Scribe.ForceStop();
                }
            }

            if (Presets == null || Presets.Count == 0)
            {
                Presets = new List<StoragePreset>();
                foreach (StockpilePresetDef def in DefDatabase<StockpilePresetDef>.AllDefs)
                {
                    Presets.Add(new StoragePreset()
                    {
                        Name = def.LabelCap,
                        settings = def.Storage
                    });
                }
            }
        }

        public static void Save()
        {
            try
            {
                // SafeSaver writes the list under the root node "BetterStockpile", and errors are
                // logged rather than thrown.
                SafeSaver.Save(Path.Combine(GenFilePaths.SaveDataFolderPath, "BetterStockpilePresets.xml"), "BetterStockpile", delegate
                {
                    Scribe_Collections.LookList<StoragePreset>(ref Presets, "presets");
                });
            }
            catch (Exception ex)
            {
                Log.Error("Exception while saving map: " + ex);
            }
        }
    }

    public class StoragePreset : IExposable
    {
        public StorageSettings settings;
        public string Name;

        public void ExposeData()
        {
            // Saved deep, so the full priority and filter are written inside each preset entry.
            Scribe_Deep.LookDeep<StorageSettings>(ref this.settings, "settings", new object[0]);
            Scribe_Values.LookValue<string>(ref this.Name, "name");
        }
    }
}

/*
 * A rename dialog for a stored preset that rejects a name already used by a different preset, plus
 * a def type whose instances supply the built-in presets.
 */
using RimWorld;
using System.Linq;
using Verse;

namespace BetterStockpileDesignator
{
    internal class Dialog_RenamePreset : Dialog_Rename
    {
        private StoragePreset preset;

        public Dialog_RenamePreset(StoragePreset preset)
        {
            this.preset = preset;
            this.curName = preset.Name;
        }

        protected override void SetName(string name)
        {
            this.preset.Name = name;
        }

        protected override AcceptanceReport NameIsValid(string name)
        {
            var result = base.NameIsValid(name);
            if (!result.Accepted) return result;
            // The preset itself is excluded, so confirming its unchanged name is accepted.
            if (StoragePresets.Presets.Any(p => p.Name == name && p != preset))
            {
                return AcceptanceReport.WasRejected("NameIsInUse".Translate());
            }
            return true;
        }
    }

    class StockpilePresetDef : Def
    {
        public StorageSettings Storage;

        public override void ResolveReferences()
        {
            base.ResolveReferences();
            // The filter's references are resolved after the def loads, so its item entries can be
            // used.
            this.Storage.filter.ResolveReferences();
        }
    }
}

// Stand-in for the RimWorld game program: loads a mod folder as the game does, then prints frames as numbered
// lines and takes the player's commands: click N, type TEXT, drag X1 Z1 X2 Z2.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Xml.Linq;
using System.Xml.XPath;
using RimWorld;
using UnityEngine;
using Verse;

public static class Game
{
    private const string CoreThingDefs = "MealSimple:simple meal,MealFine:fine meal,MedicineHerbal:herbal medicine,Medicine:medicine,Steel:steel,WoodLog:wood,Silver:silver";

    private const string ZoneCategory = "<Defs><DesignationCategoryDef><defName>Zone</defName><specialDesignatorClasses>"
        + "<li>Designator_ZoneAddStockpile_Resources</li></specialDesignatorClasses></DesignationCategoryDef></Defs>";

    private static string mod;
    private static List<Type> types;
    private static List<Designator> designators;
    private static Designator selected;

    public static void Main(string[] args)
    {
        Print(Load(args[0], args.Length > 1 ? args[1] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RimWorld")));
        for (string command; (command = Console.ReadLine()) != null;)
            Print(Do(command));
    }

    private static void Print(List<string> lines) => Console.WriteLine(string.Concat(lines.Select((line, i) => $"{i + 1}. {line}\n")));

    public static List<string> Load(string modFolder, string saveDataFolder)
    {
        mod = modFolder;
        GenFilePaths.SaveDataFolderPath = saveDataFolder;
        Find.Selector = new Selector();
        Find.VisibleMap = new Map();
        Find.WindowStack = new WindowStack();
        selected = null;
        Console.WriteLine("Loading " + XDocument.Load(Path.Combine(mod, "About/About.xml")).Root.Element("name").Value);
        // Only these seven ThingDefs exist here, and they are built in code; RimWorld loads its
        // many ThingDefs from the Core XML.
        foreach (string[] def in CoreThingDefs.Split(',').Select(d => d.Split(':')))
            DefDatabase<ThingDef>.Add(new ThingDef { defName = def[0], label = def[1] });

        // Loaded anew at each start, so that their class constructors run again.
        var context = new AssemblyLoadContext(null);
        types = Files("Assemblies", "*.dll").Select(f => context.LoadFromAssemblyPath(Path.GetFullPath(f))).Append(typeof(Def).Assembly).SelectMany(a => a.GetTypes()).ToList();
        foreach (XElement key in Xml("Languages/English/Keyed"))
            Translator.keyed[key.Name.LocalName] = key.Value;

        List<Def> defs = Xml("Defs").Select(node => (Def)Read(node, TypeNamed(node.Name.LocalName))).ToList();
        foreach (Def def in defs)
            typeof(DefDatabase<>).MakeGenericType(def.GetType()).GetMethod("Add").Invoke(null, new object[] { def });
        defs.ForEach(def => def.ResolveReferences());

        XDocument category = XDocument.Parse(ZoneCategory);
        // Only PatchOperationReplace operations are applied, and only to this one built-in
        // category; RimWorld also runs other patch classes such as PatchOperationAdd, and it runs
        // them against all loaded defs.
        foreach (XElement operation in Xml("Patches").Where(o => (string)o.Attribute("Class") == "PatchOperationReplace"))
            foreach (XElement node in category.XPathSelectElements(operation.Element("xpath").Value).ToList())
                node.ReplaceWith(operation.Element("value").Elements());
        designators = category.Descendants("li").Select(li => (Designator)Activator.CreateInstance(TypeNamed(li.Value))).ToList();

        foreach (Type type in types.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        return Frame();
    }

    private static IEnumerable<string> Files(string folder, string pattern) => Directory.GetFiles(Path.Combine(mod, folder), pattern, SearchOption.AllDirectories);

    private static IEnumerable<XElement> Xml(string folder) => Files(folder, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements());

    private static Type TypeNamed(string name) => types.First(t => t.FullName == name || t.Name == name);

    // A def's field from XML: a list of li, a plain value, or an object whose fields are filled by name.
    private static object Read(XElement node, Type type)
    {
        if (typeof(IList).IsAssignableFrom(type))
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (XElement li in node.Elements("li"))
                list.Add(Read(li, type.GetGenericArguments()[0]));
            return list;
        }
        if (type == typeof(string) || type.IsPrimitive || type.IsEnum) return ParseHelper.FromString(node.Value, type);
        object value = Activator.CreateInstance(type);
        foreach (XElement child in node.Elements())
        {
            var field = type.GetField(child.Name.LocalName);
            field.SetValue(value, Read(child, field.FieldType));
        }
        return value;
    }

    // Takes a command in one frame and returns the frame after it.
    public static List<string> Do(string command)
    {
        string[] words = command.Split(' ');
        if (words[0] == "click") UI.click = int.Parse(words[1]);
        else if (words[0] == "type") UI.typed = command.Length > 5 ? command.Substring(5) : "";
        else if (words[0] == "drag")
        {
            int[] c = words.Skip(1).Select(int.Parse).ToArray();
            (selected as Designator_ZoneAddStockpile)?.DesignateMultiCell(from x in Range(c[0], c[2]) from z in Range(c[1], c[3]) select new IntVec3 { x = x, z = z });
        }
        Frame();
        UI.click = 0;
        UI.typed = null;
        return Frame();
    }

    private static IEnumerable<int> Range(int from, int to) => Enumerable.Range(Math.Min(from, to), Math.Abs(to - from) + 1);

    private static List<string> Frame()
    {
        UI.lines = new List<string>();
        foreach (Designator designator in designators.Where(d => UI.Line(d.defaultLabel)).ToList())
        {
            selected = designator;
            designator.Selected();
        }
        foreach (Zone_Stockpile zone in Find.VisibleMap.zoneManager.zones)
        {
            bool isSelected = zone == Find.Selector.FirstSelectedObject;
            if (UI.Line($"{zone.label}{(isSelected ? " (selected)" : "")}: {zone.cells.Count} cells, {zone.settings.Priority.Label()}, "
                + string.Join(", ", DefDatabase<ThingDef>.AllDefs.Where(zone.settings.filter.Allows).Select(d => d.label))))
                Find.Selector.FirstSelectedObject = isSelected ? null : zone;
        }
        selected?.SelectedUpdate();
        selected?.DoExtraGuiControls(0f, 0f);
        foreach (Window window in Find.WindowStack.windows.ToList())
        {
            UI.Line(window.GetType().Name);
            if (window.doCloseX && UI.Line("Close")) window.Close();
            else window.DoWindowContents(new Rect(0f, 0f, window.InitialSize.x, window.InitialSize.y));
        }
        return UI.lines;
    }
}

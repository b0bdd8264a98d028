/*
 * Builds a fresh editor world and generated banks folder for each test, then runs the miner
 * through Find. The results are checked four ways: as a tree (level, bank, event, referencer),
 * through the objects the tree shows, in the exported file, and in the banks SaveResults writes
 * into each level. Bank definition files name the events each bank holds, and the length of each
 * .bnk file is that bank's size. Objects name events directly or through a template they reference
 * by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using JalraRia.NinjaGUI;
using JalraRia.QuariTo.SoundBankMiner;
using JalraRia.SybeRel.SoundBankMiner.Model;
using JalraRia.SybeRel.SoundBankMiner.ViewModel;
using JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems;
using Xunit;

namespace JalraRia.Tests
{
    // The miner's jobs over a stand-in world: a persistent level and a streaming level, and a
    // generated sound banks folder with each bank's definition and file. The window's view model
    // is built as its constructor builds it, but with no dialog proxy, which the internal
    // constructor refuses: under Mono no class (nor a remoting proxy) can implement
    // ISimpleDialogProxy (its ShowMessageBox names PresentationFramework types). So Export and
    // Save make the calls that their commands make after and before their dialogs.
    public unsafe class SoundBankMinerJobTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Both crows are named Crow_0, so the view test compares shown objects by pointer to tell
        /// them apart.
        /// </summary>
        readonly UObject* crow;
        readonly UObject* audioCrow;

        public SoundBankMinerJobTests()
        {
            Directory.CreateDirectory(folder);
            Engine.SetEditorSetting("Wwise", "GeneratedSoundBanksPath", folder);
            // Bank sizes differ so that sums show which banks were counted. Ambience (512) never
            // appears in the expected results, and neither does Wind_0, its only user.
            AddBank("Creatures", 1024, "Play_Chirp", "Play_Wail");
            AddBank("Characters", 3072, "Play_Hello");
            AddBank("Effects", 2048, "Play_Burn", "Play_Cough");
            AddBank("Ambience", 512, "Play_Wind");

            UWorld* world = Engine.CreateWorld("Map01");
            ULevel* map = world->PersistentLevel;
            crow = Engine.AddToLevel(map, "Critter", "Crow_0");
            Set(crow, "SoundEvent", "Play_Chirp");
            Set(Engine.AddToLevel(map, "AmbientSound", "Wind_0"), "SoundEvent", "Play_Wind");
            // The event sits on the template, and both guards name the template, so the tree lists
            // GuardTemplate twice with Guard_0 and Guard_1 as extra info.
            UObject* guard = Engine.CreateObject(Engine.WorldClass("CharacterTemplate"), "GuardTemplate");
            Set(guard, "SoundEvent", "Play_Hello");
            Set(Engine.AddToLevel(map, "Character", "Guard_0"), "CharacterTemplate", "GuardTemplate");
            Set(Engine.AddToLevel(map, "Character", "Guard_1"), "CharacterTemplate", "GuardTemplate");
            UObject* fire = Engine.CreateObject(Engine.WorldClass("ParticleSystem"), "P_Fire");
            Set(fire, "OwnerDeathSound", "Play_Burn");
            // Emitter_0 reaches Play_Burn only through its P_Fire template's OwnerDeathSound.
            Set(Engine.AddToLevel(map, "Emitter", "Emitter_0"), "Template", "P_Fire");
            // A particle system with package flag 0x4000 names no events.
            UObject* smoke = Engine.CreateObject(Engine.WorldClass("ParticleSystem"), "P_Smoke");
            Set(smoke, "OwnerDeathSound", "Play_Cough");
            ((UParticleSystem*)smoke)->ParticleSystemPackageFlags = 0x4000;
            Set(Engine.AddToLevel(map, "Emitter", "Emitter_1"), "Template", "P_Smoke");
            // Characters is already always loaded in Map01. After SaveResults the persistent list
            // holds it once, followed by Creatures and Effects.
            Module1.AddArrayElement(&Module1.GetWorldInfo(map)->AlwaysLoadedSoundBanks, "Characters");

            // The streaming level is mined as a second level, giving "Mined 2 level(s)".
            ULevel* audio = Engine.AddStreamingLevel("Map01_Audio");
            Set(Engine.AddToLevel(audio, "LostSoul", "Soul_0"), "SoundEvent", "Play_Wail");
            // Object names are unique within their outer only.
            audioCrow = Engine.AddToLevel(audio, "Critter", "Crow_0");
            Set(audioCrow, "SoundEvent", "Play_Chirp");
            // Emitter_2 reuses P_Fire, so Play_Burn and the Effects bank show up under both
            // levels.
            Set(Engine.AddToLevel(audio, "Emitter", "Emitter_2"), "Template", "P_Fire");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        void AddBank(string name, int size, params string[] events)
        {
            // One event per line in the .txt file, and zeroed bytes in the .bnk file whose count
            // is the bank size.
            File.WriteAllLines(Path.Combine(folder, name + ".txt"), events);
            File.WriteAllBytes(Path.Combine(folder, name + ".bnk"), new byte[size]);
        }

        static void Set(UObject* obj, string property, string value)
        {
            // Asserting the set makes a misspelt property or a rejected value fail in setup
            // instead of showing up as a missing result.
            Assert.True(Engine.SetValue(obj, Engine.FindProperty(Engine.GetClass(obj), property), value));
        }

        /// <summary>
        /// Flattens a result tree depth first, indenting two spaces per depth. Only object
        /// referencers add " - " and ExtraInfo, which is empty for placed actors, for example
        /// "Map01.Crow_0 - ".
        /// </summary>
        static IEnumerable<string> Lines(ResultTreeViewItem_ViewModel item, string indent = "")
        {
            yield return indent + item.Name + (item is UObjectResultTreeViewItem_ViewModel ? " - " + item.ExtraInfo : "");
            foreach (string line in item.Children.SelectMany(x => Lines(x, indent + "  ")))
            {
                yield return line;
            }
        }

        MainWindow_ViewModel Find(IMiner miner, IUnrealEdProxy unrealEd)
        {
            // GetUninitializedObject runs no constructor, so every field the mining path reads
            // must be set by name below. Results is a read-only wrapper over ResultsPrivate, so
            // items added to the private collection show through Results.
            var viewModel = (MainWindow_ViewModel)FormatterServices.GetUninitializedObject(typeof(MainWindow_ViewModel));
            var results = new CustomObservableCollection<ResultTreeViewItem_ViewModel>();
            var fields = new Dictionary<string, object> { { "Miner", miner }, { "UnrealEd", unrealEd }, { "ResultsPrivate", results }, { "<Results>k__BackingField", new ReadOnlyObservableCollection<ResultTreeViewItem_ViewModel>(results) }, { "<MineOptions>k__BackingField", new MineOptions() } };
            foreach (var field in fields)
            {
                typeof(MainWindow_ViewModel).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, field.Value);
            }
            // Binds the private handler by name, so ProgressDescription follows the miner's
            // progress. A signature other than Action<string> would throw here.
            miner.ProgressChanged += (Action<string>)Delegate.CreateDelegate(typeof(Action<string>), viewModel, "Miner_ProgressChanged");
            typeof(MainWindow_ViewModel).GetMethod("CreateCommands", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
            // New options mine every kind; all but the environment.
            viewModel.MineOptions.MineEnvironment = false;

            // Find's work after it stores the options (their DataContractSerializer reads SybeRel's
            // assembly attributes, and Mono cannot load ThemeInfo's).
            typeof(MainWindow_ViewModel).GetMethod("MineCurrentWorld", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
            // The assert needs mining to be finished by the time the reflected call returns.
            Assert.True(viewModel.HasCompleted);
            return viewModel;
        }

        static List<ILevelResult> ResultModels(MainWindow_ViewModel viewModel)
        {
            // Export and save work on the model list that the tree is built from, not on the view
            // items.
            return (List<ILevelResult>)typeof(MainWindow_ViewModel).GetField("ResultModels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewModel);
        }

        [Fact]
        public void FindShowsTheWorldsBanksEventsAndReferencersAndViewsAReferencer()
        {
            MainWindow_ViewModel viewModel = Find(new Miner(), new UnrealEdProxy());

            Assert.Equal("Mined 2 level(s).", viewModel.ProgressDescription);
            // Banks and events are expected in alphabetical order. P_Smoke's Play_Cough, Wind_0
            // and Ambience are absent.
            Assert.Equal(new[]
            {
                "Map01",
                "  Characters",
                "    Play_Hello",
                "      GuardTemplate - Guard_0",
                "      GuardTemplate - Guard_1",
                "  Creatures",
                "    Play_Chirp",
                "      Map01.Crow_0 - ",
                "  Effects",
                "    Play_Burn",
                "      P_Fire - Emitter_0",
                "Map01_Audio",
                "  Creatures",
                "    Play_Chirp",
                "      Map01_Audio.Crow_0 - ",
                "    Play_Wail",
                "      Map01_Audio.Soul_0 - ",
                "  Effects",
                "    Play_Burn",
                "      P_Fire - Emitter_2",
            }, viewModel.Results.SelectMany(x => Lines(x)));
            Assert.Equal(3072, ((SoundBankResultTreeViewItem_ViewModel)viewModel.Results[0].Children[0]).SizeInBytes);
            // A level's size is the sum of its banks: 3072 + 1024 + 2048 = 6144.
            Assert.Equal(3072 + 1024 + 2048, ((LevelResultTreeViewItem_ViewModel)viewModel.Results[0]).SizeInBytes);

            // Effects, then Play_Burn, then the P_Fire item. This shows the template P_Fire, not
            // Emitter_0.
            viewModel.Results[0].Children[2].Children[0].Children[0].ShowPropertiesCommand.Execute(null);
            Assert.Equal("P_Fire", Engine.GetName((UObject*)Engine.ShownObjects.Last()));
            // These are Map01's crow and then Map01_Audio's crow. The last two shown objects must
            // be the two distinct pointers, even though their names match.
            viewModel.Results[0].Children[1].Children[0].Children[0].ShowPropertiesCommand.Execute(null);
            viewModel.Results[1].Children[0].Children[0].Children[0].ShowPropertiesCommand.Execute(null);
            Assert.Equal(new[] { (IntPtr)crow, (IntPtr)audioCrow }, Engine.ShownObjects.Skip(Engine.ShownObjects.Count - 2));
        }

        [Fact]
        public void AnUnsetBanksFolderHoldsNoBanksAndFindCompletes()
        {
            // With no banks folder, both levels are still listed but get no bank children, and
            // Find's own assert checks that it completed.
            Engine.SetEditorSetting("Wwise", "GeneratedSoundBanksPath", "");
            Assert.Equal(new[] { "Map01", "Map01_Audio" }, Find(new Miner(), new UnrealEdProxy()).Results.SelectMany(x => Lines(x)));
        }

        [Fact]
        public void ExportWritesTheFoundEventsAndSaveAddsTheBanksEachLevelDoesNotLoadAlways()
        {
            var miner = new Miner();
            var unrealEd = new UnrealEdProxy();
            List<ILevelResult> results = ResultModels(Find(miner, unrealEd));
            string path = Path.Combine(folder, "export.tab");

            // Each line is the mine type and level joined by an underscore, a tab, and the event
            // in quotes. There is one line per level, event and mine type.
            new LevelResultExporter(unrealEd).Export(results, path);
            // SaveResults writes each level's required banks into that level's always-loaded list.
            miner.SaveResults(results);

            Assert.Equal(new[]
            {
                "Character_Map01\t\"Play_Hello\"",
                "Critter_Map01\t\"Play_Chirp\"",
                "ParticleSystem_Map01\t\"Play_Burn\"",
                "Critter_Map01_Audio\t\"Play_Chirp\"",
                "LostSoul_Map01_Audio\t\"Play_Wail\"",
                "ParticleSystem_Map01_Audio\t\"Play_Burn\"",
            }, File.ReadAllLines(path));
            FStringArray* persistentBanks = &Module1.GetWorldInfo(Module1.GWorld->PersistentLevel)->AlwaysLoadedSoundBanks;
            // Level 1 of GWorld is Map01_Audio. Its streaming entry holds its own always-loaded
            // list.
            FStringArray* streamingBanks = &Module1.FindStreamingLevel(Module1.GetArrayElement(&Module1.GWorld->Levels, 1))->AlwaysLoadedSoundBanks;
            Assert.Equal(new[] { "Characters", "Creatures", "Effects" }, Enumerable.Range(0, Module1.GetArrayNum(persistentBanks)).Select(i => Module1.FStringToString(Module1.GetArrayElement(persistentBanks, i))));
            // The streaming level gets only the banks its own events need, so Characters is not
            // added.
            Assert.Equal(new[] { "Creatures", "Effects" }, Enumerable.Range(0, Module1.GetArrayNum(streamingBanks)).Select(i => Module1.FStringToString(Module1.GetArrayElement(streamingBanks, i))));
        }
    }
}

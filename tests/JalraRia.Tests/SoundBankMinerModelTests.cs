/*
 * Tests the sound bank model directly against a fake editor proxy that supplies only a temporary
 * banks folder. It checks which banks a level needs given each bank's event list, how repeated
 * finds of one object merge into one referencer, how bank item size comes from the bank's data
 * file, and the export's line layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalraRia.SybeRel.SoundBankMiner.Model;
using JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems;
using Xunit;

namespace JalraRia.Tests
{
    public class SoundBankMinerModelTests : IDisposable
    {
        /// <summary>
        /// Supplies only the banks folder. ViewObject throws, so any attempt to view an object
        /// fails the test.
        /// </summary>
        class GeneratedBanksFolder : IUnrealEdProxy
        {
            public string WwiseGeneratedSoundBanksPath { get; set; }
            public void ViewObject(string objectName) { throw new NotSupportedException(); }
        }

        readonly GeneratedBanksFolder unrealEd = new GeneratedBanksFolder { WwiseGeneratedSoundBanksPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) };
        readonly LevelResult level = new LevelResult("Map01", true);

        public SoundBankMinerModelTests()
        {
            string folder = unrealEd.WwiseGeneratedSoundBanksPath;
            Directory.CreateDirectory(folder);
            // Music has a 2048-byte data file. Voice's padded " Play_Theme " line and blank lines
            // must still match Play_Theme, and Voice has no data file. Ambience's only event is
            // never found in the level.
            File.WriteAllText(Path.Combine(folder, "Music.txt"), "Play_Theme\nStop_Theme\n");
            File.WriteAllBytes(Path.Combine(folder, "Music.dat"), new byte[2048]);
            File.WriteAllText(Path.Combine(folder, "Voice.txt"), "Play_Hello\n  Play_Theme \n\n");
            File.WriteAllText(Path.Combine(folder, "Ambience.txt"), "Play_Wind\n");
            File.WriteAllBytes(Path.Combine(folder, "Ambience.dat"), new byte[16]);

            // Piano is found twice under different mine types. Play_Unbanked is in no bank list,
            // so it joins no required bank.
            level.AddEvent("Play_Theme", "Piano", "", "Actor");
            level.AddEvent("Play_Theme", "Piano", "", "Kismet");
            level.AddEvent("Play_Theme", "Radio", "", "Kismet");
            level.AddEvent("Play_Hello", "Guard", "", "Character");
            level.AddEvent("Play_Unbanked", "Door", "", "Actor");
        }

        public void Dispose()
        {
            Directory.Delete(unrealEd.WwiseGeneratedSoundBanksPath, true);
        }

        [Fact]
        public void RequiredBanksHoldTheLevelsEventsAndTheirItemsFindTheBankFiles()
        {
            List<ISoundBankResult> banks = level.GetRequiredSoundBanks(unrealEd);

            // Ambience is left out because no found event is in its list.
            Assert.Equal(new[] { "Music", "Voice" }, banks.Select(x => x.Name));
            Assert.Equal(new[] { "Play_Theme" }, banks[0].RequiredSoundEvents.Select(x => x.Name));
            Assert.Equal(new[] { "Play_Hello", "Play_Theme" }, banks[1].RequiredSoundEvents.Select(x => x.Name));
            // The second find of Piano, under another mine type, is the same referencer.
            Assert.Equal(new[] { "Piano", "Radio" }, banks[0].RequiredSoundEvents[0].Referencers.Select(x => x.ObjectName));

            var children = new List<ResultTreeViewItem_ViewModel>();
            Assert.Equal(2048, new SoundBankResultTreeViewItem_ViewModel("Music", children).SizeInBytes);
            // Voice has no data file, so its size reads -1.
            Assert.Equal(-1, new SoundBankResultTreeViewItem_ViewModel("Voice", children).SizeInBytes);
        }

        [Fact]
        public void ExportWritesALinePerBankEventAndMineType()
        {
            string path = Path.Combine(unrealEd.WwiseGeneratedSoundBanksPath, "export.tab");

            // Music yields Play_Theme for Actor and Kismet (2 lines). Voice yields Play_Hello for
            // Character, then Play_Theme for Actor and Kismet (3 lines). Kismet appears once per
            // bank even with two referencers, and Play_Unbanked writes nothing.
            new LevelResultExporter(unrealEd).Export(new[] { level }, path);

            Assert.Equal(new[]
            {
                "Actor_Map01\t\"Play_Theme\"",
                "Kismet_Map01\t\"Play_Theme\"",
                "Character_Map01\t\"Play_Hello\"",
                "Actor_Map01\t\"Play_Theme\"",
                "Kismet_Map01\t\"Play_Theme\"",
            }, File.ReadAllLines(path));
        }
    }
}

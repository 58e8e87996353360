/*
 * Checks that SoundManagerItem and SoundManagerList keep their values through WriteFile and
 * ReadFile, that both Tester methods return true, and how LogitDetailToString lowers the depth for
 * each item. The SoundPlayer tests write real WAV files into a fresh temp folder and load them
 * next to a path that does not exist. This lets them check error reporting, indexing and the
 * playing flag. These tests replace the global NLog configuration, so they rely on the
 * assembly-wide setting that turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using WpfGameLib;
using Xunit;

namespace WpfGameLib.Tests
{
    public class SoundManagerItemTests
    {
        [Fact]
        public void WriteFileThenReadFile_BringsBackTheSavedValues()
        {
            // GetTempFileName creates an empty file, so WriteFile must succeed over an existing
            // file.
            string path = Path.GetTempFileName();
            // The assertions below show where the arguments land: name, playing flag, sound type
            // and 7 in MpgValue.
            SoundManagerItem saved = new SoundManagerItem("boom", true, SoundManagerItem.SoundType.SOUNDPLAYER, null, 7);
            Assert.True(saved.WriteFile(path));

            SoundManagerItem read = new SoundManagerItem();
            Assert.True(read.ReadFile(path));
            Assert.Equal("boom", read.NameValue);
            Assert.True(read.IsPlayingValue);
            Assert.Equal(SoundManagerItem.SoundType.SOUNDPLAYER, read.SoundTypeValue);
            Assert.Equal(7, read.MpgValue);
        }

        [Fact]
        public void Tester_ReturnsTrue()
        {
            Assert.True(SoundManagerItem.Tester());
        }

        [Fact]
        public void ReadFile_OfAnEmptyFile_ReturnsFalse()
        {
            string path = Path.GetTempFileName();
            SoundManagerItem item = new SoundManagerItem();
            // An empty file gives ReadFile nothing to parse, so it returns false and the item
            // keeps its default name "unused".
            Assert.False(item.ReadFile(path));
            Assert.Equal("unused", item.NameValue);
        }
    }

    public class SoundManagerListTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this resets the global NLog configuration
        /// to a NullTarget before every test in this class.
        /// </summary>
        public SoundManagerListTests()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            config.AddRule(LogLevel.Info, LogLevel.Fatal, new NullTarget());
            LogManager.Configuration = config;
        }

        [Fact]
        public void WriteFileThenReadFile_KeepsTheItemsInOrderAndCurIdx()
        {
            string path = Path.GetTempFileName();
            // CurIdx starts at 1 on an empty list; after the two AddItem calls it points at the
            // second item, "ccc".
            SoundManagerList saved = new SoundManagerList(new List<SoundManagerItem>(), 1);
            saved.AddItem(SoundManagerItem.BuildSample(2));
            saved.AddItem(SoundManagerItem.BuildSample(3));
            Assert.True(saved.WriteFile(path));

            SoundManagerList read = new SoundManagerList();
            Assert.True(read.ReadFile(path));
            Assert.Equal(2, read.GetCount());
            Assert.Equal("bbb", read[0].NameValue);
            Assert.Equal("ccc", read[1].NameValue);
            Assert.Equal(1, read.CurIdxValue);
            // Assert.Same proves that GetCurrentItem returns the stored item at CurIdx rather than
            // an equal copy.
            Assert.Same(read[1], read.GetCurrentItem());
        }

        [Fact]
        public void Tester_ReturnsTrue()
        {
            Assert.True(SoundManagerList.Tester());
        }

        [Fact]
        public void LogitDetailToString_HandsEachItemTheNextLowerDepth()
        {
            SoundManagerList list = SoundManagerList.BuildSample(2);
            string full = list.LogitDetailToString(LogLevel.Info, "", "hdr", IdLibrary.LogDocDepth.FULL);
            // At FULL the list header names FULL and each item is written one step lower, at
            // MODERATE; MAX never appears.
            Assert.Contains("item count=3 (FULL)", full);
            Assert.Contains("[2]: SoundManagerItem (MODERATE):", full);
            Assert.DoesNotContain("(MAX)", full);

            string minimum = list.LogitDetailToString(LogLevel.Info, "", "hdr", IdLibrary.LogDocDepth.MINIMUM);
            // At MINIMUM only the header line is produced, starting with the given "hdr" text.
            Assert.Equal("hdr SoundManagerList. CurIdx=1, item count=3:", minimum);
        }
    }

    public class SoundPlayerTests
    {
        static string WriteWav(string aFolder, string aName)
        {
            // 0.2 s of 8 kHz 16-bit mono PCM silence.
            string path = Path.Combine(aFolder, aName);
            // 0.2 s × 8000 samples/s × 2 bytes per sample = 3200 data bytes.
            int dataBytes = 3200;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size counts everything after the first 8 bytes: 4 ("WAVE") + 24 (fmt
                // chunk) + 8 (data header) + 3200 = 36 + dataBytes.
                w.Write("RIFF".ToCharArray()); w.Write(36 + dataBytes); w.Write("WAVE".ToCharArray());
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
                // The byte rate is 8000 × 2 = 16000, the block align is 2 bytes and there are 16
                // bits per sample.
                w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(dataBytes); w.Write(new byte[dataBytes]);
            }
            return path;
        }

        static SoundManagerList LoadTwo(out List<string> aErrmsgs, out bool aAllLoaded)
        {
            // Each call gets a new GUID-named folder, so the tests never share WAV files.
            string folder = Path.Combine(Path.GetTempPath(), "wgl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The middle pair names a file that is never written, so its load fails between two
            // good ones.
            List<SoundPair> pairs = new List<SoundPair>
            {
                new SoundPair("one", WriteWav(folder, "one.wav")),
                new SoundPair("gone", Path.Combine(folder, "missing.wav")),
                new SoundPair("two", WriteWav(folder, "two.wav")),
            };
            SoundManagerList list = new SoundManagerList();
            // The result is false when any pair fails, and errmsgs holds one message per failed
            // pair.
            aAllLoaded = list.AddSoundPlayerList(pairs, out aErrmsgs);
            return list;
        }

        [Fact]
        public void AddSoundPlayerList_ReportsTheMissingFileAndAddsTheOthers()
        {
            SoundManagerList list = LoadTwo(out List<string> errmsgs, out bool allLoaded);
            Assert.False(allLoaded);
            Assert.Single(errmsgs);
            Assert.Contains("missing.wav", errmsgs[0]);
            Assert.Equal(2, list.GetCount());
            // The failed pair leaves no slot, so "two" sits at index 1 and "gone" is not found.
            Assert.Equal(0, list.FindName("one"));
            Assert.Equal(1, list.FindName("two"));
            Assert.Equal(-1, list.FindName("gone"));
        }

        [Fact]
        public void StartSoundStopSoundAndStopAllSounds_FollowThePlayingFlag()
        {
            SoundManagerList list = LoadTwo(out _, out _);
            // StartSound returns false for a name that is not in the list.
            Assert.False(list.StartSound("gone"));

            Assert.True(list.StartSound("one"));
            Assert.True(list.GetName("one").IsPlayingValue);
            Assert.True(list.StopSound("one"));
            Assert.False(list.GetName("one").IsPlayingValue);

            Assert.True(list.StartSound("one"));
            Assert.True(list.StartSound("two"));
            list.StopAllSounds();
            // FindIsPlaying(true) returns -1 once no item has its playing flag set.
            Assert.Equal(-1, list.FindIsPlaying(true));

            // A list read back from XML has no players; stopping all still clears the flags.
            string path = Path.GetTempFileName();
            // Starting "two" first means the saved file holds a set playing flag that the read
            // list must clear.
            Assert.True(list.StartSound("two"));
            Assert.True(list.WriteFile(path));
            SoundManagerList read = new SoundManagerList();
            Assert.True(read.ReadFile(path));
            read.StopAllSounds();
            Assert.Equal(-1, read.FindIsPlaying(true));
        }
    }
}

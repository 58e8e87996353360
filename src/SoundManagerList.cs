/*
 * Keeps an ordered list of SoundManagerItem entries plus a current index, and plays or stops the
 * wave sounds those entries hold, looked up by name. Items are added by copy through AddItem and
 * Set, or built around a freshly loaded SoundPlayer by AddSoundPlayer and AddSoundPlayerList.
 * Lookups scan from the start and return the first match. Logging delegates to each item's
 * LogitDetailToString at a reduced depth. ToXML, FromXML, WriteFile and ReadFile round-trip the
 * list and index through XmlSerializer, which drops every SoundPlayer. Playback state lives only
 * in each item's playing flag, which StartSound, StopSound and StopAllSounds update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Text;
using System.Xml.Serialization;

using static WpfGameLib.IdLibrary;
using NLog;

namespace WpfGameLib
{
    /// <summary>
    /// XmlSerializer writes TheListValue as a sequence of SoundManagerItem elements and CurIdxValue
    /// as a number.
    /// </summary>
    [Serializable]
    public class SoundManagerList
    {
        private List<SoundManagerItem> mTheList;
        /// <summary>
        /// Index used by GetCurrentItem; -1 after Reset. It is not checked against the list size
        /// when it is set or when items are removed.
        /// </summary>
        private Int32 mCurIdx;

        public List<SoundManagerItem> TheListValue { get => mTheList; set => mTheList = value; }
        public int CurIdxValue { get => mCurIdx; set => mCurIdx = value; }

        /// <summary>
        /// A read outside 0..Count-1 returns null and a write there is ignored, so no index
        /// exception comes from here. XmlIgnore keeps the indexer out of serialization.
        /// </summary>
        [XmlIgnore]
        public SoundManagerItem this[int index]
        {
            get
            {
                if (index < 0) return (null);
                if (!(index < mTheList.Count)) return (null);
                return mTheList[index];
            }
            set
            {
                if (index < 0) return;
                if (!(index < mTheList.Count)) return;
                mTheList[index] = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs this to create the list before filling it; Reset gives an empty list
        /// and index -1.
        /// </summary>
        public SoundManagerList()                 // Need to have this.
        {
            Reset();
        }
        public SoundManagerList(
              List<SoundManagerItem> aTheList
            , Int32 aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }
        public SoundManagerList(SoundManagerList aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mTheList = new List<SoundManagerItem>();
            mCurIdx = -1;
        }
        /// <summary>
        /// Copies each item, so later changes to aTheList's items do not reach this list, though
        /// each copy still shares its source's SoundPlayer. aCurIdx is stored as given, and a null
        /// aTheList throws.
        /// </summary>
        public void Set(
              List<SoundManagerItem> aTheList
            , Int32 aCurIdx)
        {
            mTheList = new List<SoundManagerItem>();
            foreach (SoundManagerItem temp in aTheList)
            {
                mTheList.Add(new SoundManagerItem(temp));
            }
            mCurIdx = aCurIdx;
        }
        /// <summary>
        /// Same copy from another list, replacing all current items; ReadFile uses it to load a
        /// deserialized list into this instance.
        /// </summary>
        public void Set(SoundManagerList aFrom)
        {
            mTheList = new List<SoundManagerItem>();
            foreach (SoundManagerItem temp in aFrom.mTheList)
            {
                mTheList.Add(new SoundManagerItem(temp));
            }
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Stores a copy, so changing item afterwards has no effect on the list.
        /// </summary>
        public void AddItem(SoundManagerItem item)
        {
            SoundManagerItem temp = new SoundManagerItem(item);
            mTheList.Add(temp);
        }
        public Int32 GetCount()
        {
            return mTheList.Count;
        }
        /// <summary>
        /// Returns null for idx at or past Count.
        /// </summary>
        public SoundManagerItem GetItem(Int32 idx)
        {
            if (idx >= mTheList.Count) return null;
            return mTheList[idx];
        }
        /// <summary>
        /// mCurIdx is left as it was, so after a removal it may point at a different item or past
        /// the end, where GetCurrentItem returns null.
        /// </summary>
        public bool RemoveAt(Int32 aIdx)
        {
            if (aIdx < 0) return (false);
            if (!(aIdx < mTheList.Count)) return (false);
            mTheList.RemoveAt(aIdx);
            return (true);
        }

        /// <summary>
        /// Lets foreach walk the items directly; they come back typed as object.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (object item in mTheList)
                yield return item;
        }

        /// <summary>
        /// Case-sensitive match on NameValue. With duplicate names the lowest index wins, and -1
        /// means no match. Tester uses this to check that no item is still named "unused".
        /// </summary>
        public Int32 FindName(String aValue)
        {
            Int32 resi;
            SoundManagerItem tempi;
            for (resi = 0; resi < mTheList.Count; resi ++)
            {
                tempi = mTheList[resi];
                if (tempi.NameValue == aValue) return (resi);
            }
            return (-1);
        }
        /// <summary>
        /// Same scan as FindName, but returns the item itself. StartSound and StopSound use it, so
        /// only the first of several same-named sounds is played or stopped.
        /// </summary>
        public SoundManagerItem GetName(String aValue)
        {
            foreach(SoundManagerItem temp in mTheList)
            {
                if (temp.NameValue == aValue) return (temp);
            }
            return (null);
        }
        /// <summary>
        /// Returns the index of the first item whose playing flag equals aValue, so passing false
        /// finds the first idle entry.
        /// </summary>
        public Int32 FindIsPlaying(bool aValue)
        {
            Int32 resi;
            SoundManagerItem tempi;
            for (resi = 0; resi < mTheList.Count; resi ++)
            {
                tempi = mTheList[resi];
                if (tempi.IsPlayingValue == aValue) return (resi);
            }
            return (-1);
        }
        public SoundManagerItem GetIsPlaying(bool aValue)
        {
            foreach(SoundManagerItem temp in mTheList)
            {
                if (temp.IsPlayingValue == aValue) return (temp);
            }
            return (null);
        }
        /// <summary>
        /// Returns the first index of an item of the given kind, or -1.
        /// </summary>
        public Int32 FindSoundType(SoundManagerItem.SoundType aValue)
        {
            Int32 resi;
            SoundManagerItem tempi;
            for (resi = 0; resi < mTheList.Count; resi ++)
            {
                tempi = mTheList[resi];
                if (tempi.SoundTypeValue == aValue) return (resi);
            }
            return (-1);
        }
        public SoundManagerItem GetSoundType(SoundManagerItem.SoundType aValue)
        {
            foreach(SoundManagerItem temp in mTheList)
            {
                if (temp.SoundTypeValue == aValue) return (temp);
            }
            return (null);
        }

        /// <summary>
        /// Null when the index is negative or at or past Count, e.g. -1 after Reset.
        /// </summary>
        public SoundManagerItem GetCurrentItem()
        {
            if (mCurIdx < 0) return null;
            if (mCurIdx >= mTheList.Count) return null;
            return mTheList[mCurIdx];
        }

        public static String ToStringP(SoundManagerList aValue)
        {
            if (aValue == null) return "null";
            return aValue.ToString();
        }
        /// <summary>
        /// Gives only the item count, not the items; LogitDetailToString prints those.
        /// </summary>
        public override String ToString()
        {
            return "mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")")
                + ", mCurIdx=" + mCurIdx
                ;
        }

        public void Logit(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            String msg = this.LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, msg);
        }
        /// <summary>
        /// MINIMUM prints only a header with the index and count. Other depths print the header,
        /// then each item one level indented and one level less detailed: MAX keeps items at MAX,
        /// FULL shows them at MODERATE and MODERATE at MINIMUM. E.g. MODERATE on three items gives
        /// the header plus one-line entries "[0]:", "[1]:" and "[2]:". Any other depth writes
        /// "unknown" for each item.
        /// </summary>
        public String LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";
            StringBuilder sb = new StringBuilder();
            if (aDepth == LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " SoundManagerList. CurIdx=" + mCurIdx
                    + ", item count=" + mTheList.Count + ":");
                return sb.ToString();
            }
            // MAX, FULL and MODERATE
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " SoundManagerList. CurIdx=" + mCurIdx
                + ", item count=" + mTheList.Count
                + " (" + aDepth + "):");
            for (int didx = 0; didx < mTheList.Count; didx ++)
            {
                String temps;
                switch(aDepth)
                {
                    case LogDocDepth.MAX:
                        temps = mTheList[didx].LogitDetailToString(aLevel, aIndent + "    ", "[" + didx + "]:", aDepth);
                        break;
                    case LogDocDepth.FULL:
                        temps = mTheList[didx].LogitDetailToString(aLevel, aIndent + "    ", "[" + didx + "]:", LogDocDepth.MODERATE);
                        break;
                    case LogDocDepth.MODERATE:
                        temps = mTheList[didx].LogitDetailToString(aLevel, aIndent + "    ", "[" + didx + "]:", LogDocDepth.MINIMUM);
                        break;
                    default:
                        temps = "unknown";
                        break;
                }
                sb.AppendLine(temps);
            }
            sb.Append(aIndent + "    End of SoundManagerList");
            return sb.ToString();
        }


        /// <summary>
        /// Serializes the whole list and the current index; failures are logged and rethrown
        /// wrapped with the message "ToXML".
        /// </summary>
        public String ToXML()
        {
            const String ME = "ToXML:";

            try
            {
                var serializer = new XmlSerializer(typeof(SoundManagerList));
                using (var sww = new Utf8StringWriter())
                {
                    serializer.Serialize(sww, this);
                    return sww.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error(ME + " Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }
        /// <summary>
        /// Returns a new list parsed from xml without touching this one. Null or empty input gives
        /// null, and parse errors are logged and rethrown wrapped.
        /// </summary>
        public SoundManagerList FromXML(String xml)
        {
            const String ME = "FromXML:";

            SoundManagerList temps = null;
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(SoundManagerList));
                    temps = (SoundManagerList)serializer.Deserialize(new System.IO.StringReader(xml));
                }
                catch (Exception e)
                {
                    logger.Error(ME + " Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }
            return temps;
        }

        /// <summary>
        /// Overwrites fileName with the XML text; errors are logged at Info level and returned as
        /// false.
        /// </summary>
        public bool WriteFile(String fileName)
        {
            const String ME = "WriteFile:";

            try
            {
                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    sw.Write(this.ToXML());
                }
            }
            catch (Exception e)
            {
                logger.Info(ME + " Got exception '" + e + "'");
                return (false);
            }
            return (true);
        }
        /// <summary>
        /// Items read back have no SoundPlayer, so StartSound on them returns false. A missing file
        /// or bad XML returns false before anything changes. An empty file makes FromXML return
        /// null, and Set throws only after replacing the items with an empty list, so that case
        /// returns false with the items cleared.
        /// </summary>
        public bool ReadFile(String fileName)
        {
            const String ME = "ReadFile:";

            try
            {
                StreamReader sr = new StreamReader(fileName);
                String temps = sr.ReadToEnd();
                sr.Close();

                SoundManagerList itemtemp = this.FromXML(temps);
                this.Set(itemtemp);
            }
            catch (Exception e)
            {
                logger.Info(ME + " Got exception '" + e + "'");
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Builds list1 with one "aaa" item and index 2, copies it to list2 and adds "bbb" and
        /// "ccc". It then checks lookups and removal, and round-trips list2 through the file into
        /// list1.
        /// </summary>
        public static bool Tester()
        {
            const String ME = "Tester:";

            // Same file name as SoundManagerItem.Tester, so each tester overwrites the other's
            // file.
            String testPath = "testSoundManager.xml";

            SoundManagerItem temp1, temp2, temp3;
            SoundManagerList list1, list2;
            Int32 idx;
            bool bres;

            try
            {
                logger.Info("");
                // Index 2 is stored though the list is empty, since Set does not validate it.
                list1 = new SoundManagerList(new List<SoundManagerItem>(), 2);
                temp1 = SoundManagerItem.BuildSample(1);
                list1.AddItem(temp1);
                logger.Info(ME + "2: 1 item list string=[" + list1.ToString() + "]");

                // list2 starts as an independent copy, so adding to list2 leaves list1 with one
                // item.
                list2 = new SoundManagerList(list1);
                temp2 = SoundManagerItem.BuildSample(2);
                list2.AddItem(temp2);
                temp3 = SoundManagerItem.BuildSample(3);
                list2.AddItem(temp3);
                list2.Logit(NLog.LogLevel.Info, "", ME + "3: List2:", LogDocDepth.MAX);
            }
            catch (Exception e)
            {
                logger.Error(ME + " Build list section got ex: " + e);
                return (false);
            }
            try
            {
                list2.Logit(NLog.LogLevel.Info, "", ME + "4: created list:", LogDocDepth.MAX);
                idx = list2.FindName("unused");
                if (idx >= 0)
                {
                    logger.Info(ME + " FindName(unused) succeeded, returning false");
                    return (false);
                }

                // list2[0] is "aaa", so this expects index 0 and removes that item, leaving "bbb"
                // and "ccc".
                idx = list2.FindName(list2[0].NameValue);
                if (idx < 0)
                {
                    logger.Info(ME + "5: FindName(list2[0].NameValue) failed, returning false");
                    return (false);
                }

                bres = list2.RemoveAt(idx);
                if (!bres)
                {
                    logger.Info(ME + "6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return (false);
                }
                list2.Logit(NLog.LogLevel.Info, "", ME + " After remove, list2:", LogDocDepth.MINIMUM);
            }
            catch (Exception e)
            {
                logger.Error(ME + " Build list section got ex: " + e);
                return (false);
            }
             
            try
            {
                if (list2.WriteFile(testPath) == false)
                {
                    logger.Info(ME + "7: list2 WriteFile(" + testPath + ") failed, returning false");
                    return (false);
                }

                // list1's single item is replaced by the two read from the file, and its index
                // becomes 2, the value list2 copied from list1.
                bres = list1.ReadFile(testPath);
                if (bres == false)
                {
                    logger.Info(ME + "8: ReadFile(" + testPath + ") failed, returning false");
                    return (false);
                }

                list1.Logit(NLog.LogLevel.Info, "", ME + "9: Read " + testPath + ":", LogDocDepth.MAX);
            }
            catch (Exception e)
            {
                logger.Error(ME + " Read/Write list section got ex: " + e);
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Fills a list with index 1 and three items from SoundManagerItem.BuildSample, all with
        /// the same aValue. E.g. 2 gives three "bbb" SOUNDPLAYER items, and values other than 1 to
        /// 3 give three Reset defaults.
        /// </summary>
        public static SoundManagerList BuildSample(int aValue)
        {
            SoundManagerItem tempi;
            SoundManagerList temp = new SoundManagerList(new List<SoundManagerItem>(), 1);

            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                tempi = SoundManagerItem.BuildSample(aValue);
                temp.AddItem(tempi);

                tempi = SoundManagerItem.BuildSample(aValue);
                temp.AddItem(tempi);

                tempi = SoundManagerItem.BuildSample(aValue);
                temp.AddItem(tempi);
            }
            else
            {
                tempi = SoundManagerItem.BuildSample(-1);
                temp.AddItem(tempi);

                tempi = SoundManagerItem.BuildSample(-1);
                temp.AddItem(tempi);
                
                tempi = SoundManagerItem.BuildSample(-1);
                temp.AddItem(tempi);

            }
            
            return (temp);
        }
        /// <summary>
        /// Calls each item's UpdateSample, which renames it "bbb", and stops at the first item that
        /// reports false.
        /// </summary>
        public bool UpdateSample()
        {
            const String ME = "UpdateSample:";

            logger.Trace(ME + "1:");
            foreach (SoundManagerItem temp in mTheList)
            {
                if (temp.UpdateSample() == false) return (false);
            }

            return (true);
        }

        /// <summary>
        /// Load reads the wave file at once, so a missing or unreadable file fails here and not at
        /// playback. On failure nothing is added and aErrmsg carries the exception message. Unlike
        /// AddItem, the new item is added directly rather than copied, and its name is not checked
        /// for duplicates.
        /// </summary>
        public bool AddSoundPlayer(String aName, String aPath, out String aErrmsg)
        {
            try
            {
                aErrmsg = null;
                SoundPlayer temp = new SoundPlayer(aPath);
                temp.Load();
                SoundManagerItem tempi = new SoundManagerItem(aName
                    , false
                    , SoundManagerItem.SoundType.SOUNDPLAYER
                    , temp
                    , -1);
                TheListValue.Add(tempi);
                return (true);
            }
            catch(Exception e)
            {
                aErrmsg = "AddSoundPlayer: got ex: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Tries every pair even after a failure, collecting one message per failed file with its
        /// path appended. Returns true only when all of them loaded.
        /// </summary>
        public bool AddSoundPlayerList(List<SoundPair> aList, out List<String> aErrmsgs)
        {
            aErrmsgs = new List<String>();
            String temps;
            foreach(SoundPair temp in aList)
            {
                if (!AddSoundPlayer(temp.AccessName, temp.FileName, out temps))
                {
                    aErrmsgs.Add(temps + " (" + temp.FileName + ")");
                }
            }
            return (aErrmsgs.Count < 1);
        }
        /// <summary>
        /// Only SOUNDPLAYER items have a player to stop, and one read back from XML has none; every
        /// item's playing flag is cleared.
        /// </summary>
        public void StopAllSounds()
        {
            foreach(SoundManagerItem temp in mTheList)
            {
                if (temp.SoundTypeValue == SoundManagerItem.SoundType.SOUNDPLAYER)
                {
                    temp.WavValue?.Stop();
                }
                temp.IsPlayingValue = false;
            }
        }
        /// <summary>
        /// Plays the first item with that name and marks it playing. Returns false if no item has
        /// the name or Play throws, which includes MPG items and items read from XML, whose player
        /// is null. Nothing in this code clears the flag when playback ends on its own.
        /// </summary>
        public bool StartSound(String aName)
        {
            SoundManagerItem temp = GetName(aName);
            if (temp == null) return (false);
            try
            {
                // SoundPlayer.Play returns at once and plays on another thread, so the flag is set
                // as soon as playback starts.
                temp.WavValue.Play();
                temp.IsPlayingValue = true;
                return (true);
            }
            catch (Exception e)
            {
                logger.Error("StartSound: Got ex: " + e.ToString());
                return (false);
            }
        }

        /// <summary>
        /// Stops the first item with that name and clears its flag. Like StartSound, it returns
        /// false when the name is missing or the item has no player.
        /// </summary>
        public bool StopSound(String aName)
        {
            SoundManagerItem temp = GetName(aName);
            if (temp == null) return (false);
            try
            {
                temp.WavValue.Stop();
                temp.IsPlayingValue = false;
                return (true);
            }
            catch (Exception e)
            {
                logger.Error("StopSound: Got ex: " + e.ToString());
                return (false);
            }
        }

        /// <summary>
        /// Full type name, "WpfGameLib.SoundManagerList".
        /// </summary>
        public static String CLASS_NAME = typeof(SoundManagerList).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Input to AddSoundPlayerList: AccessName becomes the item name that StartSound and StopSound
    /// look up, and FileName is the wave file path.
    /// </summary>
    public class SoundPair
    {
        public String AccessName {get;set; }
        public String FileName {get; set; }

        /// <summary>
        /// Both properties start as empty strings rather than null.
        /// </summary>
        public SoundPair()
        {
            AccessName = "";
            FileName = "";
        }
        public SoundPair(String aAccessName, String aFileName)
        {
            AccessName = aAccessName;
            FileName = aFileName;
        }
    }
}

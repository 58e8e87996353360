/*
 * Holds one named sound entry: a name, a playing flag, a kind, an optional SoundPlayer and an
 * integer. It adds copying, text, logging and XML round-trip support. The constructors route
 * through Reset or Set, so every field is assigned in one place. ToXML and FromXML use
 * XmlSerializer, and WriteFile and ReadFile wrap them around a file, so only public properties
 * without XmlIgnore survive a round trip and the SoundPlayer does not. Tester and BuildSample
 * exercise this chain by writing a sample to disk and reading it back into a default item.
 */
using System;
using System.IO;
using System.Media;
using System.Text;
using System.Xml.Serialization;
using NLog;
using static WpfGameLib.IdLibrary;

namespace WpfGameLib
{
        /// <summary>
        /// XmlSerializer writes the public read-write properties below, not the private fields
        /// behind them.
        /// </summary>
        [Serializable]
 public class SoundManagerItem
    {
        private String mName;
        private bool mIsPlaying;
        private SoundType mSoundType;
        private SoundPlayer mWav;
        private Int32 mMpg;

        public String NameValue { get => mName; set => mName = value; }
        public bool IsPlayingValue { get => mIsPlaying; set => mIsPlaying = value; }
        public SoundType SoundTypeValue { get => mSoundType; set => mSoundType = value; }
        /// <summary>
        /// Excluded from XML, so an item rebuilt by FromXML keeps the null player that Reset sets
        /// in the parameterless constructor.
        /// </summary>
        [XmlIgnore]
        public SoundPlayer WavValue { get => mWav; set => mWav = value; }
        public Int32 MpgValue { get => mMpg; set => mMpg = value; }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create the object before it fills the
        /// properties. Reset gives the defaults: name "unused", not playing, MPG, no player and -1.
        /// </summary>
        public SoundManagerItem()                 // Need to have this.
        {
            Reset();
        }
        public SoundManagerItem(
              String aName
            , bool aIsPlaying
            , SoundType aSoundType
            , SoundPlayer aWav
            , Int32 aMpg)
        {
            Set(aName, aIsPlaying, aSoundType,  aWav, aMpg);
        }
        /// <summary>
        /// The copy shares the source's SoundPlayer object, because Set copies the reference.
        /// </summary>
        public SoundManagerItem(SoundManagerItem aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mName = "unused";
            mIsPlaying = false;
            mSoundType = SoundType.MPG;
            mWav = null;
            mMpg = -1;
        }
        public void Set(
              String aName
            , bool aIsPlaying
            , SoundType aSoundType
            , SoundPlayer aWav
            , Int32 aMpg)
        {
            mName = aName;
            mIsPlaying = aIsPlaying;
            mSoundType = aSoundType;
            mWav = aWav;
            mMpg = aMpg;
        }
        /// <summary>
        /// Copies each field; aFrom must not be null. ReadFile relies on this to load a
        /// deserialized item into an existing instance.
        /// </summary>
        public void Set(SoundManagerItem aFrom)
        {
            mName = aFrom.mName;
            mIsPlaying = aFrom.mIsPlaying;
            mSoundType = aFrom.mSoundType;
            mWav = aFrom.mWav;
            mMpg = aFrom.mMpg;
        }

        /// <summary>
        /// Null-tolerant wrapper around ToString that returns the text "null" for a null item.
        /// </summary>
        public static String ToStringP(SoundManagerItem aValue)
        {
            if (aValue == null) return "null";
            return aValue.ToString();
        }
        public override String ToString()
        {
            return "mName='" + mName + "'"
                + ", mIsPlaying=" + mIsPlaying
                + ", mSoundType=" + mSoundType
                + ", mWav=" + mWav
                + ", mMpg=" + mMpg
                ;
        }

        public void Logit(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            String msg = this.LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, msg);
        }
        /// <summary>
        /// Returns an empty string when IdLibrary.WithinLoggerLevel rejects aLevel. MINIMUM gives
        /// one line built from ToString, and any other depth gives a four-line block.
        /// SoundManagerList calls this directly to nest items under its own header with a deeper
        /// indent.
        /// </summary>
        public String LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";
            StringBuilder sb = new StringBuilder();
            if (aDepth == LogDocDepth.MINIMUM)
            {
                sb.Append(aIndent + aHeader + " " + this.ToString());
                return sb.ToString();
            }
            // MAX, FULL and MODERATE
            sb.AppendLine(aIndent + aHeader + " SoundManagerItem (" + aDepth + "):");
            sb.AppendLine(aIndent + "    mName='" + mName + "'"
                + ", mIsPlaying=" + mIsPlaying
                + ", mSoundType=" + mSoundType);
            sb.AppendLine(aIndent + "    mWav=" + mWav
                + ", mMpg=" + mMpg);
            sb.AppendLine(aIndent + "    End of SoundManagerItem");
            return sb.ToString();
        }


        /// <summary>
        /// Any failure is logged and rethrown as an Exception whose message is "ToXML" and whose
        /// inner exception is the original.
        /// </summary>
        public String ToXML()
        {
            const String ME = "ToXML:";

            try
            {
                var serializer = new XmlSerializer(typeof(SoundManagerItem));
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
        /// Returns a new item parsed from xml and leaves this instance untouched. A null or empty
        /// string gives null rather than an exception, and a parse failure is logged and rethrown
        /// wrapped.
        /// </summary>
        public SoundManagerItem FromXML(String xml)
        {
            const String ME = "FromXML:";

            SoundManagerItem temps = null;
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(SoundManagerItem));
                    temps = (SoundManagerItem)serializer.Deserialize(new System.IO.StringReader(xml));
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
        /// Replaces any existing file with ToXML's text; errors are logged and returned as false
        /// instead of thrown.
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
                logger.Error(ME + " Got exception '" + e + "'");
                return (false);
            }
            return (true);
        }
        /// <summary>
        /// A missing file or bad XML ends in the catch before anything changes. An empty file makes
        /// FromXML return null, and Set throws on its first read of it, so that case also returns
        /// false with this item unchanged.
        /// </summary>
        public bool ReadFile(String fileName)
        {
            const String ME = "ReadFile:";

            try
            {
                StreamReader sr = new StreamReader(fileName);
                String temps = sr.ReadToEnd();
                sr.Close();

                SoundManagerItem itemtemp = this.FromXML(temps);
                this.Set(itemtemp);
            }
            catch (Exception e)
            {
                logger.Error(ME + " Got exception '" + e + "'");
                return (false);
            }
            return (true);
        }
        public static bool Tester()
        {
            const String ME = "Tester:";

            // A relative path, so the file lands in the current working directory;
            // SoundManagerList.Tester writes the same name.
            String testPath = "testSoundManager.xml";

            logger.Info("");
            logger.Info(ME + "1:");
            SoundManagerItem tempa;
            SoundManagerItem temp2, temp3;

            try
            {
                // tempa stays a default item until ReadFile fills it from the file written from
                // temp2, so the final log should show "aaa", playing, MPG.
                tempa = new SoundManagerItem();
                temp2 = BuildSample(1);
                // temp3 is a copy of temp2 renamed "bbb", so the two Logit calls show the
                // multi-line and one-line formats for different names.
                temp3 = new SoundManagerItem(temp2);
                temp3.NameValue = "bbb";
            }
            catch (Exception e)
            {
                logger.Error(ME + " Constructor test got ex: " + e);
                return (false);
            }

            try
            {
                logger.Info(ME + " ToStringP(fi2)=[" + ToStringP(temp2) + "]");
                logger.Info("");
                temp2.Logit(NLog.LogLevel.Info, "", ME + " Logit without indent:", LogDocDepth.MAX);
                temp3.Logit(NLog.LogLevel.Info, "   ", ME + " Logit with indent:", LogDocDepth.MINIMUM);
              }
                catch (Exception e)
            {
                logger.Error(ME + " Logit test got ex: " + e);
                return (false);
            }

            try
            {
                logger.Info("");
                if (temp2.WriteFile(testPath) == false)
                {
                    logger.Info(ME + " WriteFile(" + testPath + ") failed, returning false");
                    return (false);
                }

                bool bres = tempa.ReadFile(testPath);
                if (bres == false)
                {
                    logger.Info(ME + " Read " + testPath + " failed, returning false");
                    return (false);
                }
                tempa.Logit(NLog.LogLevel.Info, "", ME + " Read " + testPath + ":", LogDocDepth.MAX);
            }
            catch (Exception e)
            {
                logger.Error(ME + " Read/Write test got ex: " + e);
                return (false);
            }

            logger.Info(ME + " tests completed successfully");
            return (true);
        }

        /// <summary>
        /// Builds fixed test items: 1 gives "aaa" playing MPG, 2 gives "bbb" SOUNDPLAYER, 3 gives
        /// "ccc" MPG, and any other value a Reset default. None of them has a player, and each has
        /// -1 as its integer.
        /// </summary>
        public static SoundManagerItem BuildSample(int aValue)
        {
            const String ME = "BuildSample:";
            logger.Info(ME + " aValue='" + aValue + "'");

            SoundManagerItem tempi;
            if (aValue == 1)
            {
                tempi = new SoundManagerItem("aaa", true, SoundType.MPG, null, -1);
            }
           else if (aValue == 2)
            {
                tempi = new SoundManagerItem("bbb", false, SoundType.SOUNDPLAYER, null, -1);
            }
            else if (aValue == 3)
            {
                tempi = new SoundManagerItem("ccc", false, SoundType.MPG, null, -1);
            }
            else
            {
                tempi = new SoundManagerItem();
            }
            return tempi;
        }

        /// <summary>
        /// Renames the item to "bbb" and reports success; SoundManagerList.UpdateSample calls it
        /// for each item.
        /// </summary>
        public bool UpdateSample()
        {
            const String ME = "UpdateSample:";

            logger.Info(ME + "1: mName = bbb");
            mName = "bbb";

            return (true);
        }

        /// <summary>
        /// XmlSerializer writes enum values by name, so saved files contain these names, not the
        /// numbers.
        /// </summary>
        public enum SoundType 
        {
            SOUNDPLAYER = 0,
            MPG = 1
        };
        /// <summary>
        /// Full type name, "WpfGameLib.SoundManagerItem".
        /// </summary>
        public static String CLASS_NAME = typeof(SoundManagerItem).ToString();

        /// <summary>
        /// One NLog logger named after this class, shared by all instances.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}

/*
 * Turns each command-line path into a SoundPair whose name is the file name without extension and
 * whose path is the full path, then hands the whole list to one SoundManagerList in a single call.
 * The program then plays every sound that loaded, using its name. Next it saves the list to XML
 * and reads it into a second, empty list. Only that second list is printed, so the output shows
 * what survived the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using WpfGameLib;

namespace SoundExample
{
    /// <summary>
    /// Loads the WAV files named on the command line, plays and stops each, saves the list to
    /// sounds.xml and prints the list read back from it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments it prints usage and exits with code 1 before NLog is configured.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: SoundExample.exe file.wav [file.wav ...]");
                return 1;
            }
            // The global NLog configuration sends Info through Fatal to the console; Debug and
            // Trace are dropped.
            LoggingConfiguration config = new LoggingConfiguration();
            config.AddRule(LogLevel.Info, LogLevel.Fatal, new ConsoleTarget("console"));
            LogManager.Configuration = config;

            List<SoundPair> pairs = new List<SoundPair>();
            foreach (string arg in args)
            {
                // For example "sounds/boom.wav" gives the name "boom", which StartSound and
                // StopSound use below.
                pairs.Add(new SoundPair(Path.GetFileNameWithoutExtension(arg), Path.GetFullPath(arg)));
            }
            SoundManagerList sounds = new SoundManagerList();
            List<string> errmsgs;
            // The returned success flag is ignored; every failure is printed from errmsgs and only
            // loaded sounds are iterated.
            sounds.AddSoundPlayerList(pairs, out errmsgs);
            foreach (string errmsg in errmsgs) Console.WriteLine("not loaded: " + errmsg);

            foreach (SoundManagerItem item in sounds)
            {
                Console.WriteLine("playing " + item.NameValue + ": " + sounds.StartSound(item.NameValue));
                // Each sound gets half a second of playback before it is stopped.
                Thread.Sleep(500);
                Console.WriteLine("stopped " + item.NameValue + ": " + sounds.StopSound(item.NameValue));
            }

            // sounds.xml is a relative path, so it lands in the current working folder.
            Console.WriteLine("saved sounds.xml: " + sounds.WriteFile("sounds.xml"));
            SoundManagerList readBack = new SoundManagerList();
            Console.WriteLine("read sounds.xml: " + readBack.ReadFile("sounds.xml"));
            Console.WriteLine(readBack.LogitDetailToString(LogLevel.Info, "", "sounds.xml", IdLibrary.LogDocDepth.FULL));
            return 0;
        }
    }
}

/*
 * Tests the version 10 to 11 library against two test installations registered under the V10 and
 * V11 class ids. xUnit builds a new instance per test, so every test starts from fresh folders set
 * up by the constructor. The v10 data folder is redirected to Eigene while v11 keeps Daten, both
 * hold a Benutzer.db with different text, and Kunden.adr exists on both sides to force a name
 * clash. The tests trace StartCopy end to end, its cancel path, and the copy and filter rules of
 * FolderUtil.
 */
extern alias upgrade10;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using upgrade10::Gardatra.Upgrade10To11;
using Xunit;

namespace Gardatra.Tests
{
    public class Upgrade10To11Tests : IDisposable
    {
        readonly Installation v10 = new Installation(Installation.V10, "<Value Name=\"UseCurrentPath\">False</Value><Value Name=\"SystemDataPath\">DATA\\</Value>");
        /// <summary>
        /// With UseCurrentPath True, the v11 databases stay in Daten, which is where copied
        /// databases are expected.
        /// </summary>
        readonly Installation v11 = new Installation(Installation.V11, "<Value Name=\"UseCurrentPath\">True</Value>");

        public Upgrade10To11Tests()
        {
            // Version 10 keeps its databases in a data folder of its own, named in winplus.xdb.
            v10.Write("System/winplus.xdb", v10.Read("System/winplus.xdb").Replace("DATA", v10["Eigene"]));
            v10.Write("System/Benutzer.db", "alt");
            v11.Write("System/Benutzer.db", "neu");
            v10.Write("Eigene/Kunden.adr", "kunden 10");
            v11.Write("Daten/Kunden.adr", "kunden 11");
            v10.Write("Eigene/Liste.ADL", "liste");
            // Not a database type, so it must not appear in CopyInfo.Databases.
            v10.Write("Eigene/notiz.txt", "keine Datenbank");
        }

        public void Dispose()
        {
            v10.Dispose();
            v11.Dispose();
        }

        [Fact]
        public void StartCopyCarriesVersion10IntoVersion11()
        {
            v10.Write("Benutzer/Hans/Liste.fm1", "format");
            v10.Write("Gruppen/Verkauf/gruppe.xdb", "gruppe");
            v10.Write("System/Brief.fm2", "system");
            v10.Write("System/Vorlagen/Word.fdb", "vorlage");
            v10.Write("System/Server.ini", "server");
            v10.Write("System/MainSubDlg.xml", "dlg");
            v10.Write("System/system.db", "auswahl");
            v10.Write("System/Termine.mdb", "termine");

            CopyInfo ci = new CopyInfo();
            Assert.Equal(v11["System"], ci.V11.SystemPath);
            // Names sorts the list before comparing, so the order in which CopyInfo finds the
            // files does not matter.
            Assert.Equal(new[] { "Kunden.adr", "Liste.ADL" }, Names(ci.Databases));

            List<string> steps = new List<string>();
            Assert.True(ci.StartCopy(name => { steps.Add(name); return false; }));

            // Benutzer.db is overwritten, and the previous v11 file survives as Benutzer.db.bak.
            Assert.Equal("alt", v11.Read("System/Benutzer.db"));
            Assert.Equal("neu", v11.Read("System/Benutzer.db.bak"));
            foreach (string file in new[] { "Benutzer/Hans/Liste.fm1", "Gruppen/Verkauf/gruppe.xdb", "System/Brief.fm2",
                "System/Vorlagen/Word.fdb", "System/Server.ini", "System/MainSubDlg.xml", "System/system.db", "System/Termine.mdb" })
                Assert.Equal(v10.Read(file), v11.Read(file));
            Assert.Equal("kunden 11", v11.Read("Daten/Kunden.adr"));
            // With the same name on both sides, the existing v11 database stays and the v10 one is
            // added as Kunden (1).adr.
            Assert.Equal("kunden 10", v11.Read("Daten/Kunden (1).adr"));
            Assert.Equal("liste", v11.Read("Daten/Liste.ADL"));
            // Each step name reaches the callback, Termine among them.
            Assert.Contains("Termine", steps);
        }

        [Fact]
        public void StartCopyKeepsChangedSystemFormatsAndGoesOnWithoutGroups()
        {
            v10.Write("System/Brief.fm2", "system 10");
            v11.Write("System/Brief.fm2", "system 11");
            // Without the Gruppen folder, the run must still succeed and go on to the databases.
            Directory.Delete(v10["Gruppen"]);

            Assert.True(new CopyInfo().StartCopy(name => false));

            // The changed format stays; version 10's lands beside it.
            Assert.Equal("system 11", v11.Read("System/Brief.fm2"));
            Assert.Equal("system 10", v11.Read("System/Brief (1).fm2"));
            Assert.Equal("liste", v11.Read("Daten/Liste.ADL"));
        }

        [Fact]
        public void StartCopyStopsWhenTheCallbackCancels()
        {
            v10.Write("Benutzer/Hans/Liste.fm1", "format");
            CopyInfo ci = new CopyInfo();

            // Returning true at the Benutzer Formate step makes StartCopy return false.
            Assert.False(ci.StartCopy(name => name == "Benutzer Formate"));

            // Benutzer.db already holds the v10 text, so that step runs before the formats; the
            // formats and databases come after the cancel and are never copied.
            Assert.Equal("alt", v11.Read("System/Benutzer.db"));
            Assert.False(File.Exists(v11["Benutzer/Hans/Liste.fm1"]));
            Assert.False(File.Exists(v11["Daten/Liste.ADL"]));
        }

        [Fact]
        public void CopyFileFollowsItsOption()
        {
            string source = v10["System/Benutzer.db"], dest = v11["System/Benutzer.db"];

            // DontOverwrite keeps the existing file and reports false.
            Assert.False(FolderUtil.CopyFile(source, dest, FolderUtil.CopyFileOption.DontOverwrite));
            Assert.Equal("neu", v11.Read("System/Benutzer.db"));

            // WriteAsNewFileName writes under a numbered name, here Benutzer (1).db, and reports
            // true.
            Assert.True(FolderUtil.CopyFile(source, dest, FolderUtil.CopyFileOption.WriteAsNewFileName));
            Assert.Equal("alt", v11.Read("System/Benutzer (1).db"));
            // The numbered copy is the source already: nothing more is written.
            Assert.False(FolderUtil.CopyFile(source, dest, FolderUtil.CopyFileOption.WriteAsNewFileName));
            Assert.False(File.Exists(v11["System/Benutzer (2).db"]));

            // The differing target is moved aside to Benutzer.db.bak before the source is written.
            Assert.True(FolderUtil.CopyFile(source, dest, FolderUtil.CopyFileOption.OverwriteCreateBackup));
            Assert.Equal("neu", v11.Read("System/Benutzer.db.bak"));
            // Identical files are never copied again.
            Assert.False(FolderUtil.CopyFile(source, dest, FolderUtil.CopyFileOption.Overwrite));

            v11.Write("System/Benutzer.db", "neuer");
            // With a backup already there, the next one is numbered after the full name, giving
            // Benutzer.db(1).bak, unlike the numbered copy Benutzer (1).db.
            Assert.True(FolderUtil.CopyFile(source, dest, FolderUtil.CopyFileOption.OverwriteCreateBackup));
            Assert.Equal("neu", v11.Read("System/Benutzer.db.bak"));
            Assert.Equal("neuer", v11.Read("System/Benutzer.db(1).bak"));
        }

        [Fact]
        public void ExtCopyLeavesOutExcludedSuffixes()
        {
            v10.Write("Benutzer/Hans/a.xml", "a");
            v10.Write("Benutzer/Hans/a.xml.bak", "b");

            CopyFaults faults = new CopyFaults();
            // a.xml.bak matches the exclude pattern and is skipped, while a.xml is copied.
            Assert.True(FolderUtil.ExtCopy(v10["Benutzer"], v11["Benutzer"], faults, new ArrayList { "*.*" }, new ArrayList { "*.bak" },
                FolderUtil.CopyFileOption.Overwrite, name => false));

            Assert.Equal("a", v11.Read("Benutzer/Hans/a.xml"));
            Assert.False(File.Exists(v11["Benutzer/Hans/a.xml.bak"]));
        }

        static string[] Names(ArrayList files)
        {
            List<string> names = new List<string>();
            foreach (FileInfo fi in files)
                names.Add(fi.Name);
            // An ordinal sort gives a fixed order: Kunden.adr before Liste.ADL.
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }
    }
}

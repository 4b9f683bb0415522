/*
 * Test helper that builds a throwaway installation under a random temp folder. When given a CLSID,
 * it also registers it, so code looking up that CLSID finds the Programm folder; Dispose removes
 * both. Tests using it run one after another, because they write the same registry keys.
 */
using System;
using System.IO;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Gardatra.Tests
{
    /// <summary>
    /// A hand-made installation in a temporary folder: Programm with winplus.sys, System with the
    /// settings file, Benutzer, Gruppen and Daten beside it, and its CLSID in HKEY_CLASSES_ROOT.
    /// </summary>
    sealed class Installation : IDisposable
    {
        /// <summary>
        /// Class ids that the version 10 and version 11 test installations register under.
        /// </summary>
        public const string V10 = "{C03A646D-7F9C-496B-A7BE-2790E6E69330}";
        public const string V11 = "{F90A0BB0-C82B-429F-ABAA-791FF43A1EF2}";

        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string clsid;

        public Installation(string clsid, string settingsXml, string settingsFile = "winplus.xdb", string rootXml = "")
        {
            this.clsid = clsid;
            // Sys-Path is relative to Programm and leads to the System folder beside it.
            Write("Programm/winplus.sys", "[gardatra Adress PLUS]\nSys-Path=..\\System\n");
            // settingsXml goes inside System/Settings, while rootXml becomes a further top-level
            // node.
            Write("System/" + settingsFile, "<Settings><Node Name=\"System\"><Node Name=\"Settings\">" + settingsXml + "</Node></Node>" + rootXml + "</Settings>");
            foreach (string dir in new[] { "Benutzer", "Gruppen", "Daten", "System/Vorlagen" })
                Directory.CreateDirectory(Path.Combine(Root, dir));
            // A null clsid leaves the registry untouched, and Dispose then skips it too.
            if (clsid != null)
                Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid + @"\LocalServer32").SetValue("", Root + "/Programm\\AdressPLUS.exe");
        }

        public string this[string relative] => Path.Combine(Root, relative);

        public void Write(string relative, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this[relative]));
            File.WriteAllText(this[relative], text);
        }

        public string Read(string relative) => File.ReadAllText(this[relative]);

        public void Dispose()
        {
            if (clsid != null)
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + clsid, false);
            Directory.Delete(Root, true);
        }
    }
}

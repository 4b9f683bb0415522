using System;
using System.IO;
using System.Collections;
using log4net;

namespace Gardatra.UpgradeTo14
{
    class FolderUtil
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //CopyFileOption - Enumaratdon gibt an wie Copy-File und Copy-FileOnlyIfNeeded das Kopieren der Datei handhaben
        internal enum CopyFileOption { Overwrite, OverwriteCreateBackup, WriteAsNewFileName, DontOverwrite };
        

        //ExtCopy - Methode - Kopiert Dateien und Ordnerstruktur von SourceFolder nach DestFolder mit erweiteerten Parametern
        // DestFolder - Zielordner für Kopiervorgang
        // SourceFolder - Quellordner der Kopiert werden soll
        //copyFaults - Kollektion der CopyFault-Objekte die auftretende Fehler enthält
        //DirStrtPattern - Muster der zu kopierenden Dateien im Quellordner
        //Exclude - Dateien im Quellverzeichnis, die nicht kopiert werden sollen
        //syncProgress - Callbackfunktion zur Anzeige des Kopiervorgangs
        // Kopieren Ziel überspringen bzw überschreiben wird in der Methode geregelt
        public static bool ExtCopy(string sourceFolderName, string destFolderName, CopyFaults copyFaults, ArrayList FilePattern,
            ArrayList Exculde, CopyFileOption copyOp, CopyInfo.Progress syncProgress)
        {

            // Destination paths are built by replacing the source root inside each full path, so both
            // names are handed on in the DirectoryInfo full name form that the walk produces. A
            // missing source folder, e.g. Gruppen, has nothing to copy; a cancel returns false.
            if (Directory.Exists(sourceFolderName) &&
                !CopySubFoldersAndFiles(new DirectoryInfo(sourceFolderName), new DirectoryInfo(sourceFolderName).FullName,
                new DirectoryInfo(destFolderName).FullName, copyFaults, 
                FilePattern, Exculde, copyOp, syncProgress))
                return false;
            
            return copyFaults.Count == 0;
        }

        //CopySubFoldersAndFiles - Kopiert die gesamte Ordnerstruktur, inklusive Dateien von Source nach Dest mit  ExtCopy() Methode
        private static bool CopySubFoldersAndFiles(DirectoryInfo folder, string mainSourceFolderName, string mainDestFolderName, CopyFaults copyFaults,
           ArrayList FilePattern, ArrayList Exculde, CopyFileOption copyOption, CopyInfo.Progress syncProgress)
        {
            string destFolderName;
            try
            {
                // Maps the folder into the destination tree by plain text replacement. Example:
                // with source "C:\Alt\User" and destination "D:\Neu\User", "C:\Alt\User\Sub"
                // becomes "D:\Neu\User\Sub".
                destFolderName = folder.FullName.Replace(mainSourceFolderName, mainDestFolderName);
                Directory.CreateDirectory(destFolderName);
            }
            catch (IOException ioe)
            {
                CopyFault cf = new CopyFault(false, mainSourceFolderName, mainDestFolderName, ioe.Message);
                // If the callback returns true, the walk of this folder stops and the fault is not
                // recorded. Otherwise the fault is kept and files are still tried.
                if (syncProgress(cf.ToString()))
                    return false;
                else
                    copyFaults.Add(cf);
            }


            // Subfolders are handled before this folder's own files, so the whole tree is walked
            // depth first, and every subfolder is created even if no file in it matches a pattern.
            DirectoryInfo[] SourceSubfolders = folder.GetDirectories();
            for (int ncountfolders = 0; ncountfolders <= SourceSubfolders.Length - 1; ncountfolders++)
            {
                // A cancel in a subfolder ends the whole walk.
                if (!CopySubFoldersAndFiles(SourceSubfolders[ncountfolders], mainSourceFolderName,
                    mainDestFolderName, copyFaults, FilePattern, Exculde, copyOption, syncProgress))
                    return false;
            }

            foreach (string Pattern in FilePattern)
            {
                // Each pattern is searched on its own. A file that matches two patterns is handled
                // twice, and the second call is skipped by CopyFile when the result already
                // matches.
                FileInfo[] SourceFiles = folder.GetFiles(Pattern);
                for (int nCopyCount = 0; nCopyCount < SourceFiles.Length; nCopyCount++)
                {
                    string destFileName = SourceFiles[nCopyCount].FullName.Replace(mainSourceFolderName, mainDestFolderName);
                    try
                    {
                        // The relative path under the destination root, for example
                        // "Sub\Datei.fmx". It is both the name shown in progress and the value
                        // that exclude entries are tested against.
                        string ListOutPut = destFileName.Replace(mainDestFolderName, "").TrimStart('\\');

                        bool FilterOut = false;
                        // An exclude entry starting with '*' matches by suffix, with case counted:
                        // "*.bak" matches "Sub\a.bak". The first character of an entry is read, so
                        // an empty entry throws, and the fault is recorded for this file.
                        foreach (string FilterItem in Exculde)
                            if (FilterItem[0] == '*')
                                if (FilterItem.Length <= ListOutPut.Length)
                                    if (String.Compare(ListOutPut.Substring(ListOutPut.Length - (FilterItem.Length - 1)), FilterItem.Substring(1)) == 0)
                                        FilterOut = true;

                        // Any other exclude entry must equal the whole relative path, with case
                        // ignored.
                        foreach (string FilterItem in Exculde)
                            if (String.Compare(FilterItem, ListOutPut, true) == 0)
                            {
                                FilterOut = true;
                                break;
                            }

                        if (FilterOut == false)
                        {
                            // A true return from the callback means cancel. The walk of this
                            // folder stops before the file is copied.
                            if (syncProgress(ListOutPut))
                                return false;
                            CopyFile(SourceFiles[nCopyCount].FullName, destFileName, copyOption);

                        }
                    }
                    catch (Exception e)
                    {
                        CopyFault cf = new CopyFault(true, SourceFiles[nCopyCount].FullName, destFileName, e.Message);
                        syncProgress(cf.ToString());
                        copyFaults.Add(cf);
                    }
                }
            }
            return true;
        }

        //CopyFile - Methode - Kopiert Dateien je nach CopyFileOption
        internal static bool CopyFile(string sourceFileName, string destFileName, CopyFileOption option)
        {
            bool inhibitCopy = false;

            // A missing source is not a fault. Optional files such as Termine.adl can be requested
            // without checking first, and the result is true.
            if (!File.Exists(sourceFileName))
                return true;
            else
            {//is the destination file same as the source file?

                //determine to copy in CopyFileOption 
                if (File.Exists(destFileName))
                {
                    FileInfo destFI = new FileInfo(destFileName);
                    FileInfo sourceFI = new FileInfo(sourceFileName);
                    // Same length and same UTC write time count as the same file. The copy is
                    // skipped and the result is false, even though nothing failed.
                    if (destFI.Length == sourceFI.Length && destFI.LastWriteTimeUtc == sourceFI.LastWriteTimeUtc)
                        inhibitCopy = true;// file on destionation is the same as the source file
                    else
                    {
                        if (option == CopyFileOption.DontOverwrite)
                            inhibitCopy = true; //Won't copy and keep original file on destination
                        else
                        {
                            // Keeps the old destination before it is overwritten. It tries
                            // "x.bak", then "x(1).bak", then "x(2).bak". Each try uses
                            // DontOverwrite, so an existing, different backup is never replaced.
                            // If all three exist and differ, the file is overwritten with no new
                            // backup.
                            if (option == CopyFileOption.OverwriteCreateBackup)//Copy file make a backup of the original file as *.bak
                                if (!CopyFile(destFileName, destFileName + ".bak", CopyFileOption.DontOverwrite))
                                    if (!CopyFile(destFileName, destFileName + "(1).bak", CopyFileOption.DontOverwrite))
                                        CopyFile(destFileName, destFileName + "(2).bak", CopyFileOption.DontOverwrite);


                            // Leaves the existing destination alone and writes beside it under a
                            // numbered name. Example: "Liste.fmx" becomes "Liste (1).fmx", then
                            // "Liste (2).fmx" and so on, up to "(19)"; "Liste" becomes "Liste (1)".
                            if (option == CopyFileOption.WriteAsNewFileName)//Copy file Test if File already Exists as Filename(n), if not overwrite the file
                            {
                                string fNameExtN = "";
                                string ext = Path.GetExtension(destFileName);
                                for (int ni = 1; ni < 20; ni++)
                                {
                                    fNameExtN = String.Format("{0} ({1}){2}", destFileName.Substring(0, destFileName.Length - ext.Length),
                                        ni, ext);

                                    if (!File.Exists(fNameExtN))
                                        break;
                                    else
                                    {
                                        FileInfo existFI = new FileInfo(fNameExtN);
                                        // A numbered file that matches the source file in
                                        // length and UTC write time ends the search without
                                        // copying.
                                        if (sourceFI.Length == existFI.Length && sourceFI.LastWriteTimeUtc == existFI.LastWriteTimeUtc)
                                        {
                                            inhibitCopy = true;
                                            break;
                                        }
                                        else
                                            fNameExtN = "";
                                    }
                                }
                                // If numbers 1 to 19 are all taken by differing files, nothing is
                                // written.
                                if (fNameExtN.Length == 0)
                                    inhibitCopy = true;
                                else
                                    destFileName = fNameExtN;
                            }
                        }
                    }
                }
            }

            if (!inhibitCopy)
                File.Copy(sourceFileName, destFileName, true);

            // True only when a copy was made. The backup chain above relies on this: false means
            // the backup name was taken or the files were the same.
            return !inhibitCopy;
        }

        //Löschen von Ordner und Dateien
        public static void DeleteAllFiles(string directory, CopyFaults copyFaults, CopyInfo.Progress syncProgress)
        {
            string sourceFileName = "";

            if (Directory.Exists(directory))
            {
                // Files are deleted first, then subfolders by recursion, then the folder itself. A
                // folder that still holds a file whose delete failed stays in place without a
                // further fault, because the folder delete error is dropped.
                string[] fileEntries = Directory.GetFiles(directory);
                foreach (string file in fileEntries)
                {
                    sourceFileName = file;
                    try
                    {
                        // Here the callback only reports progress. Its return value is not read,
                        // so deletion cannot be cancelled.
                        syncProgress(file);
                        File.Delete(file);
                    }
                    catch (Exception e)
                    {
                        CopyFault cf = new CopyFault(false, sourceFileName, "", e.Message);
                        syncProgress(cf.ToString());
                        copyFaults.Add(cf);
                    }
                }

                string[] subdirectoryEntries = Directory.GetDirectories(directory);
                foreach (string subdirectory in subdirectoryEntries)
                    DeleteAllFiles(subdirectory, copyFaults, syncProgress);

                try
                {
                    Directory.Delete(directory);
                }
                catch (Exception) { }
            }
        }

        //Löschen des Ordners
        public static void DeleteDirectory(string directory, CopyFaults copyFaults, CopyInfo.Progress syncProgress)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(directory);

                if (di.Exists)
                {
                    di.Delete(true);
                }
            }
            catch (Exception e)
            {
                CopyFault cf = new CopyFault(false, directory, "", e.Message);
                if (!syncProgress(cf.ToString()))
                    copyFaults.Add(cf);
            }
        }
    }
}

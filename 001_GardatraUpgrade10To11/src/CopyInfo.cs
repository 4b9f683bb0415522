/*
 * Copies settings, formats, selection lists, appointments and user databases from an Adress PLUS
 * 10 installation into version 11. The field initializers locate both installations before the
 * constructor body runs, so the V10 file dialog can appear while the object is being built. The
 * constructor then lists the .adl and .adr files in the V10 data folder. StartCopy handles each
 * group selected in the CopyItems bit mask, always in the same order, and calls the Progress
 * callback before every group and every file. A true return from the callback cancels the copy and
 * makes StartCopy return false.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Gardatra.Upgrade10To11
{
	public class CopyInfo
	{
		/// <summary>
		/// The values are powers of two, so they can be combined as bits in CopyItems.
		/// </summary>
		public enum CopyItem { UserDB=1, UserFormats=2, SystemFormats=4, WinPlusXDB=8, SystemDB=16, TermineMDB=32};

		public AdressPLUSDirInfo V10 = new AdressPLUSDirInfo("{C03A646D-7F9C-496B-A7BE-2790E6E69330}",true);
		public AdressPLUSDirInfo V11 = new AdressPLUSDirInfo("{F90A0BB0-C82B-429F-ABAA-791FF43A1EF2}",false);
		public ArrayList Databases;
		/// <summary>
		/// All six groups are selected by default; a group can be dropped with, for example,
		/// CopyItems &amp;= ~(int)CopyItem.TermineMDB.
		/// </summary>
		public int CopyItems = (int) CopyItem.UserDB | 
			(int)CopyItem.SystemFormats | 
			(int) CopyItem.UserFormats |
			(int) CopyItem.WinPlusXDB | 
			(int) CopyItem.SystemDB |
			(int) CopyItem.TermineMDB;

		public CopyInfo()
		{
			Databases = new ArrayList();
			if(V10.DataPath.Length > 0)
			{
				try
				{
					DirectoryInfo di = new DirectoryInfo(V10.DataPath);
					FileInfo[] afi = di.GetFiles();
					for(int ii=0; ii< afi.Length; ii++)
					{
						string FileName = afi[ii].Name;
						// The extension is taken from the last three characters in lower case.
						// "Kunden.ADR" counts, "Kunden.adrx" does not. The length check keeps
						// Substring from getting a negative start.
						if(FileName.Length > 3)
						{
							string Ext = FileName.Substring(FileName.Length-3).ToLower();
							if(Ext == "adl" || Ext == "adr")
							{
								Databases.Add(new FileInfo(afi[ii].FullName));
							}
						}
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}

		public bool StartCopy(Progress ProgressInidcator)
		{
			// This first call with an empty name lets the caller cancel before anything is copied.
			if(ProgressInidcator(""))
				return false;

			// Table to keep faults
			CopyFaults faults = new CopyFaults();

			// Lists for search pattern and exclude file
			ArrayList fileName = new ArrayList();			
			ArrayList excludeFileName = new ArrayList();
		
			//User.db kopieren
			if((CopyItems & (int) CopyItem.UserDB) != 0)
			{
				if(ProgressInidcator("Benutzer.db"))
					return false;
						// This direct CopyFile call has no catch of its own, so an exception here
						// leaves StartCopy.
						FolderUtil.CopyFile(V10.SystemPath + "\\Benutzer.db",V11.SystemPath + "\\Benutzer.db",
							FolderUtil.CopyFileOption.OverwriteCreateBackup);
			
			}

			//User Formate kopieren
			if((CopyItems & (int) CopyItem.UserFormats) != 0)
			{
				if(ProgressInidcator("Benutzer Formate"))
					return false;

				//erst ohne Backup
				 fileName.Clear();
				excludeFileName.Clear();
				fileName.Add("*.xml");	fileName.Add("*.xdb");		fileName.Add("*.txt");
				FolderUtil.ExtCopy(V10.UserPath ,V11.UserPath,faults,fileName,excludeFileName, 
					FolderUtil.CopyFileOption.OverwriteCreateBackup,ProgressInidcator);

				//jetzt mit Backup
				excludeFileName.Clear();
				// fileName is not cleared here, so this pass runs with six patterns: xml, xdb and
				// txt again plus fm?, fsq and xrf. CopyFile skips destinations that match in
				// length and write time.
				fileName.Add("*.fm?");	fileName.Add("*.fsq");		fileName.Add("*.xrf");
				FolderUtil.ExtCopy(V10.UserPath ,V11.UserPath,faults,fileName, excludeFileName,FolderUtil.CopyFileOption.WriteAsNewFileName,ProgressInidcator);
			
				if(ProgressInidcator("Gruppen Formate"))
					return false;

				//erst ohne Backup
				fileName.Clear();
				excludeFileName.Clear();
				fileName.Add("*.xml");	fileName.Add("*.xdb");		fileName.Add("*.txt");
				FolderUtil.ExtCopy(V10.GroupPath,V11.GroupPath,faults,fileName,excludeFileName, 
					FolderUtil.CopyFileOption.OverwriteCreateBackup, ProgressInidcator);
				excludeFileName.Clear();

				//jetzt mit Backup
				fileName.Add("*.fm?");	fileName.Add("*.fsq");		fileName.Add("*.xrf");
				// As above, this pass also repeats xml, xdb and txt with WriteAsNewFileName.
				FolderUtil.ExtCopy(V10.GroupPath,V11.GroupPath,faults,fileName,excludeFileName, 
					FolderUtil.CopyFileOption.WriteAsNewFileName, ProgressInidcator);
			}

			// Auswahllisten Daten
			if((CopyItems & (int)CopyItem.SystemDB) != 0)
			{
				if(ProgressInidcator("Auswahllisten"))
					return false;
				fileName.Clear();
				excludeFileName.Clear();
				// system.db and system.adl are copied again under SystemFormats. When the
				// destination already matches the source in length and write time, that second
				// copy is skipped.
				fileName.Add("system.db");fileName.Add("system.adl");

				FolderUtil.ExtCopy(V10.SystemPath,V11.SystemPath,faults,fileName,excludeFileName, 
					FolderUtil.CopyFileOption.OverwriteCreateBackup,ProgressInidcator);
			}

			// command files kopieren
			if((CopyItems & (int) CopyItem.SystemFormats) != 0)
			{
				if(ProgressInidcator("Systemformate"))
					return false;
		
				fileName.Clear();
				excludeFileName.Clear();

				//System-Formate
				fileName.Add("*.fm?");	fileName.Add("*.fsq");		fileName.Add("*.xrf");
				FolderUtil.ExtCopy(V10.SystemPath,V11.SystemPath,faults,fileName,excludeFileName, FolderUtil.CopyFileOption.WriteAsNewFileName, ProgressInidcator);
				fileName.Clear();
				excludeFileName.Clear();

				//Büro-Verbindungen
				fileName.Add("*.fdb");
				// ExtCopy copies nothing when the Vorlagen folder does not exist in V10.
				FolderUtil.ExtCopy(V10.SystemPath + "\\Vorlagen",V11.SystemPath + "\\Vorlagen",faults,fileName,excludeFileName, FolderUtil.CopyFileOption.WriteAsNewFileName, ProgressInidcator);

				//Alle sonstigen Files
				fileName.Clear();
				// These two files are overwritten in place, without a backup or a numbered name.
				fileName.Add("Server.ini");
				fileName.Add("MainSubDlg.xml");
				FolderUtil.ExtCopy(V10.SystemPath,V11.SystemPath,faults,fileName,excludeFileName, FolderUtil.CopyFileOption.Overwrite, ProgressInidcator);

				if(ProgressInidcator("Systemformat"))
					return false;
				fileName.Clear();
				excludeFileName.Clear();
				fileName.Add("system.db");fileName.Add("system.adl");

				FolderUtil.ExtCopy(V10.SystemPath,V11.SystemPath,faults,fileName,excludeFileName, 
					FolderUtil.CopyFileOption.OverwriteCreateBackup,ProgressInidcator);
			}

			//Termine kopieren
			if((CopyItems & (int)CopyItem.TermineMDB) != 0)
			{
				if(ProgressInidcator("Termine"))
					return false;
				fileName.Clear();
				excludeFileName.Clear();
				fileName.Add("Termine.mdb");fileName.Add("Termine.adl");

				FolderUtil.ExtCopy(V10.SystemPath,V11.SystemPath,faults,fileName,excludeFileName, 
					FolderUtil.CopyFileOption.OverwriteCreateBackup,ProgressInidcator);
			}

			//Benutzerdefinierte Datenbanken
			foreach(FileInfo fi in Databases)
			{
				string oldFile = fi.FullName;
				// The destination keeps the source's file name under the V11 data folder. For
				// example, "C:\\A\\Daten\\Kunden.adr" with V11.DataPath "D:\\B" gives
				// "D:\\B\\Kunden.adr". These copies do not pass through the progress callback.
				string newFile = V11.DataPath + oldFile.Substring(fi.DirectoryName.Length);

				FolderUtil.CopyFile(oldFile,newFile,FolderUtil.CopyFileOption.WriteAsNewFileName);
			}

			// A cancel at this last call still returns false, even though all copying has
			// finished.
			if(ProgressInidcator(""))
				return false;

			return true;

		}

		/// <summary>
		/// Gets a file name, a group name, an empty string or a fault text; returning true cancels
		/// the copy.
		/// </summary>
		public delegate bool Progress(string FileName);
	}

}

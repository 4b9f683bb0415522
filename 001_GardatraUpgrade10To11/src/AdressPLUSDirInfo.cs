/*
 * Finds the folders of an installed Adress PLUS program from its COM class registration. The
 * constructor takes the LocalServer32 path from HKEY_CLASSES_ROOT, or lets the user pick
 * AdressPLUS.exe when ChoosePath allows it. It then reads Sys-Path from winplus.sys and resolves
 * it by changing the process's current directory. The group, user and data folders are built from
 * the parent of that system folder, and a data path set in winplus.xdb can replace the data
 * folder. The current directory is set back afterwards, and any failure leaves every path empty.
 */
using System;
using System.Windows.Forms;
using Gardatra.APUtil;
using System.IO;
using APSettingsManagerModuleLib;
using System.Runtime.InteropServices;

namespace Gardatra.Upgrade10To11
{
	public class AdressPLUSDirInfo
	{
		public string ProgrammPath = "";	//echter Speicherplatz des Programm (Erste Ableitung), Datenbanken
		public string SystemPath = "";		//SystemPfad (Eigene Vorlagen etc.), Datenbank
		public string UserPath = "";		//User etc
		public string GroupPath = "";		//Gruppe etc
		public string DataPath = "";		//Speicherplatz der Datenbanken

		public AdressPLUSDirInfo(string CLSID, bool ChoosePath)
		{
			string oldPath =  System.IO.Directory.GetCurrentDirectory();
			try
			{
				string ProgPath = RegUtils.ReadValue(RegistryRootKeys.HKEY_CLASSES_ROOT, "CLSID\\" + CLSID + "\\LocalServer32","","") as string;
				if(ProgPath.Length == 0)
				{
					if(ChoosePath)
					{
						OpenFileDialog ofd = new OpenFileDialog();
						ofd.FileName = "AdressPLUS.exe";
						ofd.Filter = "Adress PLUS (AdressPLUS.exe)|AdressPLUS.exe";
						ofd.Title = "Bitte wählen Sie das Adress PLUS 10 Programm-Verzeichnis";
					
						if(ofd.ShowDialog() == DialogResult.OK)
							ProgPath = ofd.FileName;
						else
							return;
					}
				}
				// Drops the file name, so "X\\AdressPLUS.exe" becomes "X".
				ProgPath = ProgPath.Substring(0,ProgPath.LastIndexOf("\\"));	

				aejw.Ini.cIni ini = new aejw.Ini.cIni(ProgPath+"\\winplus.sys");
				string SystemProgPath = ini.ReadValue("gardatra Adress PLUS","Sys-Path","");
		
				// Changing into the program folder first lets a relative Sys-Path from winplus.sys
				// resolve against it; reading the directory back gives a full path.
				System.IO.Directory.SetCurrentDirectory(ProgPath);
				ProgrammPath = System.IO.Directory.GetCurrentDirectory();
				System.IO.Directory.SetCurrentDirectory(SystemProgPath);
				SystemPath =  System.IO.Directory.GetCurrentDirectory();
				// The parent of the system folder holds Gruppen, Benutzer and Daten.
				System.IO.Directory.SetCurrentDirectory("..");
				string UserGroupPath = System.IO.Directory.GetCurrentDirectory();
			
				GroupPath = UserGroupPath + "\\Gruppen";
				UserPath = UserGroupPath + "\\Benutzer";
				DataPath = UserGroupPath + "\\Daten";
	
				APSettingsManagerModuleLib.IAPSettingsManager APM = null;
				IAPSettings APS = null;
				IAPSettingsNode APN = null;
				try
				{
					//Pfad aus winplus.xdb holen
					APM = new APSettingsManagerClass();
					APS = APM.OpenXDBFileBasedSettings(SystemPath+"\\winplus.xdb",false);
					APN = APS.OpenNode("System:Settings",true,false);	
	
					// Only when UseCurrentPath is false does SystemDataPath replace the Daten
					// default. Trailing backslashes are cut because callers append "\\name".
					if (   (APN.GetBool("UseCurrentPath")==false) )
					{
						DataPath = APN.GetString("SystemDataPath");
						DataPath = DataPath.TrimEnd(new char[]{'\\'});
					}
				}
				catch(Exception ex)
				{
					// A failure here only shows a message, and DataPath keeps the Daten default.
					MessageBox.Show(ex.Message);
				}
				finally
				{
					// COM objects are released in reverse order of opening.
					if(APN != null && Marshal.IsComObject(APN)) Marshal.ReleaseComObject(APN);
					if(APS != null && Marshal.IsComObject(APS)) Marshal.ReleaseComObject(APS);
					if(APM != null && Marshal.IsComObject(APM)) Marshal.ReleaseComObject(APM);
				}
				
				System.IO.Directory.SetCurrentDirectory(oldPath);
		
			}
			catch(Exception ex)
			{
				MessageBox.Show( ex.Message);
				// Empty paths tell callers such as CopyInfo that nothing was found.
				GroupPath = ProgrammPath = SystemPath =  UserPath = DataPath = "";
				System.IO.Directory.SetCurrentDirectory(oldPath);
			}
		}
	}
}

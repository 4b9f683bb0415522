using System;
using System.Collections;

using System.IO;

namespace Gardatra.Upgrade10To11
{
	// Provides utility operations with files and folders.
	class FolderUtil 
	{
		// File copy behaviour
		internal enum CopyFileOption {Overwrite,OverwriteCreateBackup,WriteAsNewFileName,DontOverwrite}
		
		/// <summary>
		/// Returns false when the progress callback cancels, else true only when the collection
		/// holds no faults. Because the collection is shared, this includes faults from earlier
		/// calls. A missing source folder, e.g. Gruppen, has nothing to copy.
		/// </summary>
		public static bool ExtCopy(string sourceFolderName, string destFolderName,CopyFaults copyFaults,ArrayList FilePattern,ArrayList Exculde, 
			CopyFileOption copyOp,CopyInfo.Progress syncProgress)
		{
			if(Directory.Exists(sourceFolderName) &&
				!CopySubFoldersAndFiles(new DirectoryInfo(sourceFolderName), new DirectoryInfo(sourceFolderName).FullName, new DirectoryInfo(destFolderName).FullName,copyFaults,FilePattern,Exculde, copyOp,syncProgress))
				return false;
			return copyFaults.Count == 0;	
		}

		/// <summary>
		/// Returns true only when a file was written. Files with equal length and UTC write time
		/// count as identical and are never copied again.
		/// </summary>
		internal static bool CopyFile(string sourceFileName, string destFileName, CopyFileOption option)
		{
			bool nocopy = false;

			// Определяем. Если файл существует
			if(File.Exists(destFileName)) 
			{
				FileInfo destFile = new FileInfo(destFileName);
				FileInfo srcFile = new FileInfo(sourceFileName);

				if(destFile.Length == srcFile.Length && 
					destFile.LastWriteTimeUtc == srcFile.LastWriteTimeUtc)
					nocopy = true;
				else
				{
					if(option == CopyFileOption.DontOverwrite)
						nocopy = true;
					else if(option == CopyFileOption.OverwriteCreateBackup)	//Backup ?
					{
						// Backups use DontOverwrite so existing backups are kept. The chain tries
						// .bak, then (1).bak, then (2).bak.
						if(!CopyFile(destFileName,destFileName+".bak",CopyFileOption.DontOverwrite))
							if(!CopyFile(destFileName,destFileName+"(1).bak",CopyFileOption.DontOverwrite))
								CopyFile(destFileName,destFileName+"(2).bak",CopyFileOption.DontOverwrite);
					}


					if(option == CopyFileOption.WriteAsNewFileName)	//Neuer Datenname
					{
						string newFileName = "";

						// Tries "name (1).ext" through "name (19).ext", e.g. "Liste.fm1" gives
						// "Liste (1).fm1" and "Liste" gives "Liste (1)". The first free name is used.
						// A numbered copy identical to the source, or 19 differing copies, means
						// nothing is copied.
						string ext = Path.GetExtension(destFileName);
						for(int ii=1; ii<20; ii++)
						{
							newFileName = String.Format("{0} ({1}){2}",
								destFileName.Substring(0,destFileName.Length - ext.Length),
								ii,ext 
								);
		
							if(!File.Exists(newFileName))
								break;

							FileInfo newFile = new FileInfo(newFileName);
							if(srcFile.Length == newFile.Length && 
								srcFile.LastWriteTimeUtc == newFile.LastWriteTimeUtc)
								//identischer Inhalt
							{
								nocopy = true;
								break;
							}
							else
							{
								newFileName = "";
							}
						}

						if(newFileName.Length == 0)
							nocopy = true;
						else
							destFileName = newFileName;
					}
				}
			}
			
			if(!nocopy)
			{
				File.Copy(sourceFileName,destFileName,true);
			}

			return !nocopy;
		}

		// Copies all subfolders and fiels in the specified source folder to 
		// the destination folder
		private static bool CopySubFoldersAndFiles( DirectoryInfo folder,
			string mainSourceFolderName, string mainDestFolderName,CopyFaults copyFaults, ArrayList FilePattern,ArrayList Exculde,CopyFileOption copyOption,CopyInfo.Progress syncProgress) 
		{
			// "Prepare" parameters
			string destFolderName;
			CopyFault cf;

			// Make current foldername in the destination    
			try 
			{
				// The source root prefix of the path is replaced with the destination root.
				// CreateDirectory does nothing if the folder already exists.
				destFolderName = folder.FullName.Replace(mainSourceFolderName,
					mainDestFolderName);

				// Create destination folder if not exist; if it exist - do nothing.
				Directory.CreateDirectory(destFolderName);
			} 
			catch (IOException e) 
			{
				cf = new CopyFault(false, mainSourceFolderName,
					mainDestFolderName, e.Message);
				if(syncProgress(cf.ToString()))
					return false;
				copyFaults.Add(cf);
			}

			// Loop thru all folders
			DirectoryInfo[] subFolders = folder.GetDirectories();
			for (int folderIndex = 0; folderIndex<subFolders.Length; folderIndex++) 
			{
				// Call current procedure recursive to subfolder; a cancel there ends the whole walk
				if(!CopySubFoldersAndFiles(subFolders[folderIndex], mainSourceFolderName, mainDestFolderName,copyFaults,FilePattern,Exculde, copyOption,syncProgress))
					return false;
			}

			// Loop thru all files
			foreach(string fp in FilePattern)
			{
				FileInfo[] files = folder.GetFiles(fp);

				for (int fileIndex = 0; fileIndex < files.Length; fileIndex++) 
				{
					// Make current file name in the destination    
					string destFileName = files[fileIndex].FullName.Replace(mainSourceFolderName, mainDestFolderName);
            
					// Call copy file routine 
					try 
					{
						//ExcludeFiles ?
						string subFileName = destFileName.Replace(mainDestFolderName,"").TrimStart(new char[]{'\\'});

						bool exclude = false;

						foreach(string ex in Exculde)
						{
							// Patterns starting with '*' match by case-sensitive suffix. Every
							// pattern is also compared case-insensitively with the whole relative
							// path.
							if(ex[0] == '*'  &&  //Extension to Exclude
								ex.Length <= subFileName.Length &&
								String.Compare(subFileName.Substring(subFileName.Length - (ex.Length-1)),ex.Substring(1)) == 0)
							{
								exclude = true;
							}

							//absoluter Filename
							if(String.Compare(ex,subFileName,true) == 0)
							{
								exclude = true;
								break;
							}
						}

						if(!exclude)
						{
							if(syncProgress(subFileName))
								return false;

							CopyFile(files[fileIndex].FullName, destFileName, copyOption);
						}
					} 
					catch ( Exception e ) 
					{
						cf = new CopyFault(true, 
							files[fileIndex].FullName, 
							destFileName, e.Message);
						// A failed file is recorded and the loop goes on with the next file. The
						// callback's return value is not checked here.
						syncProgress(cf.ToString());
						copyFaults.Add(cf);
					}
				}
			}
			return true;
		}
	}
}

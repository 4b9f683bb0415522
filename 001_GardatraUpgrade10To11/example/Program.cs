/*
 * Finds the version 10 and version 11 installations through CopyInfo, prints their folders and the
 * database files found, then runs the copy while echoing each step name to the console.
 */
using System;
using System.IO;

namespace Gardatra.Upgrade10To11.Example
{
	/// <summary>
	/// Beispiel-Aufrufer der Bibliothek: zeigt die gefundenen Installationen und kopiert von
	/// Version 10 nach Version 11.
	/// </summary>
	class Program
	{
		[STAThread]
		static void Main()
		{
			CopyInfo ci = new CopyInfo();
			Print("Version 10", ci.V10);
			Print("Version 11", ci.V11);
			foreach(FileInfo fi in ci.Databases)
				Console.WriteLine("Datenbank: " + fi.FullName);

			// Returning false from the callback never asks to cancel, so the copy runs through
			// every step and the printed result reports its outcome.
			bool result = ci.StartCopy(delegate(string name)
			{
				Console.WriteLine(name);
				return false;
			});
			Console.WriteLine("Ergebnis: " + result);
		}

		static void Print(string title, AdressPLUSDirInfo info)
		{
			Console.WriteLine("{0}: Programm {1}, System {2}, Benutzer {3}, Gruppen {4}, Daten {5}",
				title, info.ProgrammPath, info.SystemPath, info.UserPath, info.GroupPath, info.DataPath);
		}
	}
}

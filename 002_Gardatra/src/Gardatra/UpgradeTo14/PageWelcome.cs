/*
 * Wizard page that only shows a fixed introductory text naming what the upgrade takes over and
 * telling the user to press Next.
 */
using System.Drawing;
using System.Windows.Forms;
using Gardatra.Windows.Forms;

namespace Gardatra.UpgradeTo14
{
    /// <summary>
    /// Begrüßungsseite: sagt, was der Assistent tut.
    /// </summary>
    public class PageWelcome : WizardPage
    {
        public PageWelcome()
        {
            Label text = new Label();
            // The fixed 480 by 300 bounds leave room for the text across several lines.
            text.Bounds = new Rectangle(20, 20, 480, 300);
            text.Text = "Willkommen beim Upgrade-Assistenten.\r\n\r\n" +
                "Der Assistent übernimmt die Benutzerdaten einer bisherigen Installation in die neue Version 14: " +
                "Benutzer- und Gruppenformate, Systemformate, Auswahllisten, Termine, Datenbanken und auf Wunsch die Dokumente.\r\n\r\n" +
                "Klicken Sie auf Weiter, um Quelle und Ziel zu wählen.";
            Controls.Add(text);
        }
    }
}

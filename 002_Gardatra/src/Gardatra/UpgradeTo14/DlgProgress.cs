/*
 * Progress window whose SetText serves as the step callback of CopyInfo.StartCopy. Each call shows
 * the current name and pumps pending window messages, so a Cancel click is handled while the copy
 * runs on the UI thread. The return value tells the copy whether to stop.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Gardatra.UpgradeTo14
{
    /// <summary>
    /// Fortschrittsanzeige beim Kopieren, mit der Möglichkeit abzubrechen.
    /// </summary>
    public class DlgProgress : Form
    {
        private Label m_text = new Label();
        private Button m_cancelButton = new Button();
        /// <summary>
        /// Set once by the Cancel button and never cleared, so every SetText after the click
        /// returns true.
        /// </summary>
        private bool cancelled = false;

        public DlgProgress()
        {
            Text = "Daten werden übernommen";
            ClientSize = new Size(420, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Without the control box, the Cancel button is the only way to stop from this window.
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            m_text.Bounds = new Rectangle(10, 15, 400, 40);
            m_cancelButton.Name = "m_cancelButton";
            m_cancelButton.Text = UpgradeTo13.Properties.Resources.CANCELBUTTON;
            m_cancelButton.Bounds = new Rectangle(330, 65, 80, 25);
            m_cancelButton.Click += delegate { cancelled = true; };
            Controls.AddRange(new Control[] { m_text, m_cancelButton });
        }

        /// <summary>
        /// Zeigt den Text und verarbeitet anstehende Ereignisse; true, sobald Abbrechen geklickt
        /// wurde.
        /// </summary>
        public bool SetText(string text)
        {
            m_text.Text = text;
            Application.DoEvents();
            return cancelled;
        }
    }
}

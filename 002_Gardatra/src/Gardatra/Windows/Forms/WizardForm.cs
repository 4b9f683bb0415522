/*
 * Base form for a step-by-step wizard. Any WizardPage added to its controls is sized to the area
 * above the separator, hidden and appended to the page list, and the first one added is shown.
 * Back, Next and Finish move through that list by index. Before going forward or closing with OK
 * they ask the current page's OnWizardNext, and each page gets OnSetActive as it becomes visible.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Gardatra.Windows.Forms
{
    /// <summary>
    /// Assistent: zeigt die Seiten (WizardPage) einzeln in der Reihenfolge, in der sie zu
    /// Controls hinzugefügt werden, mit den Schaltflächen unter der Trennlinie.
    /// </summary>
    public class WizardForm : Form
    {
        protected Button m_backButton = new Button();
        protected Button m_nextButton = new Button();
        protected Button m_cancelButton = new Button();
        protected Button m_finishButton = new Button();
        protected Label m_separator = new Label();

        private readonly List<WizardPage> pages = new List<WizardPage>();
        /// <summary>
        /// Index of the visible page; it stays -1 until the first page is added.
        /// </summary>
        private int current = -1;

        public WizardForm()
        {
            ClientSize = new Size(520, 420);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            m_backButton.Name = "m_backButton";
            m_nextButton.Name = "m_nextButton";
            m_finishButton.Name = "m_finishButton";
            m_cancelButton.Name = "m_cancelButton";
            m_separator.BorderStyle = BorderStyle.Fixed3D;
            m_separator.Bounds = new Rectangle(0, 370, 520, 2);
            m_backButton.Bounds = new Rectangle(175, 385, 80, 25);
            m_nextButton.Bounds = new Rectangle(255, 385, 80, 25);
            // Finish lies exactly over Next, and ShowPage keeps only one of the two visible.
            m_finishButton.Bounds = m_nextButton.Bounds;
            m_cancelButton.Bounds = new Rectangle(430, 385, 80, 25);
            m_backButton.Text = "< Zurück";
            m_nextButton.Text = "Weiter >";
            m_finishButton.Text = "Fertigstellen";
            m_cancelButton.Text = "Abbrechen";

            m_backButton.Click += delegate { ShowPage(current - 1); };
            m_nextButton.Click += delegate
            {
                // A page that returns false keeps the wizard where it is.
                if (pages[current].OnWizardNext())
                    ShowPage(current + 1);
            };
            m_finishButton.Click += delegate
            {
                if (pages[current].OnWizardNext())
                    DialogResult = DialogResult.OK;
            };
            m_cancelButton.Click += delegate { DialogResult = DialogResult.Cancel; };

            Controls.AddRange(new Control[] { m_separator, m_backButton, m_nextButton, m_finishButton, m_cancelButton });
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            WizardPage page = e.Control as WizardPage;
            if (page != null)
            {
                // The page spans the full width and stops at the separator, 370 pixels down.
                page.Bounds = new Rectangle(0, 0, ClientSize.Width, m_separator.Top);
                page.Visible = false;
                pages.Add(page);
                // For the first page, current is -1 and page 0 is shown. Later pages keep the
                // current page and only refresh the buttons, so Finish always belongs to the
                // newest last page.
                ShowPage(current < 0 ? 0 : current);
            }
        }

        /// <summary>
        /// Zeigt die Seite mit dem Index und stellt die Schaltflächen danach ein; auf der letzten
        /// Seite steht Fertigstellen an der Stelle von Weiter.
        /// </summary>
        private void ShowPage(int index)
        {
            // For the same index, the page is not activated again; only the buttons are refreshed.
            if (index != current)
            {
                if (current >= 0)
                    pages[current].Visible = false;
                current = index;
                // OnSetActive runs before the page is shown, so it can fill its controls from
                // shared state first.
                pages[current].OnSetActive();
                pages[current].Visible = true;
            }
            bool last = current == pages.Count - 1;
            // Back is disabled on the first page, so index -1 is never requested.
            m_backButton.Enabled = current > 0;
            m_nextButton.Visible = !last;
            m_finishButton.Visible = last;
        }
    }
}

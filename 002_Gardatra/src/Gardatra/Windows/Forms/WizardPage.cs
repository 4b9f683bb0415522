using System.Windows.Forms;

namespace Gardatra.Windows.Forms
{
    /// <summary>
    /// Eine Seite des Assistenten; sie füllt den Platz über der Trennlinie der WizardForm.
    /// </summary>
    public class WizardPage : UserControl
    {
        /// <summary>
        /// Wird aufgerufen, bevor die Seite angezeigt wird.
        /// </summary>
        public virtual void OnSetActive()
        {
        }

        /// <summary>
        /// Fragt die Seite bei Weiter und Fertigstellen; false hält den Assistenten auf dieser
        /// Seite, nachdem die Seite ihre Meldung gezeigt hat.
        /// </summary>
        public virtual bool OnWizardNext()
        {
            return true;
        }
    }
}

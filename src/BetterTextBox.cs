/*
 * A TextBox where Ctrl+Backspace erases the previous word: it sends Ctrl+Shift+Left to select the
 * word, then Backspace, and reports the key as handled.
 */
using System.Windows.Forms;

namespace EldaVan
{
    internal class BetterTextBox : TextBox
    {
        #region Misc

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Back | Keys.Control))
            {
                SendKeys.SendWait("^+{LEFT}{BACKSPACE}");
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion
    }
}

using System.Windows.Forms;

namespace EldaVan
{
    internal class BetterDataGridView : DataGridView
    {
        /// <summary>
        /// A key that a KeyDown handler marked handled is not processed again, as on .NET. Mono's
        /// grid processes it after the event all the same, so Return moved to the next row and
        /// dropped the selection that the handler had acted on.
        /// </summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            return e.Handled || base.ProcessDataGridViewKey(e);
        }
    }
}

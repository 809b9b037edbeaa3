// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// The property grid is the WinForms PropertyGrid.
using System.Windows.Forms;

namespace DevExpress.XtraVerticalGrid
{
    public class PropertyGridControl : PropertyGrid
    {
        /// <summary>Rebuilds the rows from the selected object's properties.</summary>
        public void RetrieveFields()
        {
            Refresh();
        }
    }

    /// <summary>The description pane of a property grid (the WinForms PropertyGrid shows its own); an empty panel.</summary>
    public class PropertyDescriptionControl : Panel { }
}

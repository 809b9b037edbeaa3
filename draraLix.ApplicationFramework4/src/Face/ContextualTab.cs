using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// Specifies how to show a ribbon tab category.
  /// </summary>
  public enum RibbonTabCategoryShowOption
  {

    /// <summary>
    /// The ribbon tab category will be displayed but no tabs activated.
    /// </summary>
    NoActivate,

    /// <summary>
    /// The first tab in the tab category is activated.
    /// </summary>
    ActivateFirstTab,

    /// <summary>
    /// The most previously selected tab in the tab category is activated.
    /// </summary>
    ActivatePreviouslySelectedTab,

    /// <summary>
    /// The most previously selected tab in the tab category is activated. If no
    /// tab in the ribbon tab category was previously selected, the first tab 
    /// in the category is activated.
    /// </summary>
    ActivatePreviouslySelectedTabOrFirst
  }

  /// <summary>
  /// Handler for events about a ribbon tab.
  /// </summary>
  public delegate void RibbonTabEventHandler(object sender, RibbonTabEventArgs e);
}

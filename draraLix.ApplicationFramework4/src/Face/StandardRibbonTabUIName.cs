/*
 * Predefined UIName values for common ribbon tabs. Each pairs a fixed key string, which alone
 * decides UIName equality, with a title read from Resources.Messages when the class is
 * initialized. Code that targets a standard tab uses these fields so that the same key is used
 * everywhere.
 */
namespace draraLix.ApplicationFramework4.Face
{
    public static class StandardRibbonTabUIName
    {
        public static readonly UIName Home = new UIName("Ribbon.Tab.Home", Resources.Messages.Ribbon_StandardTab_Home);
        public static readonly UIName Insert = new UIName("Ribbon.Tab.Insert", Resources.Messages.Ribbon_StandardTab_Insert);
        public static readonly UIName PageLayout = new UIName("Ribbon.Tab.PageLayout", Resources.Messages.Ribbon_StandardTab_PageLayout);
        public static readonly UIName Review = new UIName("Ribbon.Tab.Review", Resources.Messages.Ribbon_StandardTab_Review);
        public static readonly UIName View = new UIName("Ribbon.Tab.View", Resources.Messages.Ribbon_StandardTab_View);

        public static readonly UIName Developer = new UIName("Ribbon.Tab.Developer", Resources.Messages.Ribbon_StandardTab_Developer);
        public static readonly UIName Format = new UIName("Ribbon.Tab.Format", Resources.Messages.Ribbon_StandardTab_Format);
        public static readonly UIName Design = new UIName("Ribbon.Tab.Design", Resources.Messages.Ribbon_StandardTab_Design);
        public static readonly UIName Layout = new UIName("Ribbon.Tab.Layout", Resources.Messages.Ribbon_StandardTab_Layout);
    }
}

using draraLix.ApplicationFramework4.Face;

namespace BioWes.ProjectManager.Commands
{
    /// <summary>
    /// Provides standard UI names for BioWES Project Manager. 
    /// </summary>
    public static class ProjectManagerUINames
    {
        #region FaceTemplateNames

        //-----------------------------------------------------------------

        /// <summary>
        /// View group.
        /// </summary>
        public static readonly UIName ViewGroup = new UIName("BioWes.ProjectManager.Ribbon.TabGroup.View", Resources.Messages.Ribbon_TabGroup_View);        

        /// <summary>
        /// Protocols tab in the ribbon bar.
        /// </summary>
        public static readonly UIName ProtocolsTab = new UIName("BioWes.ProjectManager.Ribbon.Tab.Protocols", Resources.Messages.Ribbon_Tab_Protocols);

        /// <summary>
        /// Tab category in the ribbon bar for protocols.
        /// </summary>
        public static readonly UIName ProtocolsTabCategory = new UIName("BioWes.ProjectManager.Ribbon.TabCategory.Protocols", Resources.Messages.Ribbon_TabCategory_Protocols);

        /// <summary>
        /// Group of edit tools for protocols.
        /// </summary>
        public static readonly UIName ProtocolsEditGroup = new UIName("BioWes.ProjectManager.Ribbon.TabGroup.Protocols.Edit", Resources.Messages.Ribbon_TabGroup_Protocols_Edit);

        /// <summary>
        /// Protocol templates tab in the ribbon bar.
        /// </summary>
        public static readonly UIName ProtocolTemplatesTab = new UIName("BioWes.ProjectManager.Ribbon.Tab.ProtocolTemplates", Resources.Messages.Ribbon_Tab_ProtocolTemplates);

        /// <summary>
        /// Tab category in the ribbon bar for protocol templates.
        /// </summary>
        public static readonly UIName ProtocolTemplatesTabCategory = new UIName("BioWes.ProjectManager.Ribbon.TabCategory.ProtocolTemplates", Resources.Messages.Ribbon_TabCategory_ProtocolTemplates);

        /// <summary>
        /// Group of edit tools for protocol templates.
        /// </summary>
        public static readonly UIName ProtocolTemplatesEditGroup = new UIName("BioWes.ProjectManager.Ribbon.TabGroup.ProtocolTemplates.Edit", Resources.Messages.Ribbon_TabGroup_ProtocolTemplates_Edit);

        /// <summary>
        /// Protocol templates replication group.
        /// </summary>
        public static readonly UIName ProtocolTemplatesReplicationGroup = new UIName("BioWes.ProjectManager.Ribbon.TabGroup.ProtocolTemplates.Replication", Resources.Messages.Ribbon_TabGroup_ProtocolTemplates_Replication);

        /// <summary>
        /// Protocols replication group.
        /// </summary>
        public static readonly UIName ProtocolsReplicationGroup = new UIName("BioWes.ProjectManager.Ribbon.TabGroup.Protocols.Replication", Resources.Messages.Ribbon_TabGroup_Protocols_Replication);

        /// <summary>
        /// Protocol template groups tab in the ribbon bar.
        /// </summary>
        public static readonly UIName ProtocolTemplateGroupsTab = new UIName("BioWes.ProjectManager.Ribbon.Tab.ProtocolTemplateGroups", Resources.Messages.Ribbon_Tab_ProtocolTemplateGroups);

        /// <summary>
        /// Tab category in the ribbon bar for protocol template groups.
        /// </summary>
        public static readonly UIName ProtocolTemplateGroupsTabCategory = new UIName("BioWes.ProjectManager.Ribbon.TabCategory.ProtocolTemplateGroups", Resources.Messages.Ribbon_TabCategory_ProtocolTemplateGroups);

        /// <summary>
        /// Group of edit tools for protocol template groups.
        /// </summary>
        public static readonly UIName ProtocolTemplateGroupsEditGroup = new UIName("BioWes.ProjectManager.Ribbon.TabGroup.ProtocolTemplateGroups.Edit", Resources.Messages.Ribbon_TabGroup_ProtocolTemplateGroups_Edit);

        #endregion
    }
}

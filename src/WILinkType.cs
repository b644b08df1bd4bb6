namespace Obvelio.OfficeTFSConnector.Common
{
    /// <summary>
    /// Represents the type of a Work Item link.
    /// </summary>
    public enum WILinkType { 
        /// <summary>
        /// Related work item
        /// </summary>
        relatedLink =1,
        /// <summary>
        /// Hyper link
        /// </summary>
        hyperlink =2
    };
}

using Opc;
using Opc.Da;

namespace BelneLia.AlroNo
{
    #region Event Handler Definitions
    /// <summary>
    /// element selected eventhandler.
    /// </summary>
    /// <param name="element">selected element.</param>
    public delegate void ElementSelected_EventHandler(BrowseElement element);

    /// <summary>
    /// item picked eventhandler.
    /// </summary>
    /// <param name="itemID">selected item.</param>
    public delegate void ItemPicked_EventHandler(ItemIdentifier itemID);

    /// <summary>
    /// server picked eventhandler.
    /// </summary>
    /// <param name="server">selected server.</param>
    public delegate void ServerPicked_EventHandler(Opc.Server server);
    #endregion
}

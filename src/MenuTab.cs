/// <summary>
/// The store's tabs. The values index the tab arrays of StoreMenuManager and StoreTabManager;
/// NONE matches no tab.
/// </summary>
public enum MenuTab
{
    NONE = -1,
    Taunts = 0,
    HeadItems = 1,
    BodyItems = 2,
    AccessoryItems = 3
}

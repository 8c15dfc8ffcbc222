// Who a share goes to: one chosen user, the group, the group about an asset, or a link (sent by its popup)
public enum IShareType
{
    User,
    Broadcast,
    Asset,
    URL
}

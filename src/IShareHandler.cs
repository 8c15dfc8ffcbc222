// A share the collaboration panel can send to others and apply when it arrives
public interface IShareHandler
{
    string ShareCommand { get; }
    string ActionName(string User);
    bool CloseOnAccept();
    string GetPayload();
    IShareType GetShareType();
    void HandleShare(string Payload);
    string ShareName();
}

/// <summary>
/// Contract for a share handler: command name, payload handling, display names, and behaviour on
/// accept.
/// </summary>
public interface IShareHandler
{
    string ShareCommand { get; }
    void HandleShare(string Payload);
    string ActionName(string User, string Payload);
    string ShareName();
    string GetPayload();
    IShareType GetShareType();
    bool CloseOnAccept();
    bool RemoveOnAccept();
};

namespace Jallavik.Client.GoogleConnector
{
    /// <summary>
    /// The state of a Google account's search node.
    /// </summary>
    internal enum GoogleConnectorState
    {
        Invalid,
        Unknown,
        Available,
        UserDeclined,
        DisabledByAdmin
    }
}

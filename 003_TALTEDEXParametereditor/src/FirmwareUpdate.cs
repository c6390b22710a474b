namespace TALTEDEX.Interface.FirmwareUpdate
{
    /// <summary>
    /// The namespace TALTEDEX.Interface.FirmwareUpdate, imported by ParaDescriptionWebView.cs (its only user, so it
    /// lives here in the Parametereditor). Nothing of it is used; this class only gives the namespace a
    /// declaration (the NamespaceDoc convention).
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

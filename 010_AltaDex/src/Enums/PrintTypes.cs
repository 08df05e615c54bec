namespace AltaDex.Enums
{
    /// <summary>
    /// Unnumbered, so the members run from 0 (Both) to 4 (Popup).
    /// </summary>
    public enum PrintTypes
    {
        Both,
        CardHolder,
        Merchant,
        NON,
        Popup
    }
}

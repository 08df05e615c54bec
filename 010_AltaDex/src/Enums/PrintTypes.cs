namespace AltaDex.Enums
{
    /// <summary>
    /// Unnumbered, so the members run from 0 (Both) to 3 (NON).
    /// </summary>
    public enum PrintTypes
    {
        Both,
        CardHolder,
        Merchant,
        NON
    }
}

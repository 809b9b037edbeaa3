namespace draraLix.ComponentModel
{
    /// <summary>
    /// Chování při selhání načtení času z databáze.
    /// </summary>
    public enum DatabaseTimeProviderFallback
    {
        /// <summary>
        /// Použije výchozí hodnotu.
        /// </summary>
        UseDefault = 0,

        /// <summary>
        /// Vyhodí výjimku.
        /// </summary>
        RaiseException = 1
    }
}

using System;

namespace draraLix.ApplicationFramework4.Face.Dx.Data
{
    /// <summary>
    /// Flags that can be combined. The values are powers of two so each option occupies its own
    /// bit.
    /// </summary>
    [FlagsAttribute()]
    public enum BindingOptions
    {
        None	= 0,
        /// <summary>
        /// generates an error if value is not validated
        /// </summary>
        DataSourceUpdateOnValidation = 1,
        /// <summary>
        /// The data source is written on every property change, not on validation.
        /// </summary>
        DataSourceUpdateOnPropertyChanged = 2,
        DataSourceUpdateNever = 4,
        AllowEnabler = 8,
        ForbidEnabler = 16,
    }
}

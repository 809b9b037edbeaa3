using System;
using System.Linq;

namespace draraLix.ComponentModel
{
    /// <summary>
    /// When inherited provides current time to the system.
    /// </summary>
    /// <remarks>
    /// Inherit from this class to provide custom time.
    /// </remarks>
    public abstract class TimeProvider
    {
        #region Static members

        /// <summary>
        /// One provider is shared process-wide, so tests that call Set should call Reset afterwards
        /// to restore the system clock.
        /// </summary>
        private static TimeProvider _current = new DefaultTimeProvider();

        /// <summary>
        /// Gets the current time provider instance.
        /// </summary>
        public static TimeProvider Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Sets a custom <see cref="TimeProvider"/>.
        /// </summary>
        /// <param name="provider">Custom provider instance.</param>
        public static void Set(TimeProvider provider)
        {
            // No null check is made; passing null makes every later read of Current.UtcNow throw.
            _current = provider;
        }

        /// <summary>
        /// Reverts time provider back to default.
        /// </summary>
        public static void Reset()
        {
            _current = new DefaultTimeProvider();
        }

        #endregion

        /// <summary>
        /// Gets UTC time.
        /// </summary>
        public abstract DateTimeOffset UtcNow { get; }

        /// <summary>
        /// Gets local time.
        /// </summary>
        public virtual DateTimeOffset Now 
        { 
            // Derived providers get local time by converting their own UTC value, so a fixed test
            // clock stays consistent in both properties.
            get { return UtcNow.ToLocalTime() ; }
        }
    }

    /// <summary>
    /// A default <see cref="TimeProvider"/> built on <see cref="DateTimeOffset"/>.
    /// </summary>
    public sealed class DefaultTimeProvider : TimeProvider
    {
        /// <summary>
        /// Gets UTC time.
        /// </summary>
        public override DateTimeOffset UtcNow
        {
            get { return DateTimeOffset.UtcNow; }
        }
        
        /// <summary>
        /// Gets local time.
        /// </summary>
        public override DateTimeOffset Now
        {
            // Reads the system clock directly rather than converting UtcNow.
            get { return DateTimeOffset.Now; }
        }
    }

}

/*
 * Defines access rights as bit flags, with Read and Write on separate bits so they can combine.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.13")]
[assembly: AssemblyProduct("PELDEBEX.EMI")]

namespace Protocol
{
    #region Flags
    [Flags]
    public enum AccessFlags : int
    {
        None = 0b00,
        Read = 0b01,
        Write = 0b10,
        /// <summary>
        /// Equals Read | Write, so a check for either flag also matches this value.
        /// </summary>
        ReadWrite = 0b11,
    }
    #endregion Flags
}

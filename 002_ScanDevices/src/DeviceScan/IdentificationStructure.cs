/*
 * Describes a device identification record for marshalling: sequential layout keeps the fields in
 * declared order, and the arrays are stored inline at fixed sizes.
 */
namespace DeviceScan
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct IdentificationStructure
    {
        public ushort PropertiesType;

        public ushort DeviceType;

        /// <summary>
        /// SizeConst fixes the inline element count; TargetDevice trims these text arrays at the
        /// first null character.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] SerialNumber;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] TestDate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] WelvoviaCode;

        public ushort CC_id;

        public ushort VB_id;

        public ushort VS_id;

        public byte VB_rev;

        public byte VS_rev;

        public ushort ExtraDataRev;

        public ushort CheckSum;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] ExtraData;

    }
}

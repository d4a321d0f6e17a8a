/*
 * Stores a three-part version number, filled either from EmbeddedReader values or from arguments,
 * and formats it as MAException-Major-Minor-Build.
 */
using System;

namespace App
{
    public class VersionInfo
    {
        public int Major;
        public int Minor;
        public int Build;

        public VersionInfo()
        {
            this.Major = EmbeddedReader.ReadInt(24);
            this.Minor = EmbeddedReader.ReadInt(28);
            this.Build = EmbeddedReader.ReadInt(32);
        }

        public VersionInfo(int major, int minor, int build)
        {
            this.Major = major;
            this.Minor = minor;
            this.Build = build;
        }

        /// <summary>
        /// Instances of ExtendedVersionInfo report their Build as the revision, and every other
        /// instance returns a fixed read value.
        /// </summary>
        public int Revision
        {
            get
            {
                if ((object)this is ExtendedVersionInfo)
                    return Build;
                else
                    return EmbeddedReader.ReadInt(20);
            }
        }

        public override String ToString()
        {
            return string.Format("MAException-{0}-{1}-{2}", Major, Minor, Build);
        }
    }
}

/*
 * Version record whose major and minor come from EmbeddedReader while the caller supplies the
 * build, which Revision then returns.
 */
using App;

namespace App
{
    public class ExtendedVersionInfo : VersionInfo
    {
        public ExtendedVersionInfo(int build)
            : base(EmbeddedReader.ReadInt(36), EmbeddedReader.ReadInt(40), build)
        {
        }
    }
}

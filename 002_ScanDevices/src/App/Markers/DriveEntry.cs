using App.Markers;
using System;
using PELDEBEX.ConfigClient;
using PELDEBEX.CommInterfaces;
using System.Linq;

namespace App.Markers
{
    /// <summary>
    /// Describes one drive found on a connection. The descriptive fields are plain stored values,
    /// while FormattedDeviceId, BusNumber and RawDeviceId read the identity record again on every
    /// access.
    /// </summary>
    public class DriveEntry
    {
        private DeviceConnection connection;
        private int driveModelType;
        private int descriptionNumber;
        private string languageId;
        private string driveName;
        private string brand;
        private string driveType;
        private string info;
        private RecordHeader driveIdentity;

        public DriveEntry(DeviceConnection deviceConnection)
        {
            InternalHolder22.c5a810c7198bf5915383ccae1370b8d23(this, deviceConnection);
        }

        /// <summary>
        /// Gets the <see cref="T:App.Markers.DeviceConnection"/> which in use. Set in the constructor.
        /// </summary>
        public DeviceConnection Connection
        {
            get
            {
                return this.connection;
            }
            // The setter is private, so no outside caller can swap the connection once the object
            // exists.
            private set
            {
                this.connection = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the drive model.
        /// </summary>
        public int DriveModelType
        {
            get
            {
                return this.driveModelType;
            }
            set
            {
                this.driveModelType = value;
            }
        }

        /// <summary>
        /// Gets or sets the language description number.
        /// </summary>
        public int DescriptionNumber
        {
            get
            {
                return this.descriptionNumber;
            }
            set
            {
                this.descriptionNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the language identifier.
        /// </summary>
        public string LanguageID
        {
            get
            {
                return this.languageId;
            }
            set
            {
                this.languageId = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the drive.
        /// </summary>
        public string DriveName
        {
            get
            {
                return this.driveName;
            }
            set
            {
                this.driveName = value;
            }
        }

        /// <summary>
        /// Gets or sets the brand.
        /// </summary>
        public string Brand
        {
            get
            {
                return this.brand;
            }
            set
            {
                this.brand = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the drive.
        /// </summary>
        public string DriveType
        {
            get
            {
                return this.driveType;
            }
            set
            {
                this.driveType = value;
            }
        }

        /// <summary>
        /// Gets or sets the information.
        /// </summary>
        public string Info
        {
            get
            {
                return this.info;
            }
            set
            {
                this.info = value;
            }
        }

        /// <summary>
        /// Gets or sets the drive identity.
        /// </summary>
        public RecordHeader DriveIdentity
        {
            // The getter is private, so callers can set the identity but read it only through
            // FormattedDeviceId, BusNumber and RawDeviceId.
            private get
            {
                return this.driveIdentity;
            }
            set
            {
                this.driveIdentity = value;
            }
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        public string FormattedDeviceId
        {
            get
            {
                // The returned record is dereferenced at once, so it must be non-null before this
                // property is read, or a NullReferenceException is thrown.
                RecordHeader identity = SharedMarker062.c5a810c7198bf5915383ccae1370b8d23(this);
                return TrimAtNull(identity.Label);
            }
        }

        /// <summary>
        /// Gets the COM net number.
        /// </summary>
        public ushort BusNumber
        {
            get
            {
                RecordHeader identity = SharedMarker062.c5a810c7198bf5915383ccae1370b8d23(this);
                // This is the record's MinorVersion returned unchanged, with no conversion or
                // range check.
                return identity.MinorVersion;
            }
        }

        /// <summary>
        /// Gets the media.
        /// </summary>
        public string RawDeviceId
        {
            get
            {
                RecordHeader identity = SharedMarker062.c5a810c7198bf5915383ccae1370b8d23(this);
                return TrimAtNull(identity.Title);
            }
        }

        /// <summary>
        /// Converts the char to string.
        /// </summary>
        /// <param name="chars">The char array.</param>
        /// <returns>Processed string.</returns>
        public string TrimAtNull(char[] chars)
        {
            string text = InternalHolder06.c5a810c7198bf5915383ccae1370b8d23(chars);  // Convert char array to string
            // Text without the searched character comes back unchanged; only text containing it is
            // cut, at the position the second search returns.
            if (text.Contains((char)PayloadReader.ReadInt32(668)))
            {
                return ProtectedHolder20.c4a25a13d76aa32c29772da3152a7a156(text, PayloadReader.ReadInt32(672), SharedMarker029.c4a25a13d76aa32c29772da3152a7a156(text, (char)PayloadReader.ReadInt32(676))); // Delete unwanted tail if any
            }

            return text;
        }

        public void ReleaseConnection()
        {
            // Releases the port.
            if (SharedMarker046.c4a25a13d76aa32c29772da3152a7a156(SharedMarker065.c5a810c7198bf5915383ccae1370b8d23(this)) != null)
            {
                SharedMarker046.c4a25a13d76aa32c29772da3152a7a156(SharedMarker065.c5a810c7198bf5915383ccae1370b8d23(this)).c955589d1af986317366202545926277b();
            }
        }
    }
}

/*
 * Holds identification values as a serializable set of properties, plus a list that pairs Priority
 * values with folder names. ContainsModule and GetFolder both scan that list in order and compare
 * each pair's Module with ==. Lookup time therefore grows with the length of the list, and the
 * first matching pair decides the result. Every other member is plain get/set storage with no
 * validation.
 */
using System;
using System.Collections.Generic;
using App;

namespace FileHandler
{

    [global::System.SerializableAttribute()]
    public class VCGIdentification
    {
        /// <summary>
        /// Duplicates are allowed, but only the first pair for a given module is ever seen by
        /// ContainsModule and GetFolder.
        /// </summary>
        public List<ModuleFolderPair> ModuleFolderList = new List<ModuleFolderPair>();




        public bool ContainsModule(Priority Module)
        {
            foreach (ModuleFolderPair vMFP in ModuleFolderList)
            {
                if (vMFP.Module == Module)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null both when no pair matches and when the matching pair's Folder is null; call
        /// ContainsModule to tell these cases apart.
        /// </summary>
        public string GetFolder(Priority Module)
        {
            foreach (ModuleFolderPair vMFP in ModuleFolderList)
            {
                if (vMFP.Module == Module)
                    return vMFP.Folder;
            }
            return null;
        }

        #region Properties

        /// <summary>
        /// Starts as null, like the other string and array properties, until it is assigned.
        /// </summary>
        private string _MCode;
        public string MCode
        {
            get
            {
                return _MCode;
            }
            set
            {
                _MCode = value;
            }
        }

        /// <summary>
        /// Nullable so that an unset value can be told apart from 0.
        /// </summary>
        private ushort? _DeviceType;
        public ushort? DeviceType
        {
            get
            {
                return _DeviceType;
            }
            set
            {
                _DeviceType = value;
            }
        }


        /// <summary>
        /// The array is stored and returned by reference, so changing its contents through one
        /// holder changes what every holder of that array sees.
        /// </summary>
        private byte[] _MicroAppId;
        public byte[] MicroAppId
        {
            get
            {
                return _MicroAppId;
            }
            set
            {
                _MicroAppId = value;
            }
        }

        private string _ApplicationID;
        public string ApplicationID
        {
            get
            {
                return _ApplicationID;
            }
            set
            {
                _ApplicationID = value;
            }
        }

        private string _ApplicationRevision;
        public string ApplicationRevision
        {
            get
            {
                return _ApplicationRevision;
            }
            set
            {
                _ApplicationRevision = value;
            }
        }

        private bool _ContainsTexts;
        public bool ContainsTexts
        {
            get
            {
                return _ContainsTexts;
            }
            set
            {
                _ContainsTexts = value;
            }
        }

        private string _APISWID;
        public string APISWID
        {
            get
            {
                return _APISWID;
            }
            set
            {
                _APISWID = value;
            }
        }

        private string _APISWVersion;
        public string APISWVersion
        {
            get
            {
                return _APISWVersion;
            }
            set
            {
                _APISWVersion = value;
            }
        }

        private string _FB1;
        public string FB1
        {
            get
            {
                return _FB1;
            }
            set
            {
                _FB1 = value;
            }
        }

        private string _FB2;
        public string FB2
        {
            get
            {
                return _FB2;
            }
            set
            {
                _FB2 = value;
            }
        }

        private string _FB3;
        public string FB3
        {
            get
            {
                return _FB3;
            }
            set
            {
                _FB3 = value;
            }
        }

        private string _FB4;
        public string FB4
        {
            get
            {
                return _FB4;
            }
            set
            {
                _FB4 = value;
            }
        }

        private string _FB5;
        public string FB5
        {
            get
            {
                return _FB5;
            }
            set
            {
                _FB5 = value;
            }
        }


        /// <summary>
        /// These auto-properties behave like the explicit ones above: they store values with no
        /// checks and default to null.
        /// </summary>
        public string SWPackageID { get; set; }

        public string SWPackageVersion { get; set; }

        public byte[] DefineVDB { get; set; }

        public string UUID { get; set; }


        #endregion
    }

    [global::System.SerializableAttribute()]
    public class ModuleFolderPair
    {
        /// <summary>
        /// These are public fields with no checking, so Module and Folder can still be changed
        /// after the pair has been added to a list.
        /// </summary>
        public Priority Module;
        public string Folder;

        /// <summary>
        /// Leaves Module at its default value and Folder null, for code that creates an empty pair
        /// and assigns the fields afterwards.
        /// </summary>
        public ModuleFolderPair() { }

        public ModuleFolderPair(Priority Module, string Folder)
        {
            this.Module = Module;
            this.Folder = Folder;
        }
    }

}

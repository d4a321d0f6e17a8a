using System.Collections.Generic;

namespace CommUtils
{
    /// <summary>
    /// The definitions handler
    /// </summary>
    public static class MicroDefinitionHandler
    {
        /// <summary>
        /// The default drive ID
        /// </summary>
        const string _defaultDriveID = "0001"; // Default file ID for VX drives

        /// <summary>
        /// Private Fault/Warning text store
        /// </summary>
        static Dictionary<int, string> _faultTexts = new Dictionary<int, string>();

        /// <summary>
        /// Private definitions store
        /// </summary>
        static Dictionary<string, MicroDefinitionsManager> _defitions = new Dictionary<string, MicroDefinitionsManager>();

        /// <summary>
        /// The Default Definitions store (store definitions in this to overwrite the non-default specific definitions)
        /// </summary>
        static Dictionary<string, MicroDefinitionsManager> _defaultdefitions = new Dictionary<string, MicroDefinitionsManager>();

        /// <summary>
        /// Returns the hardcoded menu text from the definitions
        /// </summary>
        public static string MenuText
        {
            // DefaultManager never returns null, so this call is always made on a manager. When no
            // definitions are registered, it is made on a newly created empty one.
            get { return DefaultManager.GetGroupText("0", "0"); }
        }


        /// <summary>
        /// Returns the definitions based on the default drive ID
        /// </summary>
        public static MicroDefinitionsManager DefaultManager
        {
            // Current definitions are checked before default ones, so a current entry hides the
            // default entry for the same drive ID.
            get
            {
                // Find menu ID for defaultdrive id
                if (_defitions.ContainsKey(_defaultDriveID))
                    return _defitions[_defaultDriveID];
                
                // When neither store has the ID, each call returns a new empty manager, so changes
                // made to it are not kept.
                if (_defaultdefitions.ContainsKey(_defaultDriveID))
                    return _defaultdefitions[_defaultDriveID];
                
                // menu ID was not found.

                // Return an empty definintion collection so that the target program does not fail with null points.
                return new MicroDefinitionsManager();
            }
        }

        #region Faulttexts
        /// <summary>
        /// Method to add the faulttexts to the handler
        /// </summary>
        public static void AddFaultTexts(Dictionary<int, string> faultTexts)
        {
            // Replaces the store with the caller's dictionary instead of merging into it or
            // copying it, so later changes the caller makes show up here.
            _faultTexts = faultTexts;
        }

        /// <summary>
        /// Method to get fault text with an ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static string GetFaultText(int ID)
        {
            if (_faultTexts.ContainsKey(ID))
                return _faultTexts[ID];

            // Unknown IDs give an empty string rather than null.
            return string.Empty;
        } 
        #endregion

        /// <summary>
        /// Method to add a definition manager based on drive id
        /// </summary>
        /// <param name="driveID"></param>
        /// <param name="currentMDM"></param>
        /// <param name="defaultMDM"></param>
        public static void AddDefinitionManager(string driveID, MicroDefinitionsManager currentMDM, MicroDefinitionsManager defaultMDM)
        {
            // The first registration for a drive ID wins, and later calls with the same ID are
            // ignored. Each store is checked on its own, so one store can gain an entry while the
            // other keeps an older one.
            if (!_defitions.ContainsKey(driveID))
                _defitions.Add(driveID, currentMDM);

            if (!_defaultdefitions.ContainsKey(driveID))
                _defaultdefitions.Add(driveID, defaultMDM);
        }

        /// <summary>
        /// Method to get a definition manager based on a drive ID
        /// </summary>
        /// <param name="driveID"></param>
        /// <returns></returns>
        public static MicroDefinitionsManager GetDefinitionManager(string driveID)
        {
            // A null ID skips the lookups and falls back to the default drive's definitions,
            // because ContainsKey would throw on a null key.
            if (driveID != null)
            {
                // Find menu ID for driveID
                if (_defitions.ContainsKey(driveID))
                    return _defitions[driveID];

                if (_defaultdefitions.ContainsKey(driveID))
                    return _defaultdefitions[driveID];
            }
            

            // menu ID was not found. 
            //Application is tried to initialize with menu id not in cache, use default definitions
            return DefaultManager;
        }


        /// <summary>
        /// Method to clear the definitions cache
        /// </summary>
        public static void ClearDefinitios()
        {
            // Only the definition stores are emptied; fault texts are kept.
            _defitions.Clear();
            _defaultdefitions.Clear();
        }


    }
}

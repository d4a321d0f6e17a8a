using System;

namespace CommUtils
{
    /// <summary>
    /// Module and table numbers as enums, plus range checks on table IDs.
    /// </summary>
    public static class WelvoviaDefinitions
    {
        //=========================
        //Micro Module definitions
        //=========================
        public enum Modules
        {
            GLOBAL_MODULE_NUMBER = 0,
            KERNEL_MODULE_NUMBER = 1,
            FILESYSTEM_MODULE_NUMBER = 2,
            PLC_MODULE_NUMBER = 3,		 // WELVOVIA PLC
            APPLICATION_MODULE_NUMBER = 4,		 // WELVOVIA application
            APPLICATION2_MODULE_NUMBER = 5,		// reserved for WELVOVIA System application
            APPLICATION3_MODULE_NUMBER = 6,		// reserved for WELVOVIA System application
            APPLICATION4_MODULE_NUMBER = 7,		// reserved for WELVOVIA System application
            APPLICATION5_MODULE_NUMBER = 8,		// reserved for WELVOVIA System application
            DATATABLES_MODULE_NUMBER = 9,		 // WELVOVIA datatables
            DATALOGGER_MODULE_NUMBER = 10,		// WELVOVIA datalogger
            POWERUNIT_MODULE_NUMBER = 11,		// Powerunit handler
            PARAMETER_ACCESS_MODULE_NUMBER = 12,	// Parameter access handler
            MOTOR_CONTROL_MODULE_NUMBER = 13,	// Motor control
            TRACELOG_MODULE_NUMBER = 14,		// Tracelog ( debug printout into RAM )
            UART_0_MODULE_NUMBER = 16,		// Default UART for WELVOVIA communication
            UART_1_MODULE_NUMBER = 17,//		Reserved for other communications
            UART_2_MODULE_NUMBER = 18,//		Reserved for other communications
            UART_3_MODULE_NUMBER = 19,//		Reserved for other communications
            UART_4_MODULE_NUMBER = 20,//		Reserved for other communications
            UART_5_MODULE_NUMBER = 21,//		Reserved for other communications
            SPI_A_MODULE_NUMBER        = 22, // SPI_A Communication
            SPI_B_MODULE_NUMBER        = 23, // SPI_B Communication
            SPI_C_MODULE_NUMBER        = 24, // SPI_C Communication
            SPI_D_MODULE_NUMBER        = 25, // SPI_D Communication
            SPI_E_MODULE_NUMBER        = 26, // SPI_E Communication
            SPI_F_MODULE_NUMBER        = 27, // SPI_F Communication
            MTEST_MODULE_NUMBER = 30,		// MTEST
            PANEL_MODULE_NUMBER = 31,		// keypad/panel communication
            I2C_1_MODULE_NUMBER = 32,		// I2C_1 Communication
            I2C_2_MODULE_NUMBER = 33,		// I2C_2 Communication
            I2C_3_MODULE_NUMBER = 34,		// I2C_3 Communication
            I2C_4_MODULE_NUMBER = 35,		// I2C_4 Communication
            I2C_5_MODULE_NUMBER = 36,		// I2C_5 Communication
            TCP_IP_MODULE_NUMBER = 37,		// TCP/IP communication over Ethernet port
            HMI_MODULE_NUMBER_BASE = 40,		// HMI Module base 
            /// <summary>
            /// Members without an explicit value take the previous value plus one, so the reserved
            /// HMI entries are 41 to 43 and HMI_MODULE_NUMBER_MAX is 44. Inserting or removing a
            /// member here renumbers every implicit member after it, up to SYSTEM_MODULE_NUMBER.
            /// </summary>
            HMI_MODULE_NUMBER_RESERVED_1,		// HMI Module reserved
            HMI_MODULE_NUMBER_RESERVED_2,		// HMI Module reserved
            HMI_MODULE_NUMBER_RESERVED_3,		// HMI Module reserved
            HMI_MODULE_NUMBER_MAX,		//  HMI modules ends here =44
            /// <summary>
            /// Continues the implicit run: the OB base is 45, its reserved entries are 46 to 53,
            /// and OB max is 54.
            /// </summary>
            OB_MODULE_NUMBER_BASE,		// Option Board base hw_uart2
            OB_MODULE_NUMBER_RESERVED_1,
            OB_MODULE_NUMBER_RESERVED_2,
            OB_MODULE_NUMBER_RESERVED_3,
            OB_MODULE_NUMBER_RESERVED_4,
            OB_MODULE_NUMBER_RESERVED_5,
            OB_MODULE_NUMBER_RESERVED_6,
            OB_MODULE_NUMBER_RESERVED_7,
            OB_MODULE_NUMBER_RESERVED_8,
            OB_MODULE_NUMBER_MAX,		//  Option Board modules ends here =54
            /// <summary>
            /// The Profibus base is 55, its reserved entries are 56 to 58 and its max is 59, and
            /// ETHERNET_MODULE_NUMBER follows as 60.
            /// </summary>
            PB_MODULE_NUMBER_BASE,		// Profibus Board BASE hw_uart3
            PB_MODULE_NUMBER_RESERVED_1,  // profibus first io variable (can have all io variables
            PB_MODULE_NUMBER_RESERVED_2,  // profibus first par variable
            PB_MODULE_NUMBER_RESERVED_3,
            PB_MODULE_NUMBER_MAX,	// Profibus ends here 59
            ETHERNET_MODULE_NUMBER,	// Ethernet port
            SYSTEM_MODULE_NUMBER = 70,		// system control (btn etc)
            /// <summary>
            /// This value is implicit again, so it is 71.
            /// </summary>
            PORTMANAGER_MODULE_NUMBER,	// portmanager information and control
            SELECTED_LANGUANGE_MODULE_NUMBER = 171,	// SelectedLanguage module
            /// <summary>
            /// This is the largest value an unsigned 16-bit field can hold.
            /// </summary>
            CONST_VALUE_MODULE_NUMBER = 65535,         // constant value in variable usage
        }

        //=========================
        //Micro Table Where V-variables are stored
        //=========================
        public enum Tables
        {
            // base tables 
            DTBL_NOT_USED_TABLE_ID = 0, /* table 0 is not used */
            DTBL_PARAMETERS_TABLE_ID = 1, /* PARAMETERS table contains tables = 1...5 */
            DTBL_VALUES_TABLE_ID = 2, /* VALUES table */
            DTBL_APPLICATION_TABLE_ID = 3, /* APPLICATION table (application blocks in this table) */
            DTBL_SCALED_PARAMETERS_TABLE_ID = 4, /* scalling tables = 4...6 */
            DTBL_INIT_VALUES_TABLE_ID = 5, /* init values all values are set to this value ( page 5E ) */
            DTBL_RETAIN_VALUES_TABLE_ID = 6, /* retain values, work in same way some values than parameters. */
            //(upload values and download parameters) otherwice in same way as 3 but with retain parameters  
            DTBL_ID_TABLE_ID = 9, /* ID table for application blocks */
            DTBL_APPLICATIONS_TABLE_ID = 10, /* table containing all loaded applications information */
            DTBL_DATATYPE_TABLE_ID = 11, /* datatype definition tables go from  uint8 = 0 */
            DTBL_DEFS_TABLE_ID = 12, /* lookup tables for single bit values ( names for bitvalues of datatype = 7 variable ) */
            DTBL_APPL_CONSTS_TABLE_ID = 13, /* constant variables, value of this variable is in variable block definition */
            DTBL_REFERENCES_TABLE_ID = 14, /* pointers to variables */
            DTBL_NO_INTERFACE_VALUES_TABLE_ID = 15, /* no io variables (= not link to io bus communication) */
            //normal parameters
            DTBL_STATUS_TABLE_ID = 16,
            DTBL_ICON_TABLE_ID = 17,
            DTBL_FAULTMENUDEF_TABLE_ID = 18,
            DTBL_FAULTDEF_TABLE_ID = 19,
            DTBL_FAULT_VARS_TABLE_ID = 20,
            DTBL_BUTTONS_TABLE_ID = 25, /* variables for button handler */
            DTBL_RETAIN_VARS_TABLE_ID = 70,
            DTBL_FWVARS_TABLE_ID = 79, /* firmware variables */
            DTBL_VARS_TABLE_ID = 80, /* application variables ( boost/macro has 0-78 + 128-253 io variables, 254-255 reserved, 79 can be used  ) */
            DTBL_CONST_TABLE_ID = 84, /* constant variables , these are set to application in database */
            DTBL_MONITOR_MENU_TABLE_ID = 90, /* monitor menu table page 5A */
            DTBL_PARAMETER_MENU_TABLE_ID = 91, /* parameter menu table page 5B */
            // start menu variables blocks ID range = 98 - 199
            DTBL_FIRST_MENU_TABLE_ID = 98,
            // t98 is start menu
            DTBL_STARTMENU_TABLE_ID = 98, /* start menu table page 62 */
            // t99 is favorites menu, only one page allowed
            DTBL_FAVORITES_MENU_TABLE_ID = 99, /* favorites menu table page 63h */
            // t100 is main menu, only one page allowed
            DTBL_MENU_TABLE_ID = 100, /* main menu table (Menu ID 100) */
            /// <summary>
            /// Aliases share a value, as do STARTMENU and FIRST_MENU (98) and LANGUAGES_LIST and
            /// LAST_CONV_PAIR (3500). A switch cannot have case labels for both names, and
            /// Enum.ToString cannot tell them apart.
            /// </summary>
            DTBL_MAIN_MENU_TABLE_ID = DTBL_MENU_TABLE_ID, /* main menu table */
            DTBL_LAST_MENU_TABLE_ID = 199, /* WELVOVIA_MAX_NR_OF_PAGES + DTBL_FIRST_MENU_TABLE_ID */
            DTBL_DEFAULT_LANGUANGE_TEXTS = 430, /* default language, english = 430   */
            DTBL_DEFAULT_LANGUANGE_TEXTS2 = 431,
            DTBL_DEFAULT_HELP_TEXTS = 432, /* help texts, english = 432 */
            // languages, formatting, tags and size of text table begins
            DTBL_FIRST_FORMAT_TABLE = 440, /* first language format table */
            DTBL_LAST_FORMAT_TABLE = 500, /* last format table */
            DTBL_FLT_DEFINITION_TABLE_ID = 550, /* fault definitions */
            // data type definitions are located between 1023 - 950
            DTBL_LAST_DATATYPE_DEF_TABLE_ID = 950,
            /// <summary>
            /// Here FIRST is the higher bound (1023) and LAST the lower (950), so a range check
            /// must use LAST as the minimum.
            /// </summary>
            DTBL_FIRST_DATATYPE_DEF_TABLE_ID = 1023, /* data type definitions range 1023 >= x >= 950 */
            // application data type definitions
            DTBL_FIRST_APPL_DATATYPE_DEF_TABLE_ID = 1024,  /* second data type info, which has bit enumerations */
            DTBL_LAST_APPL_DATATYPE_DEF_TABLE_ID = 1500, /* last table for bit enumerations is 1500 (IDs 1024 - 1500) */
            // convert pair tables
            DTBL_FIRST_CONV_PAIR_TABLE_ID = 3001, /* first conv pair table */
            DTBL_LANGUAGES_LIST = 3500, /* language list */       
            DTBL_LAST_CONV_PAIR_TABLE_ID = 3500, /* last potential conv pair id */
            // special menu and module specific table ranges
            DTBL_SPECIAL_MENU_TABLES_BEGIN = 14000,
            DTBL_SPECIAL_MENU_TABLES_END = 20000,
            DTBL_MODULE_SPECIFIC_TABLES_BEGIN = 30000,
            DTBL_MODULE_SPECIFIC_TABLES_END = 40000,
        }

        /// <summary>
        /// Returns true if given table is downloadable.
        /// </summary>
        /// <param name="table">Table ID number.</param>
        /// <param name="module">Module ID number.</param>
        /// <returns>True if table is downloadable.</returns>
        public static bool IsDownloadableTable(Int32 table, Int32 module)
        {
            //No download for these tables
            if (table >= (Int32)Tables.DTBL_SPECIAL_MENU_TABLES_BEGIN &&
                table < 14999 &&
                module == 80)
            {                
                // Only tables 14000 to 14998 inclusive are blocked, and only when module is
                // exactly 80. Table 14999 and the rest of the special menu range up to 20000 stay
                // downloadable. For example, (14500, 80) gives false, while (14500, 3) and (14999,
                // 80) give true.
                return false;
            }            
            return true;
        }

        /// <summary>
        /// Checks whether a givent table is an text table.
        /// </summary>
        /// <param name="table">Table ID number.</param>
        public static bool IsTextTable(Int32 table)
        {            
            // The range 430 to 500 is inclusive. It covers the default language and help texts,
            // the unnamed IDs 433 to 439, and every format table from 440 to 500.
            if (table >= (Int32)Tables.DTBL_DEFAULT_LANGUANGE_TEXTS && table <= (Int32)Tables.DTBL_LAST_FORMAT_TABLE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets module, table and row ids for special format handlings, at the moment only concern text immediate tags.
        /// </summary>
        public static void GetFormatHandlingMTR(ref Int32 moduleID, ref Int32 tableID, ref Int32 rowID, Byte formatNumber)
        {
            // A Byte cannot be negative, so the accepted format numbers are 0 to 9. The throw
            // happens before any ref argument is written, so the caller's values stay as they
            // were.
            if (formatNumber >= 10)
                throw new Exception("Format number "+formatNumber+" should not be used for special format handling.");

            moduleID = Convert.ToInt32(Modules.SELECTED_LANGUANGE_MODULE_NUMBER);
            // Adding an int to the enum yields the enum value 441, the second format table.
            tableID = Convert.ToInt32(Tables.DTBL_FIRST_FORMAT_TABLE + 1);
            // The row is formatNumber + 8, so rows run from 8 to 17. For example, format 3 gives
            // module 171, table 441, row 11.
            rowID = Convert.ToInt32(formatNumber + 8);
        }
    }
}

/*
 * Groups the numeric codes of an external message protocol into nested enums: data logger
 * commands, datatable and parameter-access functions, result codes, file object commands with
 * login and open options, module and object numbers, table types and tool interface commands.
 * Callers cast Object members to a byte to pick the target object of a send, and compare the first
 * response byte against ErrorCode.ERR_OK.
 */
namespace EMI
{
    using System;

   
    public class ExtMsgInfDefines
    {
        public enum DataLogger : int
        {
            DL_CMD_VERSION = 0,
            DL_CMD_OPEN = 10,
            DL_CMD_CLOSE = 11,
            DL_CMD_GETPATH = 12,
            DL_CMD_CONTROL = 13,
            DL_CMD_STATUS = 14
        }

        public enum DatatableFunction : int
        {
            GetRow = 1,
            GetCellAsInt32 = 2,
            GetCellAsString = 3,
            GetRowCount = 4,
            GetColumnInfo = 7
        }

        /// <summary>
        /// Zero is success and every failure is negative, while ERR_TIMEOUT is the only positive
        /// value. Responses carry this code as their first byte, so a check against ERR_OK treats a
        /// timeout code of 1 as a failure too.
        /// </summary>
        public enum ErrorCode : int
        {
            ERR_TIMEOUT = 1,
            ERR_OK = 0,
            ERR_ERROR = -1,
            ERR_NOT_IMPLEMENTED = -2,
            ERR_IN_USE = -3,
            ERR_BUFFER_FULL = -4,
            ERR_BUFFER_EMPTY = -5
        }

        public enum FileObjectCommands : int
        {
            Open = 1,
            Close = 2,
            Read = 3,
            Write = 4,
            Delete = 5,
            Rename = 6,
            Copy = 7,
            Dir = 8,
            SetAttrib = 9,
            GetAttrib = 10,
            Login = 11,
            Mkdir = 12,
            Rmdir = 13
        }

        public enum FileObjectLoginType : int
        {
            UserName = 0,
            Password = 1
        }

        public enum FileObjectOpenMode : int
        {
            Read = 1,
            Write = 2
        }

        public enum ModuleName : int // subsystem
        {
            GLOBAL = 0,
            KERNEL = 1,
            FILESYSTEM = 2,
            PLC = 3,
            APPLICATION = 4,
            DATATABLES = 0x9,
            DATALOGGER = 10,
            POWERUNIT = 11
        }

        /// <summary>
        /// Members are cast to byte when sent, so each value must stay within 0 to 255; the largest
        /// here, TOOL_OBJECT at 0x6A, is 106.
        /// </summary>
        public enum Object : int
        {
            DEBUG_OBJECT = 5,
            INIT_OBJECT = 10,
            VARIABLE_OBJECT = 11,
            SYSTEM_VARIABLE_OBJECT = 56,
            KEYPAD_OBJECT = 0x64,
            FILE_OBJECT = 0x65,
            DATATABLE_OBJECT = 0x66,
            DATALOGGER_OBJECT = 0x67,
            PLC_OBJECT = 0x68,
            PARAMETER_ACCESS_OBJECT = 0x69,
            TOOL_OBJECT = 0x6A
        }

        public enum ParameterAccessFunction : int
        {
            CmdVersion = 0,
            GetOffsetDump = 1,
            SetMemDumpData = 2,
            GetParameterValue = 3,
            SetParameterValue = 4
        }

        public enum TableTypeName : int
        {
            Vars = 80,
            Parameters = 1,
            Values = 2,
            Application = 3
        }

        public enum ToolInterfaceObject : int
        {
            OpenTool = 1,
            CloseTool = 2,
            WritePDWord = 3,
            ReadPDWord = 4,
            HistoryUpdate = 5,
            HistoryClear = 6
        }
    }
}

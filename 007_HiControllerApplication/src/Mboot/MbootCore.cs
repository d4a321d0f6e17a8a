/*
 * Declares reply codes and frame-parser result codes as integer-backed enums, and Responses holds
 * members from 100 to 107 alongside members from 0 to 60.
 */
using System.IO.Ports;
using CommInterfaces;


namespace Mboot
{
    public enum Responses
    {
        BL_RESPONSE_OK              = 100,
        BL_RESPONSE_ERROR           = 101,
        BL_RESPONSE_BOOT_INFO       = 102,
        BL_RESPONSE_DEVICE          = 103,
        BL_RESPONSE_BLOCK_OK        = 104,
        BL_RESPONSE_RESETTING       = 105,
        BL_RESPONSE_BAUD_RATE       = 106,
        BL_RESPONSE_READ            = 107,

        /// <summary>
        /// These values share Responses with the 100-range members, and 0 is what
        /// default(Responses) gives, so an unset field reads as BL_NO_ERROR.
        /// </summary>
        BL_NO_ERROR                 = 0,
        BL_ERROR_UNKNOWN            = 1,
        BL_ERROR_BAD_CHECKSUM       = 2,
        BL_ERROR_BUFFER_OVERFLOW    = 3,
        BL_EXCEPTION_UNKNOWN_TRANSPORT_FRAME    = 50,
        BL_EXCEPTION_UNKNOWN_APPLICATION_FRAME  = 51,
        BL_EXCEPTION_NOT_IMPLEMENTED            = 52,
        BL_EXCEPTION_RECEIVE_TIMEOUT            = 53,
        BL_EXCEPTION_ERROR_BLOCK_SIZE           = 54,
        BL_EXCEPTION_BLOCK_NUMBER               = 55,
        BL_EXCEPTION_NOT_RELAYING               = 56,
        BL_EXCEPTION_BAD_CRC                    = 57,
        BL_EXCEPTION_ILLEGAL_ARGUMENT           = 58,
        BL_EXCEPTION_OPERATION_FAILED           = 59,
        BL_EXCEPTION_SEQURITY_VIOLATION         = 60,
    }

    public enum ParserCodes
    {
        /// <summary>
        /// The three negative members mark failures, 0 an incomplete frame and 1 success, so a test
        /// of value &lt; 0 catches every failure member.
        /// </summary>
        CommandFrameNotSupported = -3,
        CRCError = -2,
        FrameError = -1,
        FrameNotComplete = 0,
        FrameOK = 1,
    }

}

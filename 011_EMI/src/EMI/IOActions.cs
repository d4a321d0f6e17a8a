/*
 * Numbers I/O table kinds and card slots, both enums counting up from 1.
 */
namespace EMI
{
    public enum E_IOTableNum
    {
        DIGITAL_IN = 1,
        ANALOG_IN,
        DIGITAL_OUT,
        ANALOG_OUT,
        PARAMETER,
        INPUT_ANALOG_MODE
    }

    public enum E_SlotNum
    {
        SLOT_A = 1,
        SLOT_B,
        SLOT_C,
        SLOT_D,
        SLOT_E
    }
}

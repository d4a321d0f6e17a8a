/*
 * Numbered message codes, where each value equals the number in its name and the numbering skips
 * 117 to 120 and 126 to 131.
 */
namespace App
{
    using System.Runtime;

    /// <summary>
    /// No member is zero, so a default-initialised MessageCode matches none of the named codes.
    /// </summary>
    public enum MessageCode
    {
        Code100 = 100,
        Code101 = 101,
        Code102 = 102,
        Code103 = 103,
        Code104 = 104,
        Code105 = 105,
        Code106 = 106,
        Code107 = 107,
        Code108 = 108,
        Code109 = 109,
        Code110 = 110,
        Code111 = 111,
        Code112 = 112,
        Code113 = 113,
        Code114 = 114,
        Code115 = 115,
        Code116 = 116,
        Code121 = 121,
        Code122 = 122,
        Code123 = 123,
        Code124 = 124,
        Code125 = 125,
        Code132 = 132,
        Code133 = 133,
        Code134 = 134,
        Code135 = 135,
        Code136 = 136,
        Code137 = 137,
    }
}

/*
 * Defines five integer-backed enumerations whose members all carry explicit values, so each name
 * converts to a fixed number no matter where it is listed.
 */
namespace App.Bootloader
{

    /// <summary>
    /// Members are listed out of numeric order (65–68, then 90 down to 88, then 0–8), and casting a
    /// number with no member, such as 6, still succeeds and gives an unnamed value.
    /// </summary>
    public enum CodeSet
    {
        Code65 = 65,
        Code66 = 66,
        Code67 = 67,
        Code68 = 68,
        Code90 = 90,
        Code89 = 89,
        Code88 = 88,
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code7 = 7,
        Code8 = 8,
    }

    public enum Phase
    {
        Phase0 = 0,
        Phase1 = 1,
        Phase2 = 2,
        Phase3 = 3,
        Phase4 = 4,
    }

    /// <summary>
    /// Values fall in separate bands (1–8, 30–32, 50 and 60–66), so a single range test such as 1
    /// to 66 would also accept unnamed values like 9.
    /// </summary>
    public enum Kind
    {
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5,
        Kind6 = 6,
        Kind7 = 7,
        Kind8 = 8,
        Kind30 = 30,
        Kind31 = 31,
        Kind32 = 32,
        Kind50 = 50,
        Kind60 = 60,
        Kind61 = 61,
        Kind62 = 62,
        Kind63 = 63,
        Kind64 = 64,
        Kind65 = 65,
        Kind66 = 66,
    }

    public enum Mode
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
    }

    public enum Channel
    {
        Channel100 = 100,
        Channel101 = 101,
        Channel102 = 102,
        Channel103 = 103,
        Channel104 = 104,
        Channel105 = 105,
        Channel150 = 150,
        Channel151 = 151,
        Channel1 = 1,
        Channel2 = 2,
        Channel3 = 3,
        Channel50 = 50,
        Channel51 = 51,
        Channel52 = 52,
        Channel53 = 53,
        Channel54 = 54,
        Channel55 = 55,
        Channel56 = 56,
        Channel57 = 57,
        Channel58 = 58,
    }

}

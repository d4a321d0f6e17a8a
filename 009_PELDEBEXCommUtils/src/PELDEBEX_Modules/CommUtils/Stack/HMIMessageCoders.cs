using CommInterfaces;

namespace CommUtils
{
    /// <summary>
    /// The different languages that may be used by the HMI.
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// The numbering is explicit and has gaps after cs (116) and tr (125), so code must not
        /// assume consecutive values.
        /// </summary>
        en_gb = 100,

        de = 101,

        fi = 102,

        sv = 103,

        it = 104,

        fr = 105,

        es = 106,

        pl = 107,

        zh = 108,

        en_us = 109,

        da = 110,

        pt = 111,

        nl = 112,

        et = 113,

        ru = 114,

        el = 115,

        cs = 116,

        lv = 121,

        hu = 122,

        ro = 123,

        sk = 124,

        tr = 125,

        no = 132,
    }

}

/*
 * Groups integer-backed enumerations as nested types of one class, with no methods or state; each
 * enum fixes its members' numeric values.
 */
namespace Protocol
{
    public class Codes
    {
        /// <summary>
        /// Values run on from 1, so Added is 3 and Removed is 4, unlike the same names in Outcome.
        /// </summary>
        public enum Stage { Stage1 = 1, Stage2, Added, Removed, Stage5, Stage6, Stage7, Stage8, Stage9, Stage10, Stage11, Stage12, Stage13 };

        /// <summary>
        /// Mode1 is 10 and later members follow it, so Mode5 is 14.
        /// </summary>
        public enum Mode { None = 0, Mode1 = 10, Mode2, Mode3, Mode4, Mode5 }

        public enum Flag { Off = 0, On = 1 }

        public enum Level { Level1 = 1, Level2 = 2, Level3 = 3, Level4 = 4, Level7 = 7 }

        /// <summary>
        /// Default is 80, outside the 1 to 3 range of the other members.
        /// </summary>
        public enum Option { Default = 80, Option1 = 1, Option2 = 2, Option3 = 3 }

        public enum Code 
        {
            Code5 = 5, Code10 = 10, Code11 = 11, Code18 = 18, Code19 = 19, Code42 = 42, Code56 = 56, Code100 = 100, Code101 = 101, Code102 = 102, Code103 = 103, Code104 = 104, Code105 = 105, Code106 = 106
        }

        public enum Outcome { Added = 1, Removed = 2 }

        public enum ItemTag
        {
            Tag0 = 0, Tag1 = 1, Tag2 = 2, Tag3 = 3, Tag4 = 4, Tag9 = 9, Tag10 = 10, Tag11 = 11
        }

        /// <summary>
        /// Values go down to -5, so any stored form must keep the sign.
        /// </summary>
        public enum Direction { Positive = 1, Zero = 0, Negative1 = -1, Negative2 = -2, Negative3 = -3, Negative4 = -4, Negative5 = -5 };

        public enum Severity { Severity1 = 1, Severity2 = 2, Severity3 = 3, Severity4 = 4, Severity5 = 5, Severity6 = 6 }

        public enum Channel { Channel0 = 0, Channel1 = 1, Channel2 = 2, Channel3 = 3, Channel4 = 4 }
    }
}

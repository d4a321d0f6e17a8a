/*
 * Holds process-wide settings in static fields: two scale values, two feature flags, a debug flag,
 * a retry count and a stored string, each read and written through plain getters and setters. The
 * static constructor fills the scales and three flags from EmbeddedReader before first use. The
 * retry count starts at zero and the text starts empty. Only the text accessors wrap their field
 * access in an InstanceHolder08.Enter / Holder065.Exit pair.
 */
namespace App
{
    public static class AppSettings
    {
        private static string storedText;
        private static bool debugMode;
        private static bool featureTwoEnabled;
        private static double secondaryScale;
        private static int retryCount;
        private static double primaryScale;
        private static bool featureOneEnabled;

        /// <summary>
        /// Runs once before any member is used. Each integer read becomes a flag by the nonzero
        /// test, so a stored value of 2 or -1 also means enabled.
        /// </summary>
        static AppSettings()
        {
            storedText = string.Empty;
            primaryScale = EmbeddedReader.ReadDouble(0x3a8);
            secondaryScale = EmbeddedReader.ReadDouble(0x3b0);
            featureOneEnabled = EmbeddedReader.ReadInt(0x3b8) != 0;
            featureTwoEnabled = EmbeddedReader.ReadInt(0x3bc) != 0;
            debugMode = EmbeddedReader.ReadInt(960) != 0;
        }

        public static void SetRetryCount(int value)
        {
            retryCount = value;
        }

        public static void SetSecondaryScale(double value)
        {
            secondaryScale = value;
        }

        public static void SetStoredText(string text)
        {
            object c;
            // The object passed to Enter is kept in c so that the same object reaches Exit in
            // finally, even though storedText is replaced inside the try.
            InstanceHolder08.Enter(c = storedText);
            try
            {
                storedText = text;
            }
            finally
            {
                Holder065.Exit(c);
            }
        }

        public static void SetPrimaryScale(double value)
        {
            primaryScale = value;
        }

        public static void SetFeatureTwoEnabled(bool value)
        {
            featureTwoEnabled = value;
        }

        public static void SetFeatureOneEnabled(bool value)
        {
            featureOneEnabled = value;
        }

        public static bool GetFeatureTwoEnabled()
        {
            return featureTwoEnabled;
        }

        public static bool GetFeatureOneEnabled()
        {
            return featureOneEnabled;
        }

        public static string GetStoredText()
        {
            object c;
            // Same pairing as the setter; finally calls Exit after the return value has been read.
            InstanceHolder08.Enter(c = storedText);
            try
            {
                return storedText;
            }
            finally
            {
                Holder065.Exit(c);
            }
        }

        public static int GetRetryCount()
        {
            return retryCount;
        }

        public static double GetSecondaryScale()
        {
            return secondaryScale;
        }

        public static double GetPrimaryScale()
        {
            return primaryScale;
        }

        public static bool IsDebugMode
        {
            get
            {
                return debugMode;
            }
            set
            {
                debugMode = value;
            }
        }
    }
}

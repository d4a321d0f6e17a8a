/*
 * Keeps a process-wide, lock-guarded list of key/text entries, fills it with a fixed set of
 * resource-string pairs, and answers lookups by key with text shaped by two flags read from
 * configuration. RegisterDefaults feeds every pair through SetEntry. SetEntry replaces a matching
 * entry or appends a new one, while UpdateValue edits the text of a matching entry in place.
 * FindValue reads under the same lock, so writers and readers never see the list mid-change.
 * Localize only formats its argument and either returns it or sends it to the logger; it does not
 * read the list.
 */
namespace App;

using System.Collections.Generic;
using System;

/// <summary>
/// All members are static, so the list and both flags are shared by every caller in the process.
/// </summary>
public static class TraceBuffer
{
    /// <summary>
    /// The static constructor runs before any member of the class is first used, so the list exists
    /// and both flags are set before SetEntry, FindValue or Localize can run.
    /// </summary>
    static TraceBuffer()
    {
        entries = new List<LocalizedString>();
        // Each flag is true for any nonzero configured value and false only for zero. Because the
        // fields are public, other code can change them later.
        VerboseEnabled = ConfigReader.GetInt(1460) != 0;
        DetailedFormat = ConfigReader.GetInt(1464) != 0;
    }

    /// <summary>
    /// Serves both as the store and as the lock object for SetEntry, UpdateValue and FindValue. It
    /// is assigned only in the static constructor, so every lock uses the same object.
    /// </summary>
    private static List<LocalizedString> entries;

    /// <summary>
    /// When true, Localize returns the formatted text. When false, Localize logs that text and
    /// returns an empty string.
    /// </summary>
    public static bool VerboseEnabled;

    /// <summary>
    /// When true, FindValue returns the ID, a separator resource string and the current text for a
    /// match, and skips the comparison with DefaultText.
    /// </summary>
    public static bool DetailedFormat;

    /// <summary>
    /// Each call passes a key resource and a text resource to SetEntry in sequence. A key that
    /// repeats replaces the earlier entry instead of adding a second one, provided SetEntry's scan
    /// reaches the earlier entry's position. Each call takes and releases the lock on its own, so
    /// another thread can read a partly filled list while this runs.
    /// </summary>
    public static void RegisterDefaults()
    {
        SetEntry(ResourceLookup.GetString(15772), ResourceLookup.GetString(15781));
        SetEntry(ResourceLookup.GetString(15810), ResourceLookup.GetString(15819));
        SetEntry(ResourceLookup.GetString(15890), ResourceLookup.GetString(15899));
        SetEntry(ResourceLookup.GetString(15928), ResourceLookup.GetString(15937));
        SetEntry(ResourceLookup.GetString(15982), ResourceLookup.GetString(15991));
        SetEntry(ResourceLookup.GetString(16036), ResourceLookup.GetString(16047));
        SetEntry(ResourceLookup.GetString(16090), ResourceLookup.GetString(16101));
        SetEntry(ResourceLookup.GetString(16188), ResourceLookup.GetString(16199));

        SetEntry(ResourceLookup.GetString(16320), ResourceLookup.GetString(16331));
        SetEntry(ResourceLookup.GetString(16374), ResourceLookup.GetString(16385));

        SetEntry(ResourceLookup.GetString(16440), ResourceLookup.GetString(16451));
        SetEntry(ResourceLookup.GetString(16524), ResourceLookup.GetString(16535));
        SetEntry(ResourceLookup.GetString(16602), ResourceLookup.GetString(16613));
        SetEntry(ResourceLookup.GetString(16668), ResourceLookup.GetString(16679));
        SetEntry(ResourceLookup.GetString(16736), ResourceLookup.GetString(16747));
        SetEntry(ResourceLookup.GetString(16802), ResourceLookup.GetString(16813));
        SetEntry(ResourceLookup.GetString(16874), ResourceLookup.GetString(16885));
        SetEntry(ResourceLookup.GetString(16934), ResourceLookup.GetString(16947));
        SetEntry(ResourceLookup.GetString(16988), ResourceLookup.GetString(17001));

        SetEntry(ResourceLookup.GetString(17068), ResourceLookup.GetString(17081));

        SetEntry(ResourceLookup.GetString(17168), ResourceLookup.GetString(17181));
        SetEntry(ResourceLookup.GetString(17331), ResourceLookup.GetString(17344));

        SetEntry(ResourceLookup.GetString(17486), ResourceLookup.GetString(17499));

        SetEntry(ResourceLookup.GetString(17598), ResourceLookup.GetString(17611));
        SetEntry(ResourceLookup.GetString(17785), ResourceLookup.GetString(17798));
        // This value resource is also used for an earlier key, so two keys end up with the same
        // text; the same holds for several other value ids in this list.
        SetEntry(ResourceLookup.GetString(17982), ResourceLookup.GetString(16947));
        SetEntry(ResourceLookup.GetString(17995), ResourceLookup.GetString(18008));
        SetEntry(ResourceLookup.GetString(18067), ResourceLookup.GetString(18080));
        SetEntry(ResourceLookup.GetString(18246), ResourceLookup.GetString(18259));
        SetEntry(ResourceLookup.GetString(18308), ResourceLookup.GetString(18321));
        SetEntry(ResourceLookup.GetString(18332), ResourceLookup.GetString(18345));
        SetEntry(ResourceLookup.GetString(18360), ResourceLookup.GetString(18373));
        SetEntry(ResourceLookup.GetString(18382), ResourceLookup.GetString(18395));
        SetEntry(ResourceLookup.GetString(18446), ResourceLookup.GetString(18459));
        SetEntry(ResourceLookup.GetString(18508), ResourceLookup.GetString(18521));
        SetEntry(ResourceLookup.GetString(18590), ResourceLookup.GetString(18603));
        SetEntry(ResourceLookup.GetString(18676), ResourceLookup.GetString(18693));
        SetEntry(ResourceLookup.GetString(18750), ResourceLookup.GetString(18767));
        SetEntry(ResourceLookup.GetString(18794), ResourceLookup.GetString(18811));
        SetEntry(ResourceLookup.GetString(18890), ResourceLookup.GetString(18899));
        SetEntry(ResourceLookup.GetString(18956), ResourceLookup.GetString(18965));
        SetEntry(ResourceLookup.GetString(19052), ResourceLookup.GetString(19061));
        SetEntry(ResourceLookup.GetString(19090), ResourceLookup.GetString(19097));
        SetEntry(ResourceLookup.GetString(19176), ResourceLookup.GetString(19185));
        SetEntry(ResourceLookup.GetString(19218), ResourceLookup.GetString(19227));
        SetEntry(ResourceLookup.GetString(19274), ResourceLookup.GetString(19283));
        SetEntry(ResourceLookup.GetString(19340), ResourceLookup.GetString(19349));
        SetEntry(ResourceLookup.GetString(19410), ResourceLookup.GetString(19419));
        SetEntry(ResourceLookup.GetString(19591), ResourceLookup.GetString(19600));
        SetEntry(ResourceLookup.GetString(19671), ResourceLookup.GetString(19680));
        SetEntry(ResourceLookup.GetString(19755), ResourceLookup.GetString(19764));
        SetEntry(ResourceLookup.GetString(19789), ResourceLookup.GetString(15899));
        SetEntry(ResourceLookup.GetString(19798), ResourceLookup.GetString(19809));
        SetEntry(ResourceLookup.GetString(19951), ResourceLookup.GetString(19962));
        SetEntry(ResourceLookup.GetString(20033), ResourceLookup.GetString(20040));
        SetEntry(ResourceLookup.GetString(20125), ResourceLookup.GetString(20132));
        SetEntry(ResourceLookup.GetString(20213), ResourceLookup.GetString(20220));
        SetEntry(ResourceLookup.GetString(20291), ResourceLookup.GetString(20298));
        SetEntry(ResourceLookup.GetString(20361), ResourceLookup.GetString(20368));
        SetEntry(ResourceLookup.GetString(20413), ResourceLookup.GetString(20420));
        SetEntry(ResourceLookup.GetString(20477), ResourceLookup.GetString(20484));
        SetEntry(ResourceLookup.GetString(20549), ResourceLookup.GetString(20556));
        SetEntry(ResourceLookup.GetString(20629), ResourceLookup.GetString(20636));
        SetEntry(ResourceLookup.GetString(20695), ResourceLookup.GetString(20702));
        SetEntry(ResourceLookup.GetString(20755), ResourceLookup.GetString(20766));
        SetEntry(ResourceLookup.GetString(20815), ResourceLookup.GetString(20826));
        SetEntry(ResourceLookup.GetString(20885), ResourceLookup.GetString(20896));
        SetEntry(ResourceLookup.GetString(20955), ResourceLookup.GetString(20966));
        SetEntry(ResourceLookup.GetString(21027), ResourceLookup.GetString(21038));
        SetEntry(ResourceLookup.GetString(21099), ResourceLookup.GetString(21110));
        SetEntry(ResourceLookup.GetString(21155), ResourceLookup.GetString(21166));
        SetEntry(ResourceLookup.GetString(21211), ResourceLookup.GetString(21222));
        SetEntry(ResourceLookup.GetString(21285), ResourceLookup.GetString(21296));
        SetEntry(ResourceLookup.GetString(21393), ResourceLookup.GetString(21404));
        SetEntry(ResourceLookup.GetString(21477), ResourceLookup.GetString(21488));
        SetEntry(ResourceLookup.GetString(21547), ResourceLookup.GetString(21560));
        SetEntry(ResourceLookup.GetString(21619), ResourceLookup.GetString(21632));
        SetEntry(ResourceLookup.GetString(21691), ResourceLookup.GetString(21704));
        SetEntry(ResourceLookup.GetString(21761), ResourceLookup.GetString(21774));
        SetEntry(ResourceLookup.GetString(21897), ResourceLookup.GetString(21910));
        SetEntry(ResourceLookup.GetString(21949), ResourceLookup.GetString(21962));
        SetEntry(ResourceLookup.GetString(22005), ResourceLookup.GetString(22018));
        SetEntry(ResourceLookup.GetString(22095), ResourceLookup.GetString(22108));
        SetEntry(ResourceLookup.GetString(22183), ResourceLookup.GetString(22196));
        SetEntry(ResourceLookup.GetString(22267), ResourceLookup.GetString(22280));
        SetEntry(ResourceLookup.GetString(22319), ResourceLookup.GetString(22332));
        SetEntry(ResourceLookup.GetString(22373), ResourceLookup.GetString(22386));
        SetEntry(ResourceLookup.GetString(22463), ResourceLookup.GetString(22476));
        SetEntry(ResourceLookup.GetString(22545), ResourceLookup.GetString(22558));
        SetEntry(ResourceLookup.GetString(22631), ResourceLookup.GetString(22644));
        SetEntry(ResourceLookup.GetString(22743), ResourceLookup.GetString(22756));
        SetEntry(ResourceLookup.GetString(22849), ResourceLookup.GetString(22862));
        SetEntry(ResourceLookup.GetString(22931), ResourceLookup.GetString(22944));
        SetEntry(ResourceLookup.GetString(22983), ResourceLookup.GetString(22996));
        SetEntry(ResourceLookup.GetString(23037), ResourceLookup.GetString(23050));
        SetEntry(ResourceLookup.GetString(23133), ResourceLookup.GetString(23146));
        SetEntry(ResourceLookup.GetString(23229), ResourceLookup.GetString(23242));
        SetEntry(ResourceLookup.GetString(23305), ResourceLookup.GetString(23318));
        SetEntry(ResourceLookup.GetString(23407), ResourceLookup.GetString(23420));
        SetEntry(ResourceLookup.GetString(23493), ResourceLookup.GetString(23506));
        SetEntry(ResourceLookup.GetString(23597), ResourceLookup.GetString(23610));
        SetEntry(ResourceLookup.GetString(23627), ResourceLookup.GetString(23642));
        SetEntry(ResourceLookup.GetString(23659), ResourceLookup.GetString(23670));
        SetEntry(ResourceLookup.GetString(23721), ResourceLookup.GetString(23732));
        // The key ids here are much lower than those around them, but they are still only passed
        // to ResourceLookup like every other key.
        SetEntry(ResourceLookup.GetString(331), ResourceLookup.GetString(23837));
        SetEntry(ResourceLookup.GetString(344), ResourceLookup.GetString(23900));
        SetEntry(ResourceLookup.GetString(357), ResourceLookup.GetString(23965));
        SetEntry(ResourceLookup.GetString(370), ResourceLookup.GetString(24032));
        SetEntry(ResourceLookup.GetString(383), ResourceLookup.GetString(24093));

        SetEntry(ResourceLookup.GetString(15667), ResourceLookup.GetString(24154));

        SetEntry(ResourceLookup.GetString(396), ResourceLookup.GetString(24261));

        SetEntry(ResourceLookup.GetString(24326), ResourceLookup.GetString(24339));
        SetEntry(ResourceLookup.GetString(24404), ResourceLookup.GetString(24417));
        SetEntry(ResourceLookup.GetString(2684), ResourceLookup.GetString(24480));
        SetEntry(ResourceLookup.GetString(24523), ResourceLookup.GetString(24532));
        SetEntry(ResourceLookup.GetString(24575), ResourceLookup.GetString(24586));
        SetEntry(ResourceLookup.GetString(24667), ResourceLookup.GetString(24678));
        SetEntry(ResourceLookup.GetString(24693), ResourceLookup.GetString(24704));
        SetEntry(ResourceLookup.GetString(24745), ResourceLookup.GetString(24756));
        SetEntry(ResourceLookup.GetString(24815), ResourceLookup.GetString(23670));
        SetEntry(ResourceLookup.GetString(24826), ResourceLookup.GetString(24837));
        SetEntry(ResourceLookup.GetString(24888), ResourceLookup.GetString(24899));
        SetEntry(ResourceLookup.GetString(24972), ResourceLookup.GetString(24983));
        SetEntry(ResourceLookup.GetString(25074), ResourceLookup.GetString(25083));
        SetEntry(ResourceLookup.GetString(25176), ResourceLookup.GetString(25185));
        SetEntry(ResourceLookup.GetString(25278), ResourceLookup.GetString(25287));
        SetEntry(ResourceLookup.GetString(25334), ResourceLookup.GetString(25343));
        SetEntry(ResourceLookup.GetString(25481), ResourceLookup.GetString(25488));
        SetEntry(ResourceLookup.GetString(25553), ResourceLookup.GetString(25564));
        SetEntry(ResourceLookup.GetString(25623), ResourceLookup.GetString(25634));

        SetEntry(ResourceLookup.GetString(25671), ResourceLookup.GetString(25696));
        SetEntry(ResourceLookup.GetString(25751), ResourceLookup.GetString(25776));

        SetEntry(ResourceLookup.GetString(25883), ResourceLookup.GetString(25908));

        SetEntry(ResourceLookup.GetString(25985), ResourceLookup.GetString(26010));
        SetEntry(ResourceLookup.GetString(26095), ResourceLookup.GetString(26120));
        SetEntry(ResourceLookup.GetString(26209), ResourceLookup.GetString(26234));
        SetEntry(ResourceLookup.GetString(26311), ResourceLookup.GetString(26336));
        SetEntry(ResourceLookup.GetString(26427), ResourceLookup.GetString(26452));
        SetEntry(ResourceLookup.GetString(26519), ResourceLookup.GetString(26544));
        SetEntry(ResourceLookup.GetString(26637), ResourceLookup.GetString(26664));
        SetEntry(ResourceLookup.GetString(26699), ResourceLookup.GetString(26726));
        SetEntry(ResourceLookup.GetString(26841), ResourceLookup.GetString(26868));
        SetEntry(ResourceLookup.GetString(26959), ResourceLookup.GetString(26986));
        SetEntry(ResourceLookup.GetString(27083), ResourceLookup.GetString(27116));
        SetEntry(ResourceLookup.GetString(27185), ResourceLookup.GetString(27214));
        SetEntry(ResourceLookup.GetString(27297), ResourceLookup.GetString(27326));
        SetEntry(ResourceLookup.GetString(27429), ResourceLookup.GetString(27458));
        SetEntry(ResourceLookup.GetString(27527), ResourceLookup.GetString(27556));
        SetEntry(ResourceLookup.GetString(27613), ResourceLookup.GetString(27642));
        SetEntry(ResourceLookup.GetString(27689), ResourceLookup.GetString(27718));
        SetEntry(ResourceLookup.GetString(27779), ResourceLookup.GetString(27802));
        SetEntry(ResourceLookup.GetString(27853), ResourceLookup.GetString(27876));
        SetEntry(ResourceLookup.GetString(27923), ResourceLookup.GetString(27942));
        SetEntry(ResourceLookup.GetString(28005), ResourceLookup.GetString(28020));
        SetEntry(ResourceLookup.GetString(28170), ResourceLookup.GetString(28185));
        SetEntry(ResourceLookup.GetString(28266), ResourceLookup.GetString(28291));
        SetEntry(ResourceLookup.GetString(28433), ResourceLookup.GetString(28450));
        SetEntry(ResourceLookup.GetString(28521), ResourceLookup.GetString(28538));
        SetEntry(ResourceLookup.GetString(28609), ResourceLookup.GetString(28628));
        SetEntry(ResourceLookup.GetString(28707), ResourceLookup.GetString(28726));
        SetEntry(ResourceLookup.GetString(28783), ResourceLookup.GetString(28802));
        SetEntry(ResourceLookup.GetString(28893), ResourceLookup.GetString(28912));
        SetEntry(ResourceLookup.GetString(29021), ResourceLookup.GetString(29040));
        SetEntry(ResourceLookup.GetString(29145), ResourceLookup.GetString(29176));

        SetEntry(ResourceLookup.GetString(29215), ResourceLookup.GetString(29246));
        SetEntry(ResourceLookup.GetString(29498), ResourceLookup.GetString(29529));

        SetEntry(ResourceLookup.GetString(29616), ResourceLookup.GetString(29647));

        SetEntry(ResourceLookup.GetString(29740), ResourceLookup.GetString(20966));
        SetEntry(ResourceLookup.GetString(29771), ResourceLookup.GetString(29802));

        SetEntry(ResourceLookup.GetString(29841), ResourceLookup.GetString(23242));

        // The list only grows during registration; no method in this class removes entries.
        SetEntry(ResourceLookup.GetString(29872), ResourceLookup.GetString(29903));
    }

    /// <summary>
    /// Upsert under the lock. A match swaps in a whole new LocalizedString, discarding the old
    /// object and any state it held, which is how this differs from UpdateValue.
    /// </summary>
    public static void SetEntry(String key, String value)
    {
        lock (entries)
        {
            // The entry is built before the scan so that the same object serves as the replacement
            // or as the appended item.
            LocalizedString entry = new LocalizedString(key, value);
            // The scan start and step both come from configuration. With a start of 0 and a step
            // of 1, every index is compared. With a step of 2, only indexes 0, 2, 4 and so on are
            // compared, so a key at an odd index is not found and gets appended again.
            var index = ConfigReader.GetInt(1440);
            while (index < entries.Count)
            {
                // string.Equals is an ordinal, case-sensitive comparison, and two null strings
                // compare equal, so "Key" and "key" become separate entries.
                if (string.Equals(entries[index].ID, key))
                {
                    // Replacing and returning at the first match leaves any later entry with the
                    // same ID untouched.
                    entries[index] = entry;
                    return;
                }
                index = index + ConfigReader.GetInt(1444);
            }
            // This is reached when no compared position held the key, including when the list is
            // empty or the start index is at or beyond Count. The new entry goes to the end.
            entries.Add(entry);
        }
    }

    /// <summary>
    /// Same scan as SetEntry, but using its own configured start and step. A match keeps the
    /// existing object and changes only its Text, so other fields such as DefaultText keep their
    /// values and any holder of that object sees the change.
    /// </summary>
    public static void UpdateValue(String key, String newValue)
    {
        lock (entries)
        {
            // This object is only used when nothing matches. A match leaves it unused.
            LocalizedString entry = new LocalizedString(key, newValue);
            var index = ConfigReader.GetInt(1448);
            while (index < entries.Count)
            {
                if (string.Equals(entries[index].ID, key))
                {
                    // Assigning a property through the list indexer compiles only because
                    // LocalizedString is a reference type, so this changes the stored object
                    // itself.
                    entries[index].Text = newValue;
                    return;
                }
                index = index + ConfigReader.GetInt(1452);
            }
            // With no match, the key is added just as SetEntry would add it, with newValue as its
            // text.
            entries.Add(entry);
        }
    }

    /// <summary>
    /// Both branches build the same string from the resource format with text as argument. Only the
    /// destination differs, and this method takes no lock because it does not touch the list.
    /// </summary>
    public static string Localize(string text)
    {
        // The flag is read on every call, so changes made to the public field after startup take
        // effect immediately.
        if (VerboseEnabled)
        {
            return string.Format(ResourceLookup.GetString(30167), text);
        }
        // The event type comes from a configured integer cast to the enum, so any integer, even
        // one with no named member, is passed through unchanged.
        Logger.Dispatch(new LogEntry(
            string.Format(ResourceLookup.GetString(30167), text), (LogEntry.EventType)ConfigReader.GetInt(1456)));
        // Callers get an empty string whenever the message went to the logger instead.
        return "";
    }

    /// <summary>
    /// Returns the first entry whose ID equals key, formatted by the flags. If there is no match it
    /// returns a formatted not-found string. If the lookup throws, it returns a message string, so
    /// callers always receive a string and never an exception from the lookup.
    /// </summary>
    public static string FindValue(string key)
    {
        // Holding the same lock as the writers keeps the list from changing during enumeration,
        // which would otherwise make the enumerator throw.
        lock (entries)
        {
            LocalizedString entry;
            try
            {
                // The explicit enumerator with try/finally has the effect of a foreach: the
                // enumerator is disposed whether the loop returns early or throws.
                var enumerator = entries.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        entry = enumerator.Current;
                        if (string.Equals(entry.ID, key))
                        {
                            // In detailed mode the result is ID, separator and Text, even when
                            // Text and DefaultText differ.
                            if (DetailedFormat)
                            {
                                return string.Concat(entry.ID,
                                                                  ResourceLookup.GetString(3873),
                                                                  entry.Text);
                            }
                            // When the two texts are equal, for example both "A", the text is
                            // returned alone.
                            if (string.Equals(entry.Text, entry.DefaultText))
                            {
                                return entry.Text;
                            }
                            // When they differ, for example Text "A" and DefaultText "B", the
                            // result is "A", the platform newline, then "B".
                            return string.Concat(entry.Text,
                                                              Environment.NewLine,
                                                              entry.DefaultText);
                        }
                    }
                }
                finally
                {
                    // This runs before any return inside the loop completes, and also on the
                    // not-found path.
                    enumerator.Dispose();
                }
                // This is reached when no entry matches, including when the list is empty. The key
                // is inserted into a resource format string.
                return string.Format(ResourceLookup.GetString(30192), key);
            }
            catch (Exception exception)
            {
                // Any exception is turned into a return value made of a prefix resource, the key,
                // a second resource and the exception's message. The lock is still released when
                // the lock block exits.
                return string.Concat(
                    ResourceLookup.GetString(30249),
                    key,
                    ResourceLookup.GetString(30314),
                    exception.Message);
            }
        }
    }
}

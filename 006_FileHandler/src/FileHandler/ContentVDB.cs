/*
 * Interprets the tables of a parsed VDB file. FILES rows become ContentFile wrappers and
 * COMPONENTS rows become Component entries. RULES rows are split into package rules (NR holding M)
 * and file rules (NR holding F), and DEFS rows are searched by SYMBOL for single or repeated
 * values. Files, components and rules are parsed once in the constructor, while the definition
 * properties rescan DEFS on each access. The public rule queries walk a list through GetNextRule,
 * which gives rules in ascending Number order, with ties kept in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FileHandler {
    public class ContentVDB {
        
        private const string m_pkgNameSymbol = "PKGNAME";
        private const string m_protocolSymbol = "PROTOCOL";
        private const string m_routeSymbol = "ROUTE";
        private const string m_loaderCodeSymbol = "LOADERCODE";
        private const string m_loaderAddressSymbol = "LOADERADDRESS";
        private const string m_loaderPathSymbol = "LOADERPATH";
        private const string m_loaderKeySymbol = "LOADERKEY";
        private const string m_resetCommandSymbol = "RESETCOMMAND";
        private const string m_descfileSymbol = "DESCFILE";
        private const string m_syntaxverSymbol = "SYNTAXVER";

        private VDBFile m_baseFile;
        private List<ContentFile> m_files = new List<ContentFile>();
        private List<Component> m_components = new List<Component>();
        private List<Rule> m_packageRules = new List<Rule>();
        private List<Rule> m_fileRules = new List<Rule>();

		#region ContentVDB construct
        /// <summary>
        /// m_baseFile must be assigned first because GetFiles, GetPackages and GetRules all read
        /// it. FILES and COMPONENTS are indexed without a presence check, so construction expects
        /// both tables. RULES may be absent, and then both rule lists stay empty.
        /// </summary>
        public ContentVDB(VDBFile file) {

            m_baseFile = file;
            m_files = GetFiles();
            m_components = GetPackages();
            m_packageRules = GetRules(true);
            m_fileRules = GetRules(false);
        }
		#endregion

		#region List generation
        /// <summary>
        /// Builds package rules when module is true (NR containing M) and file rules otherwise (NR
        /// containing F). A row whose table has no NR column skips the filter and keeps Number 0,
        /// so it goes into both lists.
        /// </summary>
        private List<Rule> GetRules(bool module) {
            List<Rule> rules = new List<Rule>();

            if (!m_baseFile.FileContent.Tables.Contains("RULES"))
                return rules;

            Rule rule;
            string ruleType;
            int number;
            int actionNumber;

            foreach (DataRow row in m_baseFile.FileContent.Tables["RULES"].Rows) {

                rule = new Rule();

                if (row.Table.Columns.Contains("NR")) {
                    ruleType = string.Empty;

                    if (module) {
                        ruleType = "M";
                    }
                    else {
                        ruleType = "F";
                    }

                    // This is a substring test, so an NR holding both letters matches either pass;
                    // rows of the other kind are dropped here.
                    if (!row["NR"].ToString().Contains(ruleType)) // Wrong row!
                        continue;

                    number = 0;
                    // Only the first occurrence of the letter is removed before parsing: "M12"
                    // gives 12 and "F-1" gives -1, while "M1a" fails to parse and the row is
                    // skipped.
                    if (!int.TryParse(row["NR"].ToString().Remove(row["NR"].ToString().IndexOf(ruleType), 1), out number))
                        continue;

                    rule.Number = number;
                }

                if (row.Table.Columns.Contains("SYMBOL"))
                    rule.Symbol = row["SYMBOL"].ToString();

                if (row.Table.Columns.Contains("VALUE"))
                    rule.Value = row["VALUE"].ToString();

                if (row.Table.Columns.Contains("MIN"))
                    rule.Min = row["MIN"].ToString();

                if (row.Table.Columns.Contains("MAX"))
                    rule.Max = row["MAX"].ToString();

                if (row.Table.Columns.Contains("MSG"))
                    rule.Message = row["MSG"].ToString();

                // NOT and OR are set only by the exact text "1"; any other value, including
                // "true", leaves them false.
                if (row.Table.Columns.Contains("NOT") && row["NOT"].ToString().Equals("1"))
                    rule.Inverse = true;

                if (row.Table.Columns.Contains("OR") && row["OR"].ToString().Equals("1"))
                    rule.Optional = true;

                // An ACTION that can't be parsed keeps the default 0.
                if (row.Table.Columns.Contains("ACTION")) {
                    actionNumber = 0;

                    if(int.TryParse(row["ACTION"].ToString(), out actionNumber))
                        rule.Action = actionNumber;
                }

                rules.Add(rule);
            }

            return rules;
        }

        private List<Component> GetPackages() {
            List<Component> packages = new List<Component>();

            Component package;

            // A row with an empty PATH, or a table without a PATH column, produces no Component.
            foreach (DataRow row in m_baseFile.FileContent.Tables["COMPONENTS"].Rows) {

                package = new Component();

                if (row.Table.Columns.Contains("PATH"))
                    package.Path = row["PATH"].ToString();

                if (package.Path == "") // NO valid package path!
                    continue;

                if(row.Table.Columns.Contains("OR") && row["OR"].ToString() == "1")
                    package.Optional = true;

                if (row.Table.Columns.Contains("SELECTION"))
                    package.Selections = row["SELECTION"].ToString();

                packages.Add(package);
            }
            return packages;
        }

        private List<ContentFile> GetFiles() {
            List<ContentFile> files = new List<ContentFile>();
            // Each ContentFile keeps a reference to its row, not a copy of the values.
            foreach (DataRow row in m_baseFile.FileContent.Tables["FILES"].Rows) {
                files.Add(new ContentFile(row));
            }
            return files;
        }

        /// <summary>
        /// Returns the rule that follows lastRule in ascending Number order, with equal Numbers
        /// taken in list order; null starts the walk and a null result ends it. Example with
        /// Numbers [2a, 1, 2b]: null gives 1; after 1 the smallest greater Number is 2a; after 2a
        /// only 2b qualifies, through the equal-Number check that applies once 2a has been passed;
        /// after 2b nothing qualifies. Each call scans the whole list.
        /// </summary>
        private Rule GetNextRule(Rule lastRule, bool fileRule) {
            Rule rule = null;

            List<Rule> currentRules = null;

            if (fileRule)
                currentRules = m_fileRules;
            else
                currentRules = m_packageRules;

            if (currentRules == null)
                return rule;

            if (lastRule == null) {
                foreach (Rule loopedRule in currentRules) {
                    if (rule == null)
                        rule = loopedRule;
                    // Strict less-than keeps the earliest rule among those that share the lowest
                    // Number.
                    if(loopedRule.Number < rule.Number)
                        rule = loopedRule;
                }
            }
            else {
                bool foundLast = false;
                foreach (Rule loopedRule in currentRules) {
                    // Equal Numbers count only after lastRule has been seen, so earlier ties are
                    // not visited again. A greater-Number candidate found before lastRule can
                    // still be replaced by a smaller one that comes after it.
                    if (loopedRule.Number > lastRule.Number || (foundLast && loopedRule.Number == lastRule.Number))
                        if (rule == null || loopedRule.Number < rule.Number)
                            rule = loopedRule;

                    // This is a reference comparison, so the walk relies on getting back the same
                    // Rule instance it returned before.
                    if (loopedRule == lastRule)
                        foundLast = true;
                }
            }

            return rule;
        }

        private List<string> GetDescFiles() {
            List<string> descFiles = new List<string>();

            // DEFS is read as SYMBOL/VALUE pairs, and symbols are matched exactly, with case
            // counting.
            foreach (DataRow row in m_baseFile.FileContent.Tables["DEFS"].Rows) {
                if (row["SYMBOL"].ToString().Equals(m_descfileSymbol))
                    descFiles.Add(row["VALUE"].ToString());
            }
            return descFiles;
        }

        /// <summary>
        /// Only the first DEFS row with the symbol counts; an absent symbol gives an empty string.
        /// </summary>
        private string GetDefinitionValue(string symbolName) {
            foreach (DataRow row in m_baseFile.FileContent.Tables["DEFS"].Rows) {
                if (row["SYMBOL"].ToString().Equals(symbolName))
                    return row["VALUE"].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Keeps every matching value in table order, for symbols that repeat, such as the loader
        /// entries.
        /// </summary>
        private List<string> GetDefinitionValues(string symbolName) {
            List<string> retVal = new List<string>();

            foreach (DataRow row in m_baseFile.FileContent.Tables["DEFS"].Rows) {
                if (row["SYMBOL"].ToString().Equals(symbolName))
                    retVal.Add(row["VALUE"].ToString());
            }
            return retVal;
        }
		#endregion

		#region Interface
        /// <summary>
        /// An index past the end falls back to the last element: for a two-item list, index 5
        /// returns list[1]. A null or empty list gives an empty string.
        /// </summary>
        static public string GetStringFromList(List<string> list, int index) {
            if (list == null)
                return string.Empty;

            if (list.Count == 0)
                return string.Empty;

            if (list.Count > index)
                return list[index];

            return list[list.Count - 1];
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by callers affect this object.
        /// </summary>
        public List<ContentFile> Files {
            get {
                return m_files;
            }
        }

        /// <summary>
        /// Built fresh on each access: all package rules first, then all file rules, each group in
        /// parse order.
        /// </summary>
        public List<Rule> Rules {
            get {
                List<Rule> allRules = new List<Rule>();

                foreach (Rule rule in m_packageRules)
                    allRules.Add(rule);

                foreach (Rule rule in m_fileRules)
                    allRules.Add(rule);

                return allRules;
            }
        }

        public List<Component> Packages {
            get {
                return m_components;
            }
        }

        public enum Protocol { MBOOT, HMI, MBOOT_HMI, UNKNOWN };

        /// <summary>
        /// Recomputed from DEFS on every access.
        /// </summary>
        public List<string> DescFiles {
            get {
                return GetDescFiles();
            }
        }

        public string PackageName {
            get {
                return GetDefinitionValue(m_pkgNameSymbol);
            }
        }

        public string SyntaxVer {
            get {
                return GetDefinitionValue(m_syntaxverSymbol);
            }
        }


        /// <summary>
        /// Returns null, not an empty table, when the name is absent.
        /// </summary>
        public DataTable GetTable(string name) {
            if (m_baseFile.FileContent.Tables.Contains(name))
                return m_baseFile.FileContent.Tables[name];

            return null;
        }

        public Protocol UsedProtocol {
            get {
                // The whole value must match exactly: "MBOOT,HMI" maps to MBOOT_HMI, but
                // "HMI,MBOOT", a spaced form or lower case all give UNKNOWN.
                switch (GetDefinitionValue(m_protocolSymbol)) {
                    case "MBOOT":
                        return Protocol.MBOOT;
                    case "HMI":
                        return Protocol.HMI;
                    case "MBOOT,HMI":
                        return Protocol.MBOOT_HMI;
                }

                return Protocol.UNKNOWN;
            }
        }

        public string Route {
            get {
                return GetDefinitionValue(m_routeSymbol);
            }
        }

        public List<string> LoaderCode {
            get {
                return GetDefinitionValues(m_loaderCodeSymbol);
            }
        }

        public List<string> LoaderAddress {
            get {
                return GetDefinitionValues(m_loaderAddressSymbol);
            }
        }

        public List<string> LoaderPath {
            get {
                return GetDefinitionValues(m_loaderPathSymbol);
            }
        }

        public List<string> LoaderKey {
            get {
                return GetDefinitionValues(m_loaderKeySymbol);
            }
        }

        public string ResetCommand {
            get {
                return GetDefinitionValue(m_resetCommandSymbol);
            }
        }

        /// <summary>
        /// Returns the file rules numbered -1, which come from NR values such as "F-1".
        /// </summary>
        public List<Rule> GetPreLoaderFileRules() {
            return  GetRules(-1, true);
        }

        /// <summary>
        /// Collects the rules with exactly this Number by walking GetNextRule to the end. Results
        /// come back in list order, and the walk still visits every rule.
        /// </summary>
        public List<Rule> GetRules(int number, bool fileRule) {
            List<Rule> rules = new List<Rule>();

            Rule rule = null;
            do {
                rule = GetNextRule(rule, fileRule);
                if (rule != null && rule.Number == number)
                    rules.Add(rule);
            } while (rule != null);

            return rules;
        }

        /// <summary>
        /// Same walk as GetRules, keeping Numbers strictly greater than number, so the result is
        /// sorted ascending.
        /// </summary>
        public List<Rule> GetRulesAfter(int number, bool fileRule) {
            List<Rule> rules = new List<Rule>();

            Rule rule = null;
            do {
                rule = GetNextRule(rule, fileRule);
                if (rule != null && rule.Number > number)
                    rules.Add(rule);
            } while (rule != null);

            return rules;
        }

        /// <summary>
        /// Keeps only Numbers strictly smaller than number, also in ascending order; rules equal to
        /// number are left out.
        /// </summary>
        public List<Rule> GetRulesBefore(int number, bool fileRule) {
            List<Rule> rules = new List<Rule>();

            Rule rule = null;
            do {
                rule = GetNextRule(rule, fileRule);
                if (rule != null && rule.Number < number)
                    rules.Add(rule);
            } while (rule != null);

            return rules;
        }
		#endregion
	}
}

namespace App {
    public class PackageConfig {
        private const string PackageNameKey = "PKGNAME";
        private const string ProtocolKey = "PROTOCOL";
        private const string RouteKey = "ROUTE";
        private const string LoaderCodeKey = "LOADERCODE";
        private const string LoaderAddressKey = "LOADERADDRESS";
        private const string LoaderPathKey = "LOADERPATH";
        private const string LoaderKeyKey = "LOADERKEY";
        private const string ResetCommandKey = "RESETCOMMAND";
        private const string DescFileKey = "DESCFILE";
        private const string SyntaxVersionKey = "SYNTAXVER";

        private DataSetTextSerializer serializer;
        private System.Collections.Generic.List<DataRowReader> packages;
        private System.Collections.Generic.List<SummaryRecord> entries;
        private System.Collections.Generic.List<PageRecord> firstRoutes;
        private System.Collections.Generic.List<PageRecord> secondRoutes;

        public enum RouteKind {
            Direct = 0,
            Proxied = 1,
            Relayed = 2,
            Unknown = 3
        }

        public PackageConfig(DataSetTextSerializer source) {
            packages = new System.Collections.Generic.List<DataRowReader>();
            entries = new System.Collections.Generic.List<SummaryRecord>();
            firstRoutes = new System.Collections.Generic.List<PageRecord>();
            secondRoutes = new System.Collections.Generic.List<PageRecord>();

            serializer = source;
            packages = LoadPackages();
            entries = LoadEntries();
            firstRoutes = LoadRoutes(true);
            secondRoutes = LoadRoutes(false);
        }

        //Returns a list of file blocks
        private System.Collections.Generic.List<PageRecord> LoadRoutes(bool firstCore) {
            System.Collections.Generic.List<PageRecord> routes = new System.Collections.Generic.List<PageRecord>();

            if (serializer.Data.Tables.Contains("Code") == false) {
                return routes;
            }

            foreach (System.Data.DataRow row in serializer.Data.Tables["Code"].Rows) {
                PageRecord route = new PageRecord(this);

                if (row.Table.Columns.Contains("BLOCK")) {
                    string core = System.String.Empty;

                    if (firstCore) {
                        core = "COREA";
                    } else {
                        core = "COREB";
                    }

                    if (row["BLOCK"].ToString().Contains(core) == false) {
                        continue;
                    }

                    int id = 0;

                    if (int.TryParse(row["BLOCK"].ToString().Remove(row["BLOCK"].ToString().IndexOf(core), core.Length), out id) == false) {
                        continue;
                    }

                    route.Id = id;
                }

                if (row.Table.Columns.Contains("keyword")) {
                    route.Title = row["keyword"].ToString();
                }

                if (row.Table.Columns.Contains("command")) {
                    route.Description = row["command"].ToString();
                }

                if (row.Table.Columns.Contains("RUNLENGTHENCODING")) {
                    route.Author = row["RUNLENGTHENCODING"].ToString();
                }

                if (row.Table.Columns.Contains("READOUTPROTECTION")) {
                    route.Notes = row["READOUTPROTECTION"].ToString();
                }

                if (row.Table.Columns.Contains("ENCRYPTEDCODE")) {
                    route.Url = row["ENCRYPTEDCODE"].ToString();
                }

                if (row.Table.Columns.Contains("DOUBLEBUFFERING")) {
                    if (row["DOUBLEBUFFERING"].ToString().StartsWith("CORE1_EXTRA_SECTION")) {
                        route.IsEnabled = true;
                    }
                }

                if (row.Table.Columns.Contains("DOUBLEBUFFERINGERASE")) {
                    if (row["DOUBLEBUFFERINGERASE"].ToString().StartsWith("CORE1_EXTRA_SECTION")) {
                        route.IsHidden = true;
                    }
                }

                if (row.Table.Columns.Contains("BANKMODE")) {
                    int priority = 0;

                    if (int.TryParse(row["BANKMODE"].ToString(), out priority)) {
                        route.Priority = priority;
                    }
                }

                routes.Add(route);
            }

            return routes;
        }

        //Returns a list of file extra blocks
        private System.Collections.Generic.List<SummaryRecord> LoadEntries() {
            System.Collections.Generic.List<SummaryRecord> result = new System.Collections.Generic.List<SummaryRecord>();

            foreach (System.Data.DataRow row in serializer.Data.Tables["ExtraCode"].Rows) {
                SummaryRecord entry = new SummaryRecord();

                if (row.Table.Columns.Contains("SECTION")) {
                    entry.Name = row["SECTION"].ToString();
                }

                if (entry.Name != "") {
                    if (row.Table.Columns.Contains("DOUBLEBUFFERINGERASE")) {
                        if (row["DOUBLEBUFFERINGERASE"].ToString() == "CORE1_EXTRA_SECTION") {
                            entry.IsLocked = true;
                        }
                    }

                    if (row.Table.Columns.Contains("CRCVALUE")) {
                        entry.Label = row["CRCVALUE"].ToString();
                    }

                    result.Add(entry);
                }
            }

            return result;
        }

        //Returns a list of file updates
        private System.Collections.Generic.List<DataRowReader> LoadPackages() {
            System.Collections.Generic.List<DataRowReader> result = new System.Collections.Generic.List<DataRowReader>();

            foreach (System.Data.DataRow row in serializer.Data.Tables["Update"].Rows) {
                result.Add(new DataRowReader(row));
            }

            return result;
        }

        public System.Data.DataTable GetTable(string tableName) {
            return serializer.Data.Tables.Contains(tableName) ? serializer.Data.Tables[tableName] : null;
        }

        public System.Collections.Generic.List<PageRecord> GetRoutes() {
            return FindRoutes(0, false);
        }

        //Searches for files blocks at a given address
        public System.Collections.Generic.List<PageRecord> FindRoutes(int address, bool secondary) {
            System.Collections.Generic.List<PageRecord> result = new System.Collections.Generic.List<PageRecord>();
            PageRecord route = null;

            do {
                route = NextRoute(route, secondary);

                if (route != null && route.Id == address) {
                    result.Add(route);
                }
            } while (route != null);

            return result;
        }

        //Same as before, but just looks for blocks after a given address
        public System.Collections.Generic.List<PageRecord> FindRoutesAbove(int address, bool secondary) {
            System.Collections.Generic.List<PageRecord> result = new System.Collections.Generic.List<PageRecord>();
            PageRecord route = null;

            do {
                route = NextRoute(route, secondary);

                if (route != null && route.Id > address) {
                    result.Add(route);
                }
            } while (route != null);

            return result;
        }

        //Same as before, but just looks for blocks before a given address
        public System.Collections.Generic.List<PageRecord> FindRoutesBelow(int address, bool secondary) {
            System.Collections.Generic.List<PageRecord> result = new System.Collections.Generic.List<PageRecord>();
            PageRecord route = null;

            do {
                route = NextRoute(route, secondary);

                if (route != null && route.Id < address) {
                    result.Add(route);
                }
            } while (route != null);

            return result;
        }

        private PageRecord NextRoute(PageRecord previous, bool secondary) {
            PageRecord result = null;

            System.Collections.Generic.List<PageRecord> source = null;

            if (secondary) {
                source = secondRoutes;
            } else {
                source = firstRoutes;
            }

            if (source == null) {
                return result;
            }

            if (previous == null) {
                foreach (PageRecord candidate in source) {
                    if (result == null) {
                        result = candidate;
                    }

                    if (candidate.Id < result.Id) {
                        result = candidate;
                    }
                }
            } else {
                bool passedPrevious = false;

                foreach (PageRecord candidate in source) {
                    if (candidate.Id >= previous.Id && passedPrevious) {
                        return candidate;
                    }

                    if (candidate == previous) {
                        passedPrevious = true;
                    }
                }
            }

            return result;
        }

        private System.Collections.Generic.List<string> LoadDescriptors() {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();

            foreach (System.Data.DataRow row in serializer.Data.Tables["HirpdcuOption"].Rows) {
                if (row["keyword"].ToString().StartsWith("ON")) {
                    result.Add(row["command"].ToString());
                }
            }

            return result;
        }

        private string GetOption(string keyword) {
            foreach (System.Data.DataRow row in serializer.Data.Tables["HirpdcuOption"].Rows) {
                if (row["keyword"].ToString().StartsWith(keyword)) {
                    return row["command"].ToString();
                }
            }

            return string.Empty;
        }

        private System.Collections.Generic.List<string> GetOptions(string keyword) {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();

            foreach (System.Data.DataRow row in serializer.Data.Tables["HirpdcuOption"].Rows) {
                if (row["keyword"].ToString().StartsWith(keyword)) {
                    result.Add(row["command"].ToString());
                }
            }

            return result;
        }

        public System.Collections.Generic.List<DataRowReader> Packages {
            get {
                return packages;
            }
        }

        public System.Collections.Generic.List<PageRecord> Routes {
            get {
                System.Collections.Generic.List<PageRecord> result = new System.Collections.Generic.List<PageRecord>();

                foreach (PageRecord first in firstRoutes) {
                    result.Add(first);
                }

                foreach (PageRecord second in secondRoutes) {
                    result.Add(second);
                }

                return result;
            }
        }

        public System.Collections.Generic.List<SummaryRecord> Entries {
            get {
                return entries;
            }
        }

        public System.Collections.Generic.List<string> Descriptors {
            get {
                return LoadDescriptors();
            }
        }

        public string PrimaryName {
            get {
                return GetOption("PKGNAME");
            }
        }

        public string SecondaryName {
            get {
                return GetOption("VERSTR");
            }
        }

        public PackageConfig.RouteKind Kind {
            get {
                string value = GetOption("CORE1");

                if (value != null) {
                    if (value != "CORE_A") {
                        if (value != "CORE_B") {
                            if (value != "COREA") {
                                return RouteKind.Unknown;
                            }

                            return RouteKind.Relayed;
                        }

                        return RouteKind.Proxied;
                    }

                    return RouteKind.Direct;
                }

                return RouteKind.Unknown;
            }
        }

        public string Address {
            get {
                return GetOption("LOADERNAME");
            }
        }

        public System.Collections.Generic.List<string> Options {
            get {
                return GetOptions("PLDINDEX");
            }
        }

        public System.Collections.Generic.List<string> Tags {
            get {
                return GetOptions("OSINDEX");
            }
        }

        public System.Collections.Generic.List<string> Hosts {
            get {
                return GetOptions("EXEINDEX");
            }
        }

        public System.Collections.Generic.List<string> Paths {
            get {
                return GetOptions("PKGINDEX");
            }
        }

        public string Key {
            get {
                return GetOption("RESETCOMMAND");
            }
        }

        public static string SliceText(System.Collections.Generic.List<string> values, int index) {
            if (values == null) {
                return string.Empty;
            }

            if (values.Count == 0) {
                return string.Empty;
            }

            if (values.Count > index) {
                return values[index];
            }

            return values[values.Count - 1];
        }
    }
}

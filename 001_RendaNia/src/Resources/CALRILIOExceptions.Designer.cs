namespace App {
    public partial class ColorTable : SettingsBase {
        private static readonly int[,] RuleKeys = {
            { 5979, 9816 },
            { 7122, 9847 },
            { 7241, 9890 },
            { 8409, 9931 },
            { 7627, 9978 },
            { 8516, 10035 },
            { 8604, 10074 },
            { 8721, 10109 },
            { 7322, 10140 },
            { 8658, 10189 },
            { 7270, 10220 },
            { 8808, 10257 },
            { 10288, 10323 },
            { 6181, 6200 },
            { 6235, 6256 },
            { 6297, 6322 },
            { 6367, 6392 },
            { 10370, 10435 },
            { 9388, 10472 },
            { 9452, 10525 },
            { 9512, 10576 },
            { 9655, 10629 },
            { 10692, 10729 },
            { 9125, 10778 },
            { 10835, 10856 },
            { 10889, 10926 },
            { 10975, 10998 },
            { 11033, 11068 },
            { 11109, 11146 },
            { 11189, 11228 },
            { 11273, 11314 },
            { 11353, 11404 },
            { 11461, 11498 },
            { 11533, 11580 },
            { 11633, 11676 },
            { 11713, 11782 },
            { 11857, 11904 },
            { 11957, 11996 },
            { 12041, 12078 },
            { 12121, 12164 },
            { 12213, 12256 },
            { 7693, 12305 },
            { 7531, 12348 },
            { 12421, 12470 },
            { 12531, 12550 },
            { 12581, 12602 },
            { 12635, 12654 },
            { 12685, 12738 },
            { 12781, 12830 },
            { 12869, 12928 },
            { 12977, 13040 },
            { 13093, 13160 },
            { 13217, 13270 },
            { 13313, 13366 },
            { 13409, 13462 },
            { 7799, 13505 },
            { 7879, 13562 },
            { 7739, 13619 },
            { 7941, 13666 },
            { 9059, 13705 },
            { 13740, 13789 },
            { 13828, 13861 },
            { 13916, 13951 },
            { 14008, 14041 },
            { 14096, 14131 }
        };

        private void RunValidationSuite() {
            try {
                for (int index = 0; index < RuleKeys.GetLength(0); index++) {
                    DictionaryFile rule = new DictionaryFile(ResourceLookup.GetString(RuleKeys[index, 0]));
                    ColorValue value = new ColorValue(ResourceLookup.GetString(110), SingletonHolder045.Combine(valuePrefix, ResourceLookup.GetString(RuleKeys[index, 1])));
                    rule.AddValue(value);
                    ValueHolder062.Add(ruleSetId, rule);
                }
            }
            catch (System.Exception ex) {
                throw ValueHolder057.Create(SingletonHolder045.Combine(ResourceLookup.GetString(14188), OutputBuffer.Format(ex)));
            }
        }
    }
}

/*
 * Holds one rule parsed from a RULES row: its ordering Number, the symbol it concerns, an expected
 * value or Min/Max bounds kept as text, NOT and OR flags, an action code and a message.
 */
using System;

namespace FileHandler {
	#region Rule        
    public class Rule {
        public int Number;
        public string Symbol;
        public string Value;
        public string Min;
        public string Max;
        public bool Inverse;
        public bool Optional;
        public int Action;
        public string Message;

        /// <summary>
        /// The result fields start empty and false; ContentVDB's parsing leaves them unset.
        /// </summary>
        public string ResultValue;
        public bool Result;

        public Rule() {
            Number = 0;
            Symbol = string.Empty;
            Value = string.Empty;
            Min = string.Empty;
            Max = string.Empty;
            Inverse = false;
            Optional = false;
            Action = 0;
            Message = string.Empty;
            ResultValue = string.Empty;
            Result = false;
        }
    }
#endregion
}

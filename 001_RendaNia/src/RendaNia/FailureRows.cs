/*
 * Keeps failure entries in an observable, serializable collection. Each row holds an ID, a name, a
 * description and a failed flag, all set once in its constructor.
 */
using System;
using System.Collections.ObjectModel;

namespace RendaNia.UIComponents {
	[Serializable]
	public class FailureRows : ObservableCollection<FailureRow> {
		public FailureRows() : base() { }
	}
	[Serializable]
	public class FailureRow {
		public FailureRow(string id, string name, string result, bool failed) {
			int idValue = App.ConfigReader.GetValue(2068);
			// When id is not a whole number, int.TryParse sets the ID to 0.
			bool parsed = int.TryParse(
				id, out idValue);
			this.ID = idValue;
			this.Name = name;
			this.Description = result;
			this.Failed = failed;
		}

		public int ID { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public bool Failed { get; private set; }
	}
}

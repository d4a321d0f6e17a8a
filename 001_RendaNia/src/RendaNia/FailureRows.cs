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
			bool parsed = App.ValueHolder083.Invoke(
				id, ref idValue);
			App.OutputLogger.Invoke(this, idValue);
			App.VideoLogger.Invoke(this, name);
			App.SingletonHolder048.Invoke(this, result);
			App.VideoRouter.Invoke(this, failed);
		}

		public int ID { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public bool Failed { get; private set; }
	}
}

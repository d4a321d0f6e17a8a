using System.Threading;

namespace App {
	/// <summary>
	/// Extension class for enums
	/// </summary>
	public static class ThreadStateExtensions {
		/// <summary>
		/// Masks the specified thread state.
		/// </summary>
		/// <param name="state">The thread state.</param>
		/// <returns></returns>
		public static ThreadState MaskThreadState(ThreadState state) {
			// Only the bits also set in the configured mask survive; every other flag of the
			// thread state is cleared.
			return (ThreadState)((int)state & ConfigReader.GetValue(2040));
		}
	}
}

/*
 * Contract for objects that restore a struct state, report a tag, save and restart.
 */
using general.managers.saves;

namespace general.managers
{
	public interface IInterObjectState<T> where T: struct
	{
		void ParseState(T state);
		string GetTag();
		void SubToSave();
		void RestartProcess();
		SaveSystemKeys SaveKey();
	}
}

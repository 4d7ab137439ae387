/*
 * Keyed save container contract covering a touched flag, string serialization and parsing, and
 * typed values set, read, listed and removed by key.
 */
namespace general.managers.saves.data
{
	public interface ISaveSys
	{
		bool IsTouched();
		bool Touch(); //set touched flag
		bool UnTouch(); //reset touched flag
		
		string GetKey();
		string Serialize();
		void SetKey(string containerKey);
		ISaveSys Parse(string cfg);
		
		void SetV<T>(string valueKey, T val);
		T GetV<T>(string valueKey);
		
		T[] GetVs<T>();
		void RemoveV<T>(string valueKey);
	}
}

/*
 * Keeps string values in Crestron secure storage under a name, stored as UTF-8 bytes. Each call
 * passes the key's own UTF-8 bytes as the pass argument, so the same key both names and unlocks an
 * entry. Fetch returns null for a missing entry, or one that could not be read, which callers can
 * tell apart from a stored empty string, and Delete uses that to skip missing keys.
 */
using System.Text;
using Crestron.SimplSharp;

namespace JALDERA
{
	public class PersistData
	{
		private Log _log;
		
		public PersistData(Log log)
		{
			_log = log;
		}
		
		public void Save(string key, string value)
		{
			var data = Encoding.UTF8.GetBytes(value);
			var pass = Encoding.UTF8.GetBytes(key);
			// Failures are logged, not thrown, so callers are not told that a save failed.
			var res = CrestronSecureStorage.Store(key, false, data, pass);
			
			if (res != eCrestronSecureStorageStatus.SecureStorageOk)
			{
				_log.Error("Crestron Storage Err: {0}", res);
			}
		}

		public string Fetch(string key)
		{
			byte[] secData;
			var pass = Encoding.UTF8.GetBytes(key);
			var res = CrestronSecureStorage.Retrieve(key, false, pass, out secData);

			//eCrestronSecureStorageStatus.SecureStorageDoesNotExist == 5
			if (res == eCrestronSecureStorageStatus.SecureStorageDoesNotExist)
			{
				// Null means the key was never stored. A stored empty string comes back as an
				// empty string.
				return null;
			}
			
			if (res != eCrestronSecureStorageStatus.SecureStorageOk)
			{
				_log.Error("Crestron Storage Err: {0}", res);
				return null;
			}
			
			return Encoding.UTF8.GetString(secData, 0, secData.Length);
		}

		public void Delete(string key)
		{
			// Checking first makes deleting a missing key a silent no-op rather than a logged
			// storage error.
			if (Fetch(key) == null)
			{
				return;
			}
			
			var res = CrestronSecureStorage.Delete(key, false);
					
			if (res != eCrestronSecureStorageStatus.SecureStorageOk)
			{
				_log.Error("Crestron Storage Err: {0}", res);
			}
		}
	}
}

/*
 * Holds connection settings: either a full connection string or its separate parts.
 */
namespace NORRORIX.Database
{
	public class DbParam
	{
        public string ConStr;
		public string DBSource;
		public string DBName;
		public string UID;
		public string Password;
	}
}

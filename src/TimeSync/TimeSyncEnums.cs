/*
 * Enumerations for time-sync header fields: leap indicator (0–3), association mode (0–5) and
 * stratum (0–3).
 */
namespace TimeSync
{
	public enum _LeapIndicator
	{
		NoWarning = 0,
		LastMinute61 = 1,
		LastMinute59 = 2,
		Alarm = 3
	}
	
	public enum _Mode
	{
		SymmetricActive = 0,
		SymmetricPassive = 1,
		Client = 2,
		Server = 3,
		Broadcast = 4,
		Unknown = 5
	}
	
	public enum _Stratum
	{
		Unspecified = 0,
		PrimaryReference = 1,
		SecondaryReference = 2,
		Reserved = 3
	}
}

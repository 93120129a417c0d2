namespace QuataTix.Models.BusinessLogic.Communication
{
	/// <summary>
	/// Перечисление поддерживаемых драйвером команд, см. DCB-Prom. Odnokanalniy
	/// </summary>
	public enum Command : byte
	{
		/// <summary>
		/// Values are wire codes sent to the drive and must match the firmware.
		/// </summary>
		Start = 0x60,
		Stop = 0x61,
		Setpr = 0x62,
		Startmnt = 0x63,
		Stopmnt = 0x64,
		Savedft = 0x65,
		Loaddft = 0x66,
		Reset = 0x67,
		Calccg = 0x68,
		Calcpara = 0x69,
		/// <summary>
		/// The codes jump from 0x69 to 0x6D; 0x6A–0x6C are not defined here.
		/// </summary>
		Enable = 0x6D,
		Disable = 0x6E,
		Save = 0x6F,
	}
}

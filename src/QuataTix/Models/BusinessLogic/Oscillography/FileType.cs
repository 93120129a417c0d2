namespace QuataTix.Models.BusinessLogic.Oscillography
{
	/// <summary>
	/// Тип файла
	/// </summary>
    public enum FileType
    {
		/// <summary>
		/// Файл в бинарном представлении
		/// </summary>
        Binary,

		/// <summary>
		/// Файл .mat в matlab представлении
		/// </summary>
		Matlab,

		/// <summary>
		/// Файл .xlsx в Excel представлении
		/// </summary>
		Excel,
    }
}

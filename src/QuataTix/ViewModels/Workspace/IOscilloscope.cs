namespace QuataTix.ViewModels.Workspace
{
    /// <summary>
    /// Определяет контракт интерфейса осциллографа.
    /// </summary>
    public interface IOscilloscope
    {
		bool IsStarted { get; set; }

		/// <summary>
		/// Read-only mode shows data without allowing changes to the settings.
		/// </summary>
		bool IsReadonlyMode { get; set; }

		void StartOscilloscope();

	    void StopOscilloscope();
    }
}

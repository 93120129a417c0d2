/*
 * Single-method contract that receives OscillogramData to activate.
 */
using QuataTix.Models.DTO;

namespace QuataTix.ViewModels.Windows
{
	public interface IOscillogramActivator
	{
		void ActivateOscillogram(OscillogramData oscillogramData);
	}
}

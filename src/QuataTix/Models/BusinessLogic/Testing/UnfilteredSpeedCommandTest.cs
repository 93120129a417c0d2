using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;

namespace QuataTix.Models.BusinessLogic.Testing
{
    /// <summary>
    /// Базовый класс для тестов, в которых используется команда скорости
    /// и фильтры на обратную связь и команду должны быть отключены
    /// </summary>
    public abstract class UnfilteredSpeedCommandTest : TestBase
    {
        private decimal previousVRSFT;
        private decimal previousVFLEN;


        private void SavePreviousFiltersState(IDrive drive)
        {
            // Cохраняем значения параметров фильтров
            previousVRSFT = drive.GetParameter("VRSFT").Value;
            previousVFLEN = drive.GetParameter("VFLEN").Value;
        }

        /// <summary>
        /// Must precede RestoreSpeedFilters on the same instance; a second call before restoring
        /// saves the zeros instead of the original settings.
        /// </summary>
        protected void DisableSpeedFilters(IDrive drive)
        {
            // Сохраняем значения параметров фильтров
            SavePreviousFiltersState(drive);

            // И отключаем
            drive.SetParameterValue("VRSFT", 0m);
            drive.SetParameterValue("VFLEN", 0m);
        }

        /// <summary>
        /// Writes back whatever the last DisableSpeedFilters saved; both are zero if Disable was
        /// never called.
        /// </summary>
        protected void RestoreSpeedFilters(IDrive drive)
        {
            // Восстанавливаем предыдущие состояния фильтров.
            drive.SetParameterValue("VRSFT", previousVRSFT);
            drive.SetParameterValue("VFLEN", previousVFLEN);
        }
    }
}

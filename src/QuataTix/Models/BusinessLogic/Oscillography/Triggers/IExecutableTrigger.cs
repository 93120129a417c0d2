using System.Threading.Tasks;

namespace QuataTix.Models.BusinessLogic.Oscillography.Triggers
{
    /// <summary>
    /// Интерфейс исполняемого триггера
    /// </summary>
    public interface IExecutableTrigger
    {
        /// <summary>
        /// Запуск асинхронного процесса подготовки триггера к запуску
        /// </summary>
        /// <returns>Возвращает задачу с типом возвращаемого значения bool (Успешно/Не успешно)</returns>
        Task<bool> Prepare();

        /// <summary>
        /// Запуск асинхронного исполнения триггера
        /// </summary>
        /// <returns>Возвращает задачу с типом возвращаемого значения bool (Успешно/Не успешно)</returns>
        Task<bool> Fire();

        /// <summary>
        /// Запуск асинхронного процесса очистки после исполнения триггера
        /// </summary>
        /// <returns>Возвращает задачу с типом возвращаемого значения bool (Успешно/Не успешно)</returns>
        Task<bool> CleanUp();
    }
}

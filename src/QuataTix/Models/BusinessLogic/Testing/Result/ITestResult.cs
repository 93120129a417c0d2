using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    /// <summary>
    /// Результат выполнения операции.
    /// </summary>
    public interface ITestResult
    {
        /// <summary>
        /// Текст результата, готовый к выводу в протокол.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Данные осциллограммы.
        /// </summary>
        AsyncOscillogramData OscillogramData { get; set; }

        /// <summary>
        /// Признак того, что результат содержит осциллограмму.
        /// </summary>
        bool HasOscillogram { get; }

        /// <summary>
        /// Сохраняет результат.
        /// </summary>
        /// <param name="fileName">Путь и имя файла, без расширения.</param>
        void Save(string fileName);
    }
}

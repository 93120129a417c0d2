using System;
using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Testing.Result
{
    /// <summary>
    /// Базовый класс для всех тестов, результат которых ошибка в каком-либо из
    /// этапов его выполнения.
    /// </summary>
    public abstract class ErrorTestResult : ITestResult
    {
        public abstract string Text { get; }

        /// <summary>
        /// Сохранить что нибудь в Error Result не возможно
        /// </summary>
        public virtual AsyncOscillogramData OscillogramData
        {
            // Error results never carry a recording; assigning one throws, so tests must not set
            // OscillogramData on them.
            get => null;
            set => throw new NotSupportedException("Cannot store oscilloram in ErrorTestResult and subclasses.");
        }

        public virtual bool HasOscillogram => false;

        /// <summary>
        /// Сохранить нечего
        /// </summary>
        public virtual void Save(string fileName)
        {
            // Always throws; callers need to avoid Save on error results.
            throw new NotSupportedException("Nothing to save from ErrorTestResult and subclasses.");
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.DTO;

namespace QuataTix.Models.BusinessLogic.Oscillography
{
    /// <summary>
    /// The drive's built-in oscilloscope. Captures use the currently applied settings, so configure
    /// them before calling; check IsInitialized first.
    /// </summary>
    public interface IInternalOscilloscope
    {
        /// <summary>
        /// Признак того, что осциллограф инициализирован.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Производит съём осциллограммы по текущим настройкам.
        /// </summary>
        /// <returns>Одна осциллограмма.</returns>
        Task<AsyncOscillogramData> TakeOscillogram();

        /// <summary>
        /// Производит съём осциллограммы по текущим настройкам.
        /// </summary>
        /// <param name="token">Токен отмены.</param>
        /// <returns>Одна осциллограмма.</returns>
        Task<AsyncOscillogramData> TakeOscillogram(CancellationToken token);

        /// <summary>
        /// Производит съём осциллограммы по текущим настройкам.
        /// </summary>
        /// <param name="token">Токен отмены.</param>
        /// <param name="timeout">Максимальное время ожидания съёма осциллограммы.</param>
        /// <returns>Одна осциллограмма.</returns>
        Task<AsyncOscillogramData> TakeOscillogram(CancellationToken token, TimeSpan timeout);

        /// <summary>
        /// Производит съём заданного количества осциллограмм по текущим настройкам.
        /// </summary>
        /// <param name="count">Количество записей для снятия.</param>
        /// <param name="token">Токен отмены.</param>
        /// <returns>Список осциллограмм.</returns>
        Task<IReadOnlyList<AsyncOscillogramData>> TakeOscillograms(int count, CancellationToken token);
    }
}

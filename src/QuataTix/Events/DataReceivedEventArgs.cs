using QuataTix.Models.BusinessLogic.Oscillography;
using System;

namespace QuataTix.Events
{
    /// <summary>
    /// Данные, которые передаются с согласно событию DataReceived
    /// </summary>
    public class DataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Создает новый экземпляр класса <see cref="DataReceivedEventArgs"/>. 
        /// Инициализирует информацию о сырых данных, полученных от ПК-01
        /// <param name="data">Полученные данные</param>
        /// </summary>
        public DataReceivedEventArgs(IncomingData[] data)
        {
            // The array is kept as given, not copied, so later changes by the sender show through.
            Data = data;
        }

        /// <summary>
        /// Информация о полученных данных с ПК-01
        /// </summary>
        public IncomingData[] Data { get; set; }
    }
}

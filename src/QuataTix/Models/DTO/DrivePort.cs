using QuataTix.Models.BusinessLogic.Communication;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// A serial port with a drive on it, as the drive search found it.
    /// </summary>
    public class DrivePort
    {
        public string DeviceId { get; set; }
        public Protocol Protocol { get; set; }
        /// <summary>
        /// Name of the converter type.
        /// </summary>
        public string DriveType { get; set; }
        /// <summary>
        /// Name of the motor.
        /// </summary>
        public string Motor { get; set; }

        public string InvariantName => $"{DeviceId}: {DriveType} - {Motor}";

        public override string ToString() => InvariantName;
    }
}

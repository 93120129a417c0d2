namespace QuataTix.Models.DTO
{
    /// <summary>
    /// Names of the converter type and the motor read from a drive.
    /// </summary>
    public class DriveIdentificator
    {
        public string Type { get; set; }
        public string Motor { get; set; }
    }
}

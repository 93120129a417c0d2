using QuataTix.Models.POCO;

namespace QuataTix.Models.DTO
{
    /// <summary>
    /// The converter type and motor chosen for a drive.
    /// </summary>
    public class DriveConfiguration
    {
        public DriveConfiguration(DriveType driveType, Motor motor)
        {
            DriveType = driveType;
            Motor = motor;
        }

        public DriveType DriveType { get; }
        public Motor Motor { get; }
    }
}

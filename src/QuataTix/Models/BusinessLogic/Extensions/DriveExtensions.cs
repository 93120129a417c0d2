using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.DTO;
using QuataTix.Models.POCO;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.Models.BusinessLogic.Extensions
{
    public static class DriveExtensions
    {
        /// <summary>
        /// Id of the placeholder that ConfigurationManager builds for a converter or motor that is
        /// not in the database.
        /// </summary>
        private const int UnknownId = 65536;

        /// <summary>
        /// The drive's own parameter with this abbreviation, or null.
        /// </summary>
        public static Parameter GetParameter(this IDrive drive, string abbreviation) =>
            drive.Parameters.FirstOrDefault(p => p.Abbreviation == abbreviation);

        /// <summary>
        /// The drive's status with this abbreviation, or null.
        /// </summary>
        public static Status GetStatus(this IDrive drive, string abbreviation) =>
            drive.Statuses.FirstOrDefault(s => s.Abbreviation == abbreviation);

        /// <summary>
        /// Sets the value of the drive's parameter and writes it to the drive. False when the
        /// drive refuses it; the parameter then holds the value read back.
        /// </summary>
        public static bool SetParameterValue(this IDrive drive, string abbreviation, decimal value)
        {
            var parameter = drive.GetParameter(abbreviation);
            parameter.Value = value;
            return drive.SyncParameter(parameter, Direction.ToDevice);
        }

        /// <summary>
        /// Writes the value of a working copy to the drive's parameter of the same abbreviation;
        /// limits and scale of the copy are not taken.
        /// </summary>
        public static bool SetParameterValue(this IDrive drive, Parameter parameter) =>
            drive.SetParameterValue(parameter.Abbreviation, parameter.Value);

        /// <summary>
        /// Writes the values of the given parameters and returns how many the drive took.
        /// </summary>
        public static int SetParameterValues(this IDrive drive, IEnumerable<Parameter> parameters) =>
            parameters.Count(p => drive.SetParameterValue(p));

        /// <summary>
        /// Writes the factory value of every writable parameter that has one.
        /// </summary>
        public static Task<DefaultParametersValuesResult> SetDefaultParametersValues(this IDrive drive)
        {
            return Task.Run(() =>
            {
                var result = new DefaultParametersValuesResult();
                foreach (var parameter in drive.Parameters.ToList())
                {
                    if (parameter.ReadOnly || parameter.DefaultValue == null)
                        result.SkippedCount++;
                    else if (parameter.Value == parameter.DefaultValue)
                        result.WithDefaultValuesCount++;
                    else if (drive.SetParameterValue(parameter.Abbreviation, parameter.DefaultValue.Value))
                        result.SetCount++;
                    else
                        result.NotSetCount++;
                }
                return result;
            });
        }

        /// <summary>
        /// The 16 bits of the parameter's word, least significant first.
        /// </summary>
        public static bool[] GetValueBits(this Parameter parameter) =>
            new BitArray(parameter.GetBinaryValue()).Cast<bool>().ToArray();

        public static bool IsUnknown(this DriveType driveType) => driveType.Id == UnknownId;

        public static bool IsUnknown(this Motor motor) => motor.Id == UnknownId;

        /// <summary>
        /// The name for logs and file names, in English whatever the culture.
        /// </summary>
        public static string GetInvariantName(this DriveType driveType) =>
            driveType.IsUnknown() ? GetEnglish("Drive_UnknownСonverter") : driveType.Type;

        public static string GetInvariantName(this Motor motor) =>
            motor.IsUnknown() ? GetEnglish("Drive_UnknownMotor") : motor.Type;

        public static string GetInvariantName(this Status status) => status.Description?.InvariantName ?? status.Abbreviation;

        private static string GetEnglish(string key) => LocExtension.GetLocalizedValue<string>(key, CultureInfo.GetCultureInfo("en-US"));
    }
}

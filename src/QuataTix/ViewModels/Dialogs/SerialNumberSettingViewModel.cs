/*
 * Reads the drive's serial number from its SNH and SNL parameters, lets the user edit it as text,
 * and writes it back split into two 16-bit halves. Each change to SerialNumber recomputes
 * SerialNumberValid. Set writes the parameters only when the text converts and closes the dialog
 * in either case.
 */
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.BusinessLogic.Extensions;
using System;
using System.Text.RegularExpressions;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;

namespace QuataTix.ViewModels.Dialogs
{
    public class SerialNumberSettingViewModel : DialogViewModel
    {
        private readonly IDrive _drive;

        private string _serialNumber;
        private bool _serialNumberValid;

        private readonly Regex _digitsOnlyRegex;

        public SerialNumberSettingViewModel(IDrive drive)
        {
            _drive = drive;
            DisplayName = LocExtension.GetLocalizedValue<string>("SerialNumberSettingDialog_Title");
            _digitsOnlyRegex = new Regex("[^\\d]"); //Всё, кроме цифр

            uint serialNumberHigh = Convert.ToUInt32(_drive.GetParameter("SNH").Value);
            uint serialNumberLow = Convert.ToUInt32(_drive.GetParameter("SNL").Value);
            // The high word is shifted into the upper 16 bits and the low word is added, then the
            // sum is shown after a D with nine zero-padded digits. For example, SNH 1 and SNL 2
            // give 65538 and the text D000065538.
            SerialNumber = String.Format("D{0:D9}", (serialNumberHigh << 16) + serialNumberLow);
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { if (Set(ref _serialNumber, value)) SerialNumberValid = CheckSerialNumber(_serialNumber); }
        }

        public bool SerialNumberValid
        {
            get { return _serialNumberValid; }
            set { Set(ref _serialNumberValid, value); }
        }

        private bool CheckSerialNumber(string number)
        {
            if (String.IsNullOrEmpty(number)) return false;

            // Every non-digit becomes zero, so the leading D parses as a digit. Text above
            // 4294967295 fails to convert and counts as invalid.
            var fixString = _digitsOnlyRegex.Replace(number, "0");
            try
            {
                Convert.ToUInt32(fixString);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public ushort[] ConvertSerialNumber(string number)
        {
            var fixString = _digitsOnlyRegex.Replace(number, "0");
            try
            {
                var decNumber = Convert.ToUInt32(fixString);
                // 65538 splits into high 1 and low 2, matching the SNH and SNL order used by Set.
                return new[] { (ushort)(decNumber >> 16), (ushort)decNumber };
            }
            catch
            {
                return null;
            }
        }

        public void Set()
        {
            var convertedNumber = ConvertSerialNumber(SerialNumber);
            if (convertedNumber != null)
            {
                _drive.SetParameterValue("SNH", convertedNumber[0]);
                _drive.SetParameterValue("SNL", convertedNumber[1]);
            }
            Close();
        }

        public void Cancel()
        {
            Close();
        }
    }
}

/*
 * Holds the path of the block diagram image the view should show. The constructor starts on the
 * overall block image, and each Open method switches ImagePath to another image resource.
 */
using QuataTix.Models.BusinessLogic.Core;
using QuataTix.Models.POCO;

namespace QuataTix.ViewModels.Workspace
{
    public class BlockDiagramViewModel : LocalizedScreen
    {
        private string _displayName, _imagePath;

        public BlockDiagramViewModel()
        {
            // Called from the constructor so ImagePath already has a value when the view first
            // reads it.
            OpenBlockDiagram();
        }

        public override string DisplayName
        {
            get => _displayName;
            set => Set(ref _displayName, value);
        }

        public string ImagePath
        {
            get => _imagePath;
            set => Set(ref _imagePath, value);
        }

        /// <summary>
        /// Each Open method only replaces the path. Adding a diagram means adding one more method
        /// of this form and its image.
        /// </summary>
        public void OpenBlockDiagram() => ImagePath = "/Resources/Images/Block.png";

        public void OpenInverterDiagram() => ImagePath = "/Resources/Images/Inverter.png";

        public void OpenCurrentControllerDiagram1() => ImagePath = "/Resources/Images/CurrentController1.png";

        public void OpenCurrentControllerDiagram2() => ImagePath = "/Resources/Images/CurrentController2.png";

        public void OpenSpeedControllerDiagram() => ImagePath = "/Resources/Images/SpeedController.png";

        public void OpenPositionControllerDiagram() => ImagePath = "/Resources/Images/PositionController.png";
    }
}

/*
 * Help window screen whose only behavior is a fixed, unlocalized DisplayName title.
 */
using Caliburn.Micro;

namespace QuataTix.ViewModels.Windows
{
    public class HelpViewModel : Screen
    {
        public override string DisplayName
        {
            get { return "QuataTix Help"; }
        }
    }
}
